// Stand-in for EasyAnalytics (an analytics service): it records the events it is sent.
using System.Collections.Generic;

public class EasyAnalytics
{
    public static EasyAnalytics Instance { get; } = new EasyAnalytics();

    /// <summary>The events sent, as "category:action:label:value", in order.</summary>
    public readonly List<string> Events = new List<string>();

    public void sendEventWith(string category, string action, string label, long value, bool sendNow)
    {
        Events.Add(category + ":" + action + ":" + label + ":" + value);
    }
}
