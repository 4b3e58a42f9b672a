/*
 * Holds the device's settings as one object, saved as a single JSON object under one key in the
 * local part; the server part is neither read nor written.
 */
using System;
using Newtonsoft.Json.Linq;
using SaveGame;

/// <summary>
/// The player's settings on this device, kept in the local part of the save.
/// </summary>
public class Settings : ISaveable
{
    private static Settings instance = new Settings();
    public static Settings Instance { get { return instance; } }

    public LocalSaveData LocalSave { get; private set; }

    private Settings()
    {
        LocalSave = new LocalSaveData();
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverLocal.SaveItem("settings.local", JObject.FromObject(LocalSave));
    }

    public void CleanupBeforeOnLoad()
    {
        // These defaults stay in place when the save has no settings.
        LocalSave = new LocalSaveData();
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        // When the key is absent or null, the fresh object from CleanupBeforeOnLoad is kept;
        // properties missing from a saved object keep their defaults when Json.NET converts it.
        JObject saved = loaderLocal.LoadItem("settings.local", (JObject)null);
        if (saved != null)
            LocalSave = saved.ToObject<LocalSaveData>();
    }

    /// <summary>
    /// Debug switches and values of the debug menus.
    /// </summary>
    public class LocalSaveData
    {
        public string LastDebugCurrencySelected { get; set; }
        public bool IsDebugDiscounts { get; set; }
        public DateTime DebugDiscountsTime { get; set; }
        public bool DebugLocalTimeActive { get; set; }
        public TimeSpan DebugLocalTimeOffset { get; set; }
        public TimeSpan DebugTimeZoneOffset { get; set; }
        public string DebugMenuRewardsList { get; set; }
        public bool EnableRedBarrel { get; set; }
        public bool IsDebugEffectsOn { get; set; }
        public bool IsImmortalBasesOn { get; set; }
    }
}
