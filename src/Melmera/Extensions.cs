using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melmera
{
    public static class Extensions
    {
        /// <summary>
        /// Raises the event when it has listeners.
        /// </summary>
        public static void Fire(this Action action)
        {
            if (action != null) action();
        }

        public static void Fire<T>(this Action<T> action, T value)
        {
            if (action != null) action(value);
        }

        /// <summary>
        /// True when every bit of flag is set in value.
        /// </summary>
        public static bool BitwiseComparisson(this int value, int flag)
        {
            return (value & flag) == flag;
        }

        /// <summary>
        /// The colour as RRGGBBAA hex digits, as rich text tags take it.
        /// </summary>
        public static string ToHex(this Color32 color)
        {
            return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
        }

        /// <summary>
        /// Every entry as "key: value", one a line when pretty; "null" for no dictionary.
        /// </summary>
        public static string ToStringFull<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, bool pretty)
        {
            if (dictionary == null) return "null";

            List<string> entries = new List<string>();
            foreach (KeyValuePair<TKey, TValue> entry in dictionary) entries.Add(entry.Key + ": " + entry.Value);
            return pretty ? "{\n  " + string.Join(",\n  ", entries) + "\n}" : "{" + string.Join(", ", entries) + "}";
        }
    }
}
