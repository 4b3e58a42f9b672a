/*
 * Decides whether an ad break may follow a won mission and signals when the break is over. Mission
 * wins record the previous star record, and config load sets the cooldown. A finished VictoryBreak
 * ad stamps the show time and raises AdFinished. ShowAd raises AdFinished at once when no ad is
 * started, so listeners get the signal whether or not an ad plays.
 */
using System;
using SaveGame;
using Billing;

public class AdBreakManager
{
    private static AdBreakManager instance = new AdBreakManager();
    public static AdBreakManager Instance
    {
        get { return instance; }
    }
    
    public event Action AdFinished = () => { };

    private TimeSpan cooldown;
    /// <summary>
    /// MinValue makes the first cooldown check pass; Duration takes the absolute value, so a clock
    /// set back is still measured by size.
    /// </summary>
    private DateTime lastShowTime = DateTime.MinValue;
    private AdManager.Zone zone = AdManager.Zone.VictoryBreak;
    /// <summary>
    /// Star record of the last won mission from before that win; a break requires it to have been
    /// 3.
    /// </summary>
    private int prevWonMissionStarsRecord;

    /// <summary>
    /// Checks run in order and log the first reason that fails; until config loads, cooldown is
    /// zero, so only the other checks apply.
    /// </summary>
    public bool CanShowAd
    {
        get
        {
            if (NotEnoughStars())
            {
                return false;
            }
            if (MissionsStorage.Instance.LastMissionResult != MissionsStorage.MissionResult.Win)
            {
                UnityEngine.Debug.Log("AdBreakManager, did not win mission");
                return false;
            }
            if (prevWonMissionStarsRecord != 3)
            {
                UnityEngine.Debug.LogFormat("AdBreakManager, did not have 3 stars on mission before winning mission");
                return false;
            }
            if (StoreService.Instance.BoughtIAPCount > 0)
            {
                UnityEngine.Debug.Log("AdBreakManager, has bought any IAP");
                return false;
            }
            var passed = DateTime.UtcNow - lastShowTime;
            if (passed.Duration() < cooldown)
            {
                UnityEngine.Debug.LogFormat("AdBreakManager, on cooldown, passed {0} < cooldown {1}, remaining {2}", passed, cooldown, cooldown - passed);
                return false;
            }
            if (!AdManager.Instance.IsAdAvailable(AdManager.Zone.VictoryBreak))
            {
                UnityEngine.Debug.Log("AdBreakManager, zone is unavailable");
                return false;
            }
            return true;
        }
    }

    public void Init()
    {
        AdManager.Instance.AdFinished += OnVideoFinished;
        ConfigAndDateLoader.Instance.Loaded += OnConfigLoaded;
        MissionsStorage.Instance.MissionWon += OnMissionWon;
    }

    private void OnConfigLoaded()
    {
        cooldown = WebConfigParams.Instance.AdVictoryBreakCooldownMinutes;
    }

    /// <summary>
    /// Ignores ads finishing in other zones.
    /// </summary>
    private void OnVideoFinished(AdManager.Zone zone)
    {
        if (zone != this.zone)
        {
            return;
        }
        lastShowTime = DateTime.UtcNow;
        AdFinished();
    }

    private void OnMissionWon(int missionId, int stars, int oldStarsRecord, int newStarsRecord)
    {
        this.prevWonMissionStarsRecord = oldStarsRecord;
    }

    private bool NotEnoughStars()
    {
        int hasStars = MissionsStorage.Instance.GetTotalEarnedStars();
        int needStars = WebConfigParams.Instance.VideoUnlockStars;
        if (hasStars < needStars)
        {
            UnityEngine.Debug.LogFormat("AdBreakManager, need more stars, hasStars {0} < needStars {1}", hasStars, needStars);
            return true;
        }
        return false;
    }

    public void ShowAd()
    {
        if (!CanShowAd || !AdManager.Instance.ShowAd(this.zone))
        {
            AdFinished();
        }
    }
}
