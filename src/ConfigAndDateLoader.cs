using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Loads the web config from the game's server and the date from the time server; Loaded is raised
/// once both have arrived. The date then runs on from the time server's answer with the game's
/// unscaled clock, and NTPDateChanged is raised every second.
/// </summary>
public class ConfigAndDateLoader
{
    private static ConfigAndDateLoader instance = new ConfigAndDateLoader();
    public static ConfigAndDateLoader Instance { get { return instance; } }

    public event Action Loaded = () => { };
    public event Action<DateTime> NTPDateChanged = (a) => { };

    private Dictionary<string, object> config;
    private DateTime serverDate;
    private float serverDateTime;
    private float lastTickTime;

    public bool IsLoaded { get; private set; }

    /// <summary>
    /// True until the time server has answered.
    /// </summary>
    public bool IsDatePaused { get; private set; }

    public DateTime NTPBasedDate
    {
        get { return IsDatePaused ? DateTime.UtcNow : serverDate.AddSeconds(Time.unscaledTime - serverDateTime); }
    }

    private ConfigAndDateLoader()
    {
        IsDatePaused = true;
    }

    public void Load()
    {
        GameServer.RequestConfig(OnConfigReceived);
        NTP.Instance.RequestDate();
    }

    /// <summary>
    /// The time server's answer.
    /// </summary>
    public void SetDate(DateTime date)
    {
        serverDate = date;
        serverDateTime = Time.unscaledTime;
        lastTickTime = serverDateTime;
        IsDatePaused = false;
        TryRaiseLoaded();
    }

    private void OnConfigReceived(string json)
    {
        config = (Dictionary<string, object>)ToPlain(JObject.Parse(json));
        foreach (CommonReader reader in CommonReader.Readers)
        {
            reader.ClearLoadedItems();
            if (!reader.LoadItems(config))
                Debug.LogWarning("ConfigAndDateLoader: " + reader.GetType().Name + " found nothing in the config");
        }
        WebConfigParams.Instance.Load(config);
        Debug.Log("ConfigAndDateLoader: config loaded, " + config.Count + " keys");
        TryRaiseLoaded();
    }

    private void TryRaiseLoaded()
    {
        if (IsLoaded || config == null || IsDatePaused)
            return;

        IsLoaded = true;
        Debug.Log("ConfigAndDateLoader: loaded, date " + NTPBasedDate.ToString("u"));
        Loaded();
    }

    /// <summary>
    /// Called every frame by Game.
    /// </summary>
    public void Update()
    {
        if (!IsLoaded || Time.unscaledTime - lastTickTime < 1f)
            return;

        lastTickTime = Time.unscaledTime;
        NTPDateChanged(NTPBasedDate);
    }

    /// <summary>
    /// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, values their plain value.
    /// </summary>
    private static object ToPlain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
            case JTokenType.Array:
                return token.Select(ToPlain).ToList();
            default:
                return ((JValue)token).Value;
        }
    }
}
