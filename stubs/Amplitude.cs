// Replacement for the Amplitude analytics SDK: writes each event with its properties as one log line.
using System.Collections.Generic;
using UnityEngine;

public class Amplitude
{
    private static Amplitude instance;

    public static Amplitude Instance { get { return instance ?? (instance = new Amplitude()); } }

    public void logEvent(string name)
    {
        logEvent(name, null);
    }

    public void logEvent(string name, IDictionary<string, object> properties)
    {
        var parts = new List<string>();
        if (properties != null)
            foreach (KeyValuePair<string, object> p in properties)
                parts.Add(p.Key + ": " + p.Value);
        Debug.Log("Amplitude: " + name + (parts.Count > 0 ? " {" + string.Join(", ", parts) + "}" : ""));
    }
}
