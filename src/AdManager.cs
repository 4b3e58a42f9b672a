/*
 * Wraps the active ad adapter behind per-zone availability and lifecycle events. On config load it
 * picks an adapter type from the configured weights, subscribes to its events, initialises it and
 * announces the zones that are already ready. Availability is kept as a list of ready zones, and
 * only real transitions are raised. Ad start suspends audio and resets the reward flag, reward
 * events pass through once per ad, and ad finish resumes audio and logs analytics outside the
 * editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SharedUtils;

public class AdManager
{
    private static AdManager instance = new AdManager();
    public static AdManager Instance
    {
        get { return instance; }
    }

    public delegate void AdAvailabilityChangedDelegate(bool isAvailable, Zone zone);

    public event Action<Zone> AdStarted = (Zone a) => { };
    public event Action<Zone> RewardEarned = (Zone a) => { };
    public event Action<Zone> PendingRewardEarned = (Zone a) => { };
    public event Action<Zone> AdFinished = (Zone a) => { };
    public event AdAvailabilityChangedDelegate AdAvailabilityChanged = (bool a, Zone b) => { };

    public enum Zone
    {
        None = -1,
        CoinsQuest,
        SpinsQuest,
        Victory,
        StaminaQuest,
        RestartMission,
        SkipTimeBoxCoins,
        VictoryBreak,
        Count,
    }

    private enum AdapterType
    {
        None,
        UnityAds,
    };

    private class AdAdapterInfo
    {
        public List<Zone> ReadyZones { get; private set; }
        public int Weight { get; set; }

        public AdAdapterInfo()
        {
            ReadyZones = new List<Zone>();
        }

        public bool CanShowAd(Zone zone)
        {
            return ReadyZones.Contains(zone);
        }
    }

    public UnityAdsManager UnityAdsManager { get; private set; }

    private bool isConfigLoaded;
    private AdapterType activeAdapterType;
    private IAdAdapter activeAdapter;
    private AdAdapterInfo activeAdapterInfo;
    private bool didSuspendAudio;
    private bool didEarnReward;

    public void Init()
    {
        // Replaces the static instance with the object being initialised, so Instance returns it
        // from then on.
        instance = this;
        ConfigAndDateLoader.Instance.Loaded += OnConfigLoaded;
        AdBreakManager.Instance.Init();
    }

    private IAdAdapter CreateAdapter(AdapterType type)
    {
        switch (type)
        {
            case AdapterType.UnityAds: return UnityAdsManager = new UnityAdsManager();
        }
        throw new Exception("CreateAdapter " + type);
    }

    public void OnConfigLoaded()
    {
        // Only types with platform support and a nonzero weight enter the list.
        var weights = new SortedList<AdapterType, int>();

        int wUnity = WebConfigParams.Instance.AdWeightUnityAds;
        if (global::UnityAdsManager.IsSupported && wUnity != 0)
        {
            weights[AdapterType.UnityAds] = wUnity;
        }

        if (weights.Count == 0 || weights.Values.Sum() == 0)
        {
            activeAdapterType = AdapterType.None;
            Debug.Log("AdManager.OnConfigLoaded, weight sum is 0");
        }
        else if (weights.Count == 1)
        {
            activeAdapterType = weights.Keys[0];
            Debug.Log("AdManager.OnConfigLoaded, single adapterType: " + activeAdapterType);
        }
        else
        {
            // With several candidates, DropManager picks one from the keys and weights.
            activeAdapterType = DropManager.GenerateDrop(weights.Count, i => weights.Keys[i], i => weights.Values[i]);
            Debug.Log("AdManager.OnConfigLoaded, chosen adapterType: " + activeAdapterType);
        }
        if (activeAdapterType == AdapterType.None)
        {
            return;
        }
        activeAdapter = CreateAdapter(activeAdapterType);
        activeAdapterInfo = new AdAdapterInfo();
        activeAdapter.AdStarted += OnAdStarted;
        activeAdapter.RewardEarned += OnRewardEarned;
        activeAdapter.AdFinished += OnAdFinished;
        activeAdapter.AdAvailabilityChanged += OnAdAvailabilityChanged;
        // isConfigLoaded is still false here, so availability reported during adapter Init updates
        // the ready zones without raising events; the loop below then announces each ready zone.
        activeAdapter.Init();
        activeAdapter.OnConfigLoaded();
        isConfigLoaded = true;

        for (Zone zone = Zone.CoinsQuest; zone < Zone.Count; zone++)
        {
            if (IsAdAvailable(zone))
            {
                RaiseAdAvailabilityChanged(true, zone);
            }
        }

        // Any zone other than None returned by the adapter is reported through
        // PendingRewardEarned.
        var pendingRewardZone = activeAdapter.GetPendingRewardZone();
        if (pendingRewardZone != Zone.None)
        {
            Debug.Log("AdManager.OnConfigLoaded, detected pending reward zone: " + pendingRewardZone);
            PendingRewardEarned(pendingRewardZone);
        }
    }

    private void OnAdStarted(Zone zone)
    {
        SuspendAudio();
        didEarnReward = false;
        AdStarted(zone);
    }

    private void OnRewardEarned(Zone zone)
    {
        // Passes the reward on at most once per ad; OnAdStarted clears the flag.
        if (!didEarnReward)
        {
            didEarnReward = true;
            RewardEarned(zone);
        }
    }

    private void OnAdFinished(Zone zone)
    {
        AdFinished(zone);
        ResumeAudio();
        // The analytics event records whether a reward was earned during this ad and, for
        // CoinsQuest, the quest's rewards-in-a-row count.
        if (!Application.isEditor)
        {
            string adapterName = "Unity";
            int coinsVideoRewardsClaimedInARow = 0;
            if (zone == Zone.CoinsQuest)
            {
                coinsVideoRewardsClaimedInARow = SpecialQuestManager.Instance.CoinsVideo.RewardsClaimedInARow;
            }
            Analytics.Instance.LogEventVideoWatched(adapterName, zone.ToString(), didEarnReward, coinsVideoRewardsClaimedInARow);
        }
    }

    private void OnAdAvailabilityChanged(IAdAdapter adapter, bool isAvailable, Zone zone)
    {
        // Compares availability before and after updating the ready-zone list and raises an event
        // only on an actual change, so duplicate reports are ignored.
        bool was = IsAdAvailable(zone);
        bool changed = false;
        var readyZones = activeAdapterInfo.ReadyZones;
        if (isAvailable)
        {
            if (!readyZones.Contains(zone))
            {
                readyZones.Add(zone);
                changed = true;
            }
        }
        else
        {
            if (readyZones.Remove(zone))
            {
                changed = true;
            }
        }

        if (!changed)
        {
            return;
        }

        bool now = IsAdAvailable(zone);
        if (was != now)
        {
            RaiseAdAvailabilityChanged(now, zone);
        }
    }

    public bool IsAdAvailable(Zone zone)
    {
        // False until an adapter exists, that is before config loads or when no type had weight.
        return activeAdapter != null && activeAdapterInfo.CanShowAd(zone);
    }

    public bool ShowAd(Zone zone)
    {
        bool isAvailable = IsAdAvailable(zone);
        if (!isAvailable)
        {
            Debug.LogWarning("AdManager.ShowAd, ad is not ready");
            return false;
        }
        activeAdapter.ShowAd(zone);
        return true;
    }

    private void RaiseAdAvailabilityChanged(bool isAvailable, Zone zone)
    {
        if (!isConfigLoaded)
        {
            return;
        }
        Debug.LogFormat("AdManager.AdAvailabilityChanged zone {0}: {1}", zone, isAvailable);
        AdAvailabilityChanged(isAvailable, zone);
    }

    private void SuspendAudio()
    {
        // The flag pairs each counter increase with exactly one decrease, so repeated starts or
        // finishes do not unbalance the sound suspension counter.
        if (!didSuspendAudio)
        {
            AudioPlayer.Instance.PauseMusic();
            SoundManager.Instance.IncreaseSuspendSoundsCounter();
            didSuspendAudio = true;
        }
    }

    private void ResumeAudio()
    {
        if (didSuspendAudio)
        {
            AudioPlayer.Instance.ResumeMusic();
            SoundManager.Instance.DecreaseSuspendSoundsCounter();
            didSuspendAudio = false;
        }
    }
}
