/*
 * Tracks local progress for a fixed set of achievements, merges it with the platform's stored
 * achievements and posts any gains. Progress lives in AchInfo objects indexed by the Achievement
 * enum. Game events and Post add steps, and DoPost forwards them to the native backend, which is
 * Google Play Games when that is active and a stub otherwise. Once the player is logged in and
 * synced, Load fetches remote progress as percents or steps, and OnAchievementsLoaded keeps the
 * higher of local and remote, posting only where local is ahead. Until that first merge, ordinary
 * posts are held back; step counts are saved to the server save as an array in enum order.
 */
using SaveGame;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Leaderboards;
using Utils;

// Manages achievements that are signed in GameCenter/GooglePlayGames.
public class AchievementService: ISaveable
{
    private static AchievementService instance = new AchievementService();
    public static AchievementService Instance
    {
        get {return instance;}
    }

    /// <summary>
    /// True on iOS or when the leaderboard backend is Google Play Games; when false, Post does
    /// nothing and remote loading is not started.
    /// </summary>
    public bool IsFeatureEnabled
    {
        get { return Platform.IsIOS || LeaderboardService.Instance.IsGooglePlayGames; }
    }

    /// <summary>
    /// The Google Play Games instance when that backend is active, otherwise an AchievementsStub;
    /// set in Init and used by every posting and loading path.
    /// </summary>
    private INativeAchievements nativeAchs;
    /// <summary>
    /// Set once a remote load has been merged; while it is false, DoPost refuses ordinary posts so
    /// local progress is not sent before remote progress is known.
    /// </summary>
    private bool didLoadAchs;
    /// <summary>
    /// Holds the most recently issued load callback; Load's closures compare themselves to this
    /// field and ignore their result if it has been replaced or cleared.
    /// </summary>
    private NativeAchievementsLoadedAsPercents nativeAchsLoadedAsPercentsCallback;
    private NativeAchievementsLoadedAsSteps nativeAchsLoadedAsStepsCallback;
    private bool isInSync; // meaning that we are going to use native achs

    /// <summary>
    /// Indexed by (int)Achievement, so entries must be added in enum order; Init checks both count
    /// and order.
    /// </summary>
    private List<AchInfo> achs = new List<AchInfo>();

    public void Init()
    {
        // The fourth argument is the target step count and defaults to 1, e.g. Kill100Zombies
        // needs 100 steps to complete.
        AddAch(Achievement.Win3Stars, "win_3stars", "GOOGLE_ACH_ID_WIN_3STARS");
        AddAch(Achievement.BarrelKill, "barrel_kill", "GOOGLE_ACH_ID_BARREL_KILL");
        AddAch(Achievement.FirstUpgrade, "first_upgrade", "GOOGLE_ACH_ID_FIRST_UPGRADE");
        AddAch(Achievement.Kill100Zombies, "100_zombies_kill", "GOOGLE_ACH_ID_KILL_100_ZOMBIES", 100);
        AddAch(Achievement.UseXRay, "use_x_ray", "GOOGLE_ACH_ID_USE_X_RAY");
        AddAch(Achievement.OpenMilitaryPack, "open_miltary_kit", "GOOGLE_ACH_ID_OPEN_MILITARY_PACK");
        AddAch(Achievement.BuyFromSeller, "buy_from_seller", "GOOGLE_ACH_ID_BUY_FROM_SELLER");
        AddAch(Achievement.KillUndeadMolotov, "kill_undead_with_molotov", "GOOGLE_ACH_ID_KILL_UNDEAD_MOLOTOV");
        AddAch(Achievement.Find20Items, "find_20_items", "GOOGLE_ACH_ID_FIND_20_ITEMS", 20);
        AddAch(Achievement.MeetRobber, "meet_b_cap", "GOOGLE_ACH_ID_MEET_ROBBER");
        AddAch(Achievement.Freeze3Zombies, "freeze_3_zombies", "GOOGLE_ACH_ID_FREEZE_3_ZOMBIES");
        AddAch(Achievement.Rank12, "achievement_12_rank", "GOOGLE_ACH_ID_RANK_12");

        // Catches an enum value without an entry; otherwise later index lookups would reach the
        // wrong achievement or run past the list.
        if (achs.Count != (int)Achievement.Count)
        {
            throw new Exception("invalid achievement count");
        }

        for (Achievement ach = Achievement.Win3Stars; ach < Achievement.Count; ach++)
        {
            if (achs[(int)ach].Type != ach)
            {
                throw new Exception("invalid achs order");
            }
        }

        // On every other backend, including iOS, the stub receives the native calls.
        if (LeaderboardService.Instance.IsGooglePlayGames)
        {
            nativeAchs = (GooglePlayGames)LeaderboardService.Instance.Leaderboard;
        }

        if (nativeAchs == null)
        {
            nativeAchs = new AchievementsStub();
        }

        // Subscriptions come after achs is filled, so these handlers cannot run against an empty
        // list.
        SyncManager.Instance.IsLoggedInAndSyncedChanged += OnIsLoggedInAndSyncedChanged;
        Events.Instance.ZombieKilledByBarrel += OnZombieKilledByBarrel;
        Events.Instance.UnitKilled += OnUnitKilled;
        SaveGameService.Instance.LoadedMultiple += OnSaveGameLoaded;
    }

