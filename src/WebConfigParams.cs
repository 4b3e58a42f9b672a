/*
 * Keeps a few numeric settings from a key/value config in one shared instance. Load overwrites
 * every value, so a key missing from a later dictionary resets its value to 0 and does not keep
 * the old one.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Single values of the web config.
/// </summary>
public class WebConfigParams
{
    private static WebConfigParams instance = new WebConfigParams();
    public static WebConfigParams Instance { get { return instance; } }

    public int AdWeightUnityAds { get; private set; }

    public TimeSpan AdVictoryBreakCooldownMinutes { get; private set; }

    public int VideoUnlockStars { get; private set; }

    public int ValuePacksMinRank { get; private set; }

    public TimeSpan WeeklyEventSoonToBeCompleted { get; private set; }

    public void Load(Dictionary<string, object> dict)
    {
        AdWeightUnityAds = GetInt(dict, "AdWeightUnityAds", 0);
        // The stored number is in minutes, so 15 becomes a 15-minute TimeSpan.
        AdVictoryBreakCooldownMinutes = TimeSpan.FromMinutes(GetInt(dict, "AdVictoryBreakCooldownMinutes", 0));
        VideoUnlockStars = GetInt(dict, "VideoUnlockStars", 0);
        ValuePacksMinRank = GetInt(dict, "ValuePacksMinRank", 0);
        WeeklyEventSoonToBeCompleted = TimeSpan.FromMinutes(GetInt(dict, "WeeklyEventSoonToBeCompletedMinutes", 0));
    }

    private static int GetInt(Dictionary<string, object> dict, string key, int defaultValue)
    {
        object value;
        // A present value goes through Convert.ToInt32, so a non-numeric string throws and does
        // not fall back to the default.
        return CommonReader.TryGetDictionaryValue(dict, key, out value) ? Convert.ToInt32(value) : defaultValue;
    }
}
