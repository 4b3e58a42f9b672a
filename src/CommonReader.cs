using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the entries of the web config whose keys start with its prefix. Every reader made is fed
/// by ConfigAndDateLoader when the config arrives, before Loaded is raised.
/// </summary>
public abstract class CommonReader
{
    private static readonly List<CommonReader> readers = new List<CommonReader>();

    private readonly string prefix;

    protected CommonReader(string prefix)
    {
        this.prefix = prefix;
        readers.Add(this);
    }

    public static IEnumerable<CommonReader> Readers
    {
        get { return readers; }
    }

    public abstract bool LoadItems(Dictionary<string, object> dict);

    public abstract void ClearLoadedItems();

    /// <summary>
    /// The value under prefix + key, or defaultValue when it is missing; a missing required key is
    /// logged.
    /// </summary>
    public object GetPrefixedValue(Dictionary<string, object> dict, string key, object defaultValue, bool required)
    {
        object value;
        if (TryGetDictionaryValue(dict, prefix + key, out value))
            return value;

        if (required)
            Debug.LogError(GetType().Name + ": no config value " + prefix + key);
        return defaultValue;
    }

    public static bool TryGetDictionaryValue(Dictionary<string, object> dict, string key, out object value)
    {
        return dict.TryGetValue(key, out value) && value != null;
    }
}