    private void OnSaveGameLoaded()
    {
        // Only saves with a lower version get the retroactive completion pass.
        if (SyncManager.Instance.LoadedSaveGameVersion < 21000)
        {
            RetroactivelyCompleteAchievements();
        }
    }

    /// <summary>
    /// Adds one step toward Kill100Zombies for each zombie on the right team killed in campaign
    /// mode.
    /// </summary>
    private void OnUnitKilled(CommonUnitBehaviour unit)
    {
        if (GameController.Settings.Mode == GameController.Mode.Campaign &&
            unit.Team == UnitTeam.Right &&
            UnitsManager.IsZombie(unit.CreatureType))
        {
            Post(Achievement.Kill100Zombies, 1);
        }
    }

    private void AddAch(Achievement type, string gameCenterId, string googleId, int targetSteps = 1)
    {
        // Android uses the Google id; every other platform uses the Game Center id.
        string id = Platform.IsAndroid ? googleId : gameCenterId;
        achs.Add(new AchInfo(type, id, targetSteps));	
    }

    /// <summary>
    /// AddSteps clamps at the target and returns false when nothing was added, so a finished
    /// achievement posts nothing. Example: Find20Items at 18 of 20 with steps 5 adds 2 and posts; a
    /// later call adds 0 and stops here.
    /// </summary>
    public void Post(Achievement achievement, int steps=1)
    {
        if (!IsFeatureEnabled)
        {
            return;
        }

        AchInfo achInfo = achs[(int)achievement];
        if (achInfo.AddSteps(steps))
        {
            Debug.LogFormat("AchievementService.Post {0} steps:{1}", achievement, steps);
            string id = GetAchId(achievement);
            // The percent backend receives Percent, e.g. 37 of 100 zombies gives 37.
            if (nativeAchs.IsAchievementsInPercents())
            {
                Dictionary<string, float> dict = new Dictionary<string, float>();
                dict.Add(id, achInfo.Percent);
                DoPost(dict);
            }
            else
            {
                // Incremental achievements send their running total; one-step achievements send -1
                // in place of a count.
                int stepsToPost = achInfo.IsIncremental ? achInfo.CurrentSteps : -1;
                Dictionary<string, int> dict = new Dictionary<string, int>();
                dict.Add(id, stepsToPost);
                DoPost(dict);
            }
        }
    }

    /// <summary>
    /// Local progress is always cleared, remote progress only when signed in.
    /// </summary>
    public void ResetAll()
    {
        foreach (AchInfo achInfo in achs)
        {
            achInfo.SetSteps(0);
        }
        
        if (IsSignedIn())
        {
            nativeAchs.ResetAll();
        }
    }

