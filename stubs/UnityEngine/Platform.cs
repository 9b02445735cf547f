// Stand-in for the Unity engine: UnityEngine.Analytics (records the events it is sent) and the
// AndroidJava* bridge (plain: there is no device; a call answers what the host set for its method).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>The custom events sent, in order, with their parameters (null for none).</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Sent = new List<KeyValuePair<string, IDictionary<string, object>>>();
        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Sent.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        /// <summary>What a call to a Java method answers, by method name; the host sets it.</summary>
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
        /// <summary>Every call made, as "class.method(args)".</summary>
        public static readonly List<string> Calls = new List<string>();

        readonly string m_class;
        public AndroidJavaObject(string className, params object[] args) { m_class = className; Calls.Add("new " + className + "(" + string.Join(", ", args) + ")"); }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public void Call(string methodName, params object[] args) { Answer<object>(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, new object[0]); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Answer<object>(methodName, args); }

        T Answer<T>(string member, object[] args)
        {
            Calls.Add(m_class + "." + member + "(" + string.Join(", ", args) + ")");
            object a;
            if (Answers.TryGetValue(member, out a)) return (T)a;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_class + "." + member);
            return default(T);
        }

        public override string ToString() { return m_class; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
