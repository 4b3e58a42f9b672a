/*
 * Adapts the Unity Ads SDK to the game's ad interface, using each AdManager.Zone as a placement of
 * the same name. Init registers this object as the SDK listener and initializes in test mode
 * outside production; OnConfigLoaded then loads the placements. The SDK callbacks become the
 * adapter's events. Ready marks a zone available. Start marks it unavailable and reports it.
 * Finish reports a reward only for a fully watched ad, then reports the end and loads the
 * placement again.
 */
using System;
using SharedUtils;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The Unity Ads network: one placement per zone, named after it.
/// </summary>
public class UnityAdsManager : IAdAdapter, IUnityAdsListener
{
    private const string GameId = "3001000";

    public event Action<AdManager.Zone> AdStarted = (a) => { };
    public event Action<AdManager.Zone> RewardEarned = (a) => { };
    public event Action<AdManager.Zone> AdFinished = (a) => { };
    public event Action<IAdAdapter, bool, AdManager.Zone> AdAvailabilityChanged = (a, b, c) => { };

    public static bool IsSupported
    {
        get { return Advertisement.isSupported; }
    }

    public void Init()
    {
        Advertisement.AddListener(this);
        Advertisement.Initialize(GameId, !Game.IsProduction);
    }

    public void OnConfigLoaded()
    {
        // Loads the zones from CoinsQuest up to but not including Count, so the enum's order
        // decides which placements are loaded.
        for (AdManager.Zone zone = AdManager.Zone.CoinsQuest; zone < AdManager.Zone.Count; zone++)
        {
            Advertisement.Load(zone.ToString());
        }
    }

    /// <summary>
    /// Unity Ads reports every result through its listener, so no reward is left pending.
    /// </summary>
    public AdManager.Zone GetPendingRewardZone()
    {
        return AdManager.Zone.None;
    }

    public void ShowAd(AdManager.Zone zone)
    {
        Debug.Log("UnityAdsManager.ShowAd " + zone);
        Advertisement.Show(zone.ToString());
    }

    public void OnUnityAdsReady(string placementId)
    {
        AdAvailabilityChanged(this, true, ToZone(placementId));
    }

    public void OnUnityAdsDidError(string message)
    {
        Debug.LogWarning("UnityAdsManager: " + message);
    }

    public void OnUnityAdsDidStart(string placementId)
    {
        AdManager.Zone zone = ToZone(placementId);
        AdAvailabilityChanged(this, false, zone);
        AdStarted(zone);
    }

    public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
    {
        AdManager.Zone zone = ToZone(placementId);
        Debug.Log("UnityAdsManager: " + zone + " " + showResult);
        if (showResult == ShowResult.Finished)
        {
            RewardEarned(zone);
        }
        AdFinished(zone);
        Advertisement.Load(placementId);
    }

    private static AdManager.Zone ToZone(string placementId)
    {
        // A placement id that names no Zone makes Enum.Parse throw an ArgumentException.
        return (AdManager.Zone)Enum.Parse(typeof(AdManager.Zone), placementId);
    }
}