    /// <summary>
    /// Marks every achievement complete locally and posts them all, passing true so the post is not
    /// held back waiting for a remote load.
    /// </summary>
    public void PostAll()
    {
        if (!IsSignedIn())
        {
            WarningMessageManager.Instance.ShowMessage("Not signed in");
            return;
        }

        foreach (AchInfo achInfo in achs)
        {
            achInfo.SetSteps(achInfo.TargetSteps);
        }

        if (nativeAchs.IsAchievementsInPercents())
        {
            Dictionary<string, float> dict = new Dictionary<string, float>();
            foreach (AchInfo achInfo in achs)
            {
                dict.Add(achInfo.ID, achInfo.Percent);
            }
            DoPost(dict, true);
        }
        else
        {
            Dictionary<string, int> dict = new Dictionary<string, int>();
            foreach (AchInfo achInfo in achs)
            {
                int stepsToPost = achInfo.IsIncremental ? achInfo.TargetSteps : -1;
                dict.Add(achInfo.ID, stepsToPost);
            }
            DoPost(dict, true);
        }
    }

    public bool Show()
    {
        Debug.Log("AchievementService.Show");
        if (IsSignedIn())
        {
            nativeAchs.Show();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the server saver is written; the array holds CurrentSteps in enum order, which OnLoad
    /// relies on.
    /// </summary>
    public void OnSave(SaveGame.ISaver saverLocal, SaveGame.ISaver saverServer)
    {
        JArray jArray = new JArray();
        foreach (AchInfo achInfo in achs)
        {
            jArray.Add(achInfo.CurrentSteps);
        }
        saverServer.SaveItem("achs.progress", jArray);
    }

    /// <summary>
    /// Clearing first lets achievements that are absent from the loaded data start from zero.
    /// </summary>
    public void CleanupBeforeOnLoad()
    {
        foreach (AchInfo achInfo in achs)
        {
            achInfo.SetSteps(0);
        }
    }

    /// <summary>
    /// Element i is applied to achs[i], and SetSteps caps any value above the current target.
    /// </summary>
    public void OnLoad(SaveGame.ILoader loaderLocal, SaveGame.ILoader loaderServer)
    {
        JArray jArray = loaderServer.LoadItem("achs.progress", (JArray)null);
        if (jArray != null)
        {
            for (int i = 0; i < jArray.Count; i++)
            {
                int steps = (int)jArray[i];
                achs[i].SetSteps(steps);
            }
        }
    }

    private void OnIsLoggedInAndSyncedChanged(bool value)
    {
        CheckIfNeedLoadAchievements();
    }

    /// <summary>
    /// Acts only on transitions of enabled-and-synced. Entering starts one Load. Leaving clears
    /// both callbacks, so any pending result is ignored, and resets didLoadAchs, so posts wait for
    /// the next merge.
    /// </summary>
    public void CheckIfNeedLoadAchievements()
    {
        if (IsFeatureEnabled && SyncManager.Instance.IsLoggedInAndSynced)
        {
            if (!isInSync)
            {
                isInSync = true;
                Load();
            }
        }
        else
        {
            if (isInSync)
            {
                isInSync = false;
                nativeAchsLoadedAsPercentsCallback = null;
                nativeAchsLoadedAsStepsCallback = null;
                didLoadAchs = false;
            }
        }
    }

    /// <summary>
    /// Each call builds a closure that refers to itself and stores it in the field. When results
    /// arrive, the closure goes on only if it is still the stored one, so results from an earlier
    /// call or from before sign-out are dropped.
    /// </summary>
    public void Load()
    {
        if (!SyncManager.Instance.IsLoggedInAndSynced)
        {
            return;
        }

        Debug.Log("nativeAchs.LoadAll");
        if (nativeAchs.IsAchievementsInPercents())
        {
            NativeAchievementsLoadedAsPercents callback = null;
            callback = (list) =>
            {
                if (callback != nativeAchsLoadedAsPercentsCallback) return;
                OnAchievementsLoaded(list);
            };
            nativeAchsLoadedAsPercentsCallback = callback;
            nativeAchs.LoadAllAsPercents(callback);
        }
        else
        {
            NativeAchievementsLoadedAsSteps callback = null;
            callback = (list) =>
            {
                if (callback != nativeAchsLoadedAsStepsCallback) return;
                OnAchievementsLoaded(list);
            };
            nativeAchsLoadedAsStepsCallback = callback;
            nativeAchs.LoadAllAsSteps(callback);
        }
    }

    /// <summary>
    /// Merges remote progress into local progress one achievement at a time. Where local is ahead,
    /// its value is collected for posting; where remote is ahead, local catches up. An id absent
    /// from remoteList reads as zero, and only the dictionary matching T is ever filled.
    /// </summary>
    private void OnAchievementsLoaded<T>(Dictionary<string, T> remoteList) where T : struct
    {
        if (!IsFeatureEnabled || !IsSignedIn())
        {
            return;
        }

        LogLoadedAchs(remoteList);
        didLoadAchs = true;

        Dictionary<string, float> percents = null;
        Dictionary<string, int> steps = null;

        foreach (AchInfo localInfo in achs)
        {
            string id = localInfo.ID;
            int localSteps = localInfo.CurrentSteps;
            remoteList.TryGetValue(id, out T value);

            if (typeof(T) == typeof(float))
            {
                float remotePercents = Convert.ToSingle(value);
                // Local counts as ahead only if it leads by at least 0.1 points, or is exactly 100
                // while remote is lower; e.g. local 50 against remote 49.95 is not ahead.
                if (IsPercentProgressBetter(localInfo.Percent, remotePercents))
                {
                    if (percents == null) percents = new Dictionary<string, float>();
                    percents.Add(id, localInfo.Percent);
                }
                else if (remotePercents > localInfo.Percent)
                {
                    // Converts the remote percent to steps, rounding halves away from zero: remote
                    // 37.5 on a 100-step target gives 38, so a local 20 gains 18.
                    int calcTotalSteps = (int)Math.Round(localInfo.TargetSteps * (remotePercents * 0.01f), MidpointRounding.AwayFromZero);
                    if (calcTotalSteps > localSteps)
                    {
                        localInfo.AddSteps(calcTotalSteps - localSteps);
                    }
                }
            }
            else
            {
                int remoteSteps = Convert.ToInt32(value);
                if (IsStepsProgressBetter(localSteps, remoteSteps))
                {
                    if (steps == null) steps = new Dictionary<string, int>();
                    int stepsToPost = localInfo.IsIncremental ? localSteps : -1;
                    steps.Add(id, stepsToPost);
                }
                else if (remoteSteps > localSteps)
                {
                    localInfo.AddSteps(remoteSteps - localSteps);
                }
            }
        }

        if (percents != null)
        {
            DoPost(percents);
        }
        else if (steps != null)
        {
            DoPost(steps);
        }
    }

    private void LogLoadedAchs<T>(Dictionary<string, T> remoteList)
    {
        string[] items = new string[remoteList.Count];
        int i = 0;
        foreach (KeyValuePair<string, T> pair in remoteList)
        {
            string item = pair.Key + ":" + pair.Value.ToString();
            items[i] = item;
            i++;
        }

        Debug.Log("LogLoadedAchs: " + String.Join(";", items));
    }

    /// <summary>
    /// Sends only when signed in, the dictionary is non-empty and a remote load has been merged,
    /// unless the caller forces it. The runtime type check picks the percent or steps native call,
    /// and Cast retypes the pairs for it.
    /// </summary>
    private void DoPost<T>(Dictionary<string, T> achsToPost, bool postEvenIfAchsNotLoaded = false) where T : struct
    {
        if (!IsSignedIn() || achsToPost.Count == 0 || (!didLoadAchs && !postEvenIfAchsNotLoaded))
        {
            return;
        }

        List<string> achsToPostListForLog = new List<string>();
        foreach (KeyValuePair<string, T> pair in achsToPost)
        {
            // Each id is looked up case-insensitively to log the enum name; First throws if no
            // entry matches.
            Achievement type = GetInfoByAchId(pair.Key).Type;
            achsToPostListForLog.Add(type.ToString() + ":" + pair.Value);
        }
        Debug.Log("Posting achs: " + String.Join(";", achsToPostListForLog.ToArray()));

        if (typeof(T) == typeof(float))
        {
            nativeAchs.PostAsPercents(achsToPost.Cast<KeyValuePair<string, float>>().ToDictionary(p => p.Key, p => p.Value));
        }
        else
        {
            nativeAchs.PostAsSteps(achsToPost.Cast<KeyValuePair<string, int>>().ToDictionary(p => p.Key, p => p.Value));
        }
    }

    private bool IsPercentProgressBetter(float first, float second)
    {
        return first >= second + 0.1f || (first > second && first == 100);
    }

    private bool IsStepsProgressBetter(int first, int second)
    {
        return first > second;
    }

    private string GetAchId(Achievement type)
    {
        return achs[(int)type].ID;
    }

    private AchInfo GetInfoByAchId(string id)
    {
        return achs.First(a => a.ID.Equals(id, System.StringComparison.OrdinalIgnoreCase));
    }

    private bool IsSignedIn()
    {
        return LeaderboardService.Instance.IsAuthenticated;
    }

    private void OnZombieKilledByBarrel()
    {
        Post(Achievement.BarrelKill);
    }

    /// <summary>
    /// Completed achievements are skipped, so the check function runs only when it could change
    /// something.
    /// </summary>
    private void RetroactivelyCompleteAchievement(Achievement achType, Func<bool> checkFunc)
    {
        AchInfo achInfo = achs[(int)achType];
        if (achInfo.IsComplete)
            return;

        if (checkFunc())
        {
            achInfo.Complete();
        }
    }

    /// <summary>
    /// Completes achievements from existing mission records without posting them; a later remote
    /// merge posts them once local is ahead.
    /// </summary>
    private void RetroactivelyCompleteAchievements()
    {
        RetroactivelyCompleteAchievement(Achievement.MeetRobber, () =>
        {
            var data = MissionsStorage.Instance.GetMissionData(301, false);
            return data != null && data.Attempts > 0;
        });
        RetroactivelyCompleteAchievement(Achievement.Win3Stars, () => 
        {
            return MissionsStorage.Instance.AllMissionsData.Any(d => d.Stars == 3);
        });
    }

    /// <summary>
    /// Progress of one achievement; every mutator keeps CurrentSteps between 0 and TargetSteps.
    /// </summary>
    private class AchInfo
    {
        public Achievement Type { get; private set; }
        public string ID { get; private set; }
        public int CurrentSteps { get; private set; }
        public int TargetSteps { get; private set; }
        /// <summary>
        /// Ranges from 0 to 100, e.g. 25 of 100 steps gives 25.
        /// </summary>
        public float Percent { get { return CurrentSteps / (float)TargetSteps * 100; } }

        public AchInfo(Achievement type, string id, int targetSteps)
        {
            Type = type;
            ID = id;
            CurrentSteps = 0;
            TargetSteps = targetSteps;
        }

        public bool IsComplete { get { return CurrentSteps == TargetSteps; } }

        /// <summary>
        /// A target of 2 or more counts as incremental; in step mode, one-step achievements post -1
        /// instead.
        /// </summary>
        public bool IsIncremental { get { return TargetSteps >= 2; } }

        /// <summary>
        /// Adds at most the remaining steps and reports whether anything changed; negative input
        /// throws.
        /// </summary>
        public bool AddSteps(int steps)
        {
            if (steps < 0)
            {
                throw new Exception("steps < 0");
            }

            int stepsToAdd = Math.Min(steps, TargetSteps - CurrentSteps);
            CurrentSteps += stepsToAdd;
            return stepsToAdd > 0;
        }

        public void SetSteps(int steps)
        {
            if (steps < 0)
            {
                throw new Exception("steps < 0");
            }

            if (steps > TargetSteps) // e.g. achievement targetSteps may have been changed
            {
                CurrentSteps = TargetSteps;
            }
            else
            {
                CurrentSteps = steps;
            }
        }

        public void Complete()
        {
            CurrentSteps = TargetSteps;
        }
    }
}
