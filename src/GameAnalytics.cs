/*
 * Thin wrappers that send a named event to Amplitude, with zero to three properties packed into a
 * dictionary.
 */
using System.Collections.Generic;

public static class GameAnalytics
{
    public static void Log(string name)
    {
        Amplitude.Instance.logEvent(name);
    }

    public static void Log(string name, string key1, object value1)
    {
        Amplitude.Instance.logEvent(name, new Dictionary<string, object> {{key1, value1}});
    }

    public static void Log(string name, string key1, object value1, string key2, object value2)
    {
        // Collection initializers call Add, so passing the same key twice in one call throws
        // ArgumentException before anything is logged.
        Amplitude.Instance.logEvent(name, new Dictionary<string, object> {{key1, value1}, {key2, value2}});
    }

    public static void Log(string name, string key1, object value1, string key2, object value2, string key3, object value3)
    {
        Amplitude.Instance.logEvent(name, new Dictionary<string, object> { { key1, value1 }, { key2, value2 }, { key3, value3 } });
    }
}
