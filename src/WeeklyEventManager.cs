/*
 * Runs the weekly event for the player. LoadItems builds the event data, the Halloween and Xmas
 * windows and the place rewards from a config dictionary, and the leaderboard is requested once
 * that data reports Initialized. On an event battle, StartMe keeps the score the battle began
 * from, and the battle's end posts its kills. Both server replies land in OnTopReceived, which
 * refreshes the top, the player's score, place and global kills and then raises TopUpdated. Flags,
 * presentation counters and the claimed event id go to and from the server save as one JSON
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Leaderboards;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;

/// <summary>
/// The weekly event: its timeline and rewards from the web config, the leaderboard from the game's
/// server, and the player's progress in the save.
/// </summary>
public class WeeklyEventManager : CommonReader, ISaveable
{
    public enum EventTypes
    {
        CornFarm,
        WallMart,
        Halloween,
        Xmas,
    }

    private static readonly WeeklyEventManager instance = new WeeklyEventManager();
    public static WeeklyEventManager Instance { get { return instance; } }

    private static readonly WeeklyEventBarricadeLevelsStorage barricadeLevels = new WeeklyEventBarricadeLevelsStorage();
    public static WeeklyEventBarricadeLevelsStorage BarricadeLevels { get { return barricadeLevels; } }

    private static readonly WeeklyEventRewardsStorage eventRewards = new WeeklyEventRewardsStorage();
    public static WeeklyEventRewardsStorage EventRewards { get { return eventRewards; } }

    /// <summary>
    /// Each event starts with an empty handler, so it can be raised without a null check even when
    /// nothing listens.
    /// </summary>
    public event Action TopUpdated = () => { };
    public event Action StartWaitingIndicator = () => { };
    public event Action StopWaitingIndicator = () => { };

    private DateTime halloweenStart;
    private DateTime halloweenEnd;
    private DateTime xmasStart;
    private DateTime xmasEnd;
    /// <summary>
    /// -1 means no claim yet. It is compared with the current event id, so a claim covers only that
    /// one event.
    /// </summary>
    private int rewardClaimedEventId = -1;

    private WeeklyEventManager() : base("weeklyEventReward_")
    {
        EventUnitLocked = true;
        IsLesterLocked = true;
    }

    public WeeklyEventData EventData { get; private set; }

    public TopPlayer[] Top { get; private set; }

    public PlayerScore Me { get; private set; }

    /// <summary>
    /// The player's score when the current event battle began.
    /// </summary>
    public PlayerScore StartMe { get; private set; }

    /// <summary>
    /// The player's place in the top (1 is first), or 0 when outside it.
    /// </summary>
    public int CurrentPlayerTopPosition { get; private set; }

    /// <summary>
    /// Every player's kills in the event.
    /// </summary>
    public int GlobalKills { get; private set; }

    public int RememberedTotal { get; set; }

    public int BarricadeLevelsPassed { get; set; }

    public int BarricadeLevelsPassedEventId { get; set; }

    public bool EventUnitLocked { get; set; }

    public bool IsLesterLocked { get; set; }

    public DateTime LastScreenPresentationDate { get; set; }

    public int PresentationsAmount { get; set; }

    public int LastScreenPresentationVersion { get; set; }

    /// <summary>
    /// After the event's active time, while the player's place reward is not claimed.
    /// </summary>
    public bool NeedShowRewardMenu
    {
        get
        {
            // Every condition must hold: the event is Inactive, the player played it (Attempt >
            // 0), some range holds the player's place, and this event's reward is unclaimed. A
            // place of 0 (outside the top) gets a reward only if a range holds 0.
            return EventData != null && EventData.EventState == WeeklyEventData.EventStates.Inactive && Me != null && Me.Attempt > 0 &&
                EventRewards.GetReward(CurrentPlayerTopPosition) != null && rewardClaimedEventId != EventData.CurrentEventId;
        }
    }

    public void Init()
    {
        // Each call adds one more OnBattleStart handler.
        Events.Instance.BattleStart += OnBattleStart;
    }

    public bool ItsTimeToHalloween()
    {
        DateTime now = ConfigAndDateLoader.Instance.NTPBasedDate;
        // The start is inclusive and the end exclusive. Without dates in the config, both ends are
        // DateTime.MinValue and this is always false.
        return now >= halloweenStart && now < halloweenEnd;
    }

    public bool ItsTimeToXmas()
    {
        DateTime now = ConfigAndDateLoader.Instance.NTPBasedDate;
        return now >= xmasStart && now < xmasEnd;
    }

    /// <summary>
    /// During Xmas every zombie of an event battle may drop an Xmas box.
    /// </summary>
    public bool IsXmasZombie(CreatureTemplate.CreatureType type)
    {
        return ItsTimeToXmas() && GameController.Settings.Mission != null && GameController.Settings.Mission.IsEvent && UnitsManager.IsZombie(type);
    }

    public void WeeklyEventRewardClaimed()
    {
        rewardClaimedEventId = EventData.CurrentEventId;
    }

    public void RequestTop()
    {
        // StopWaitingIndicator is raised only from OnTopReceived, so the indicator stays on until
        // the server calls back.
        StartWaitingIndicator();
        GameServer.RequestEventTop(EventData.CurrentEventId, PlayerId, OnTopReceived);
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        if (EventData != null)
            EventData.Dispose();
        EventData = new WeeklyEventData(dict);
        // The leaderboard is requested only once the new data reports Initialized, because the
        // request uses its CurrentEventId.
        EventData.Initialized += RequestTop;

        halloweenStart = GetDate(dict, "HalloweenStart");
        halloweenEnd = GetDate(dict, "HalloweenEnd");
        xmasStart = GetDate(dict, "XmasStart");
        xmasEnd = GetDate(dict, "XmasEnd");

        // Reward entries are read under the keys 0, 1, 2 and on, stopping at the first missing
        // index. Entries 0, 1 and 3 load two rewards, and 3 is never read. The result is true only
        // if at least one reward was read. Rewards are only added here; ClearLoadedItems empties
        // them.
        for (int i = 0; ; i++)
        {
            var entry = GetPrefixedValue(dict, i.ToString(), null, false) as Dictionary<string, object>;
            if (entry == null)
                return i > 0;
            EventRewards.Add(WeeklyEventReward.Parse(entry["Positions"].ToString(), entry["Reward"].ToString()));
        }
    }

    public override void ClearLoadedItems()
    {
        EventRewards.Clear();
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        // Everything goes to the server save under the key "weeklyEvent", using the same field
        // names that OnLoad reads back.
        saverServer.SaveItem("weeklyEvent", new JObject
        {
            { "RememberedTotal", RememberedTotal },
            { "BarricadeLevelsPassed", BarricadeLevelsPassed },
            { "BarricadeLevelsPassedEventId", BarricadeLevelsPassedEventId },
            { "EventUnitLocked", EventUnitLocked },
            { "IsLesterLocked", IsLesterLocked },
            { "LastScreenPresentationDate", LastScreenPresentationDate },
            { "PresentationsAmount", PresentationsAmount },
            { "LastScreenPresentationVersion", LastScreenPresentationVersion },
            { "RewardClaimedEventId", rewardClaimedEventId },
        });
    }

    public void CleanupBeforeOnLoad()
    {
        // These defaults stand when OnLoad finds no saved object, so this must run before OnLoad.
        RememberedTotal = 0;
        BarricadeLevelsPassed = 0;
        BarricadeLevelsPassedEventId = 0;
        EventUnitLocked = true;
        IsLesterLocked = true;
        LastScreenPresentationDate = DateTime.MinValue;
        PresentationsAmount = 0;
        LastScreenPresentationVersion = 0;
        rewardClaimedEventId = -1;
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        JObject saved;
        // Each key is cast directly, so a saved object that lacks any one of them throws partway
        // through loading.
        if (!loaderServer.LoadItem("weeklyEvent", out saved, (JObject)null))
            return;

        RememberedTotal = (int)saved["RememberedTotal"];
        BarricadeLevelsPassed = (int)saved["BarricadeLevelsPassed"];
        BarricadeLevelsPassedEventId = (int)saved["BarricadeLevelsPassedEventId"];
        EventUnitLocked = (bool)saved["EventUnitLocked"];
        IsLesterLocked = (bool)saved["IsLesterLocked"];
        LastScreenPresentationDate = (DateTime)saved["LastScreenPresentationDate"];
        PresentationsAmount = (int)saved["PresentationsAmount"];
        LastScreenPresentationVersion = (int)saved["LastScreenPresentationVersion"];
        rewardClaimedEventId = (int)saved["RewardClaimedEventId"];
    }

    private string PlayerId
    {
        // Without a leaderboard id, requests go out under the literal id "device".
        get { return string.IsNullOrEmpty(LeaderboardService.Instance.PlayerId) ? "device" : LeaderboardService.Instance.PlayerId; }
    }

    private void OnBattleStart(int missionId)
    {
        if (!MissionsStorage.Instance.GetMission(missionId).IsEvent)
            return;

        // Me is the last score fetched from the server; a player with no score yet starts from an
        // empty PlayerScore.
        StartMe = Me ?? new PlayerScore();
        // The handler removes itself when it runs, so it covers only this battle.
        GameController.Instance.BattleEnded += OnEventBattleEnded;
    }

    /// <summary>
    /// The battle's kills are posted to the event's leaderboard.
    /// </summary>
    private void OnEventBattleEnded()
    {
        GameController.Instance.BattleEnded -= OnEventBattleEnded;
        int kills = MenuManager.Instance.ZombiesCounter.ZombiesKilled;
        string[] deck = UnitsManager.Instance.UnitsSelectedForBattle.Select(t => t.ToString()).ToArray();
        Debug.Log("WeeklyEventManager: posting " + kills + " kills");
        StartWaitingIndicator();
        GameServer.PostEventScore(EventData.CurrentEventId, PlayerId, LeaderboardService.Instance.PlayerAlias, deck, kills, OnTopReceived);
    }

    private void OnTopReceived(string json)
    {
        // A missing Top, Me, Position or Kills field throws before the indicator stops and before
        // TopUpdated is raised. A JSON null Me clears the player's score.
        JObject answer = JObject.Parse(json);
        Top = answer["Top"].ToObject<TopPlayer[]>();
        Me = answer["Me"].Type == JTokenType.Null ? null : answer["Me"].ToObject<PlayerScore>();
        CurrentPlayerTopPosition = (int)answer["Position"];
        GlobalKills = (int)answer["Kills"];
        StopWaitingIndicator();
        TopUpdated();
    }

    private static DateTime GetDate(Dictionary<string, object> dict, string key)
    {
        object value;
        // Present values are parsed with Convert.ToDateTime, which uses the current culture.
        // Missing ones give DateTime.MinValue, which leaves that seasonal window empty.
        return TryGetDictionaryValue(dict, key, out value) ? Convert.ToDateTime(value) : DateTime.MinValue;
    }

    public class TopPlayer
    {
        public string Nick { get; set; }
        public CreatureTemplate.CreatureType[] Deck { get; set; }
        public int Best { get; set; }
        public int Score { get; set; }
    }

    public class PlayerScore
    {
        public int Attempt { get; set; }
        public int Best { get; set; }
        public int? Total { get; set; }
    }
}
