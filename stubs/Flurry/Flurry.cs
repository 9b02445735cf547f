// Stand-in for Flurry (an analytics service): it records the data and events it is sent.
using System.Collections.Generic;
using UnityEngine;

public class Flurry : MonoBehaviour
{
    readonly Dictionary<string, string> m_data = new Dictionary<string, string>();

    /// <summary>The events sent, as "event{key=value,...}", in order.</summary>
    public readonly List<string> Events = new List<string>();

    public void AddData(string key, string value) { m_data[key] = value; }

    public void SendData(string eventName)
    {
        List<string> pairs = new List<string>();
        foreach (var p in m_data) pairs.Add(p.Key + "=" + p.Value);
        Events.Add(eventName + "{" + string.Join(",", pairs) + "}");
        m_data.Clear();
    }
}
