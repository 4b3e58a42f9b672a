/*
 * Holds the mission definitions, parsed from resources on first use, and a progress record per
 * mission, saved to the server under one key. Starting a battle sets LastPlayedMissionId, which
 * counts an attempt. A win goes through CalcActualMissionReward, which reads the stored stars to
 * decide whether this is the first win, and then AddMissionWin, which keeps the best star count
 * and raises MissionWon. CalcActualMissionReward must run before AddMissionWin, or a first win
 * would already show stars and get the later-win reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;

/// <summary>
/// The missions (data/missions.json) and the player's progress in them: stars, attempts, opened
/// cars and the last result.
/// </summary>
public class MissionsStorage : ISaveable
{
    public enum MissionResult
    {
        None,
        Win
    }

    public enum ParallaxLayer
    {
        Sky,
        FarForest,
        Forest,
        Road
    }

    /// <summary>
    /// The reward a won mission gives: the first win's or a later win's.
    /// </summary>
    public class ActualMissionReward
    {
        public ActualMissionReward(QuestReward reward, bool isFirstWin)
        {
            Reward = reward;
            IsFirstWin = isFirstWin;
        }

        public QuestReward Reward { get; private set; }

        public bool IsFirstWin { get; private set; }
    }

    public class MissionData
    {
        public int Id { get; set; }
        public int Stars { get; set; }
        public int Attempts { get; set; }
        public List<string> OpenedCars { get; set; } = new List<string>();
    }

    private const string DataKey = "missions.data";
    /// <summary>
    /// Bus HP percentages for the star count, compared with &gt;= in GetStarCountForBusHP.
    /// </summary>
    private const float ThreeStarsHpPercent = 75;
    private const float TwoStarsHpPercent = 40;

    private static MissionsStorage instance = new MissionsStorage();

    private List<MissionInfo> missions;
    private List<MissionData> missionsData = new List<MissionData>();
    private int lastPlayedMissionId;

    public event Action<int, int, int, int> MissionWon = (id, stars, oldRecord, newRecord) => { };

    public static MissionsStorage Instance
    {
        get { return instance; }
    }

    public List<MissionData> AllMissionsData
    {
        get { return missionsData; }
    }

    public MissionResult LastMissionResult { get; private set; }

    /// <summary>
    /// Set when a battle starts: counts an attempt and clears the last result.
    /// </summary>
    public int LastPlayedMissionId
    {
        get { return lastPlayedMissionId; }
        set
        {
            lastPlayedMissionId = value;
            LastMissionResult = MissionResult.None;
            // Creates the record on a mission's first battle, so even a mission never won has its
            // attempts counted.
            GetMissionData(value, true).Attempts++;
        }
    }

    private List<MissionInfo> Missions
    {
        get
        {
            // Parses on the first access; later calls reuse the list.
            if (missions == null)
                Load();
            return missions;
        }
    }

    public MissionInfo GetMission(int id)
    {
        MissionInfo mission = Missions.FirstOrDefault(m => m.Id == id);
        // An unknown id throws here, while GetMissionData returns null for one.
        if (mission == null)
            throw new ArgumentException("Not found mission " + id);
        return mission;
    }

    public MissionData GetMissionData(int id, bool create)
    {
        MissionData data = missionsData.FirstOrDefault(d => d.Id == id);
        // Without create, a mission never played gives null.
        if (data == null && create)
        {
            data = new MissionData { Id = id };
            missionsData.Add(data);
        }

        return data;
    }

    /// <summary>
    /// Every mission's set has the same layer sprites: sky, far_forest, forest, road.
    /// </summary>
    public string GetMissionParallax(int id, ParallaxLayer layer)
    {
        // Only FarForest differs from its lowercased enum name; the mission id does not change the
        // result.
        return layer == ParallaxLayer.FarForest ? "far_forest" : layer.ToString().ToLowerInvariant();
    }

    public int GetStarCountForBusHP(HealthPoints busHP, MissionInfo mission)
    {
        float percent = busHP.CurrentInPercent;
        // E.g. 80% gives 3 stars, exactly 40% gives 2, and 39.9% gives 1.
        if (percent >= ThreeStarsHpPercent)
            return 3;
        return percent >= TwoStarsHpPercent ? 2 : 1;
    }

    public int GetTotalEarnedStars()
    {
        // Every record adds its best stars, so replays never add more than their improvement.
        return missionsData.Sum(d => d.Stars);
    }

    /// <summary>
    /// The last mission of the campaign: the highest id that is neither an event nor additional.
    /// </summary>
    public bool IsFinalMission(MissionInfo mission)
    {
        // Max runs over the campaign missions on every call, and with none of them it throws.
        return mission.Id == Missions.Where(m => !m.IsEvent && !m.IsAdditional).Max(m => m.Id);
    }

    public ActualMissionReward CalcActualMissionReward(MissionInfo mission)
    {
        MissionData data = GetMissionData(mission.Id, false);
        // A record with zero stars, made only by attempts, still counts as a first win.
        bool isFirstWin = data == null || data.Stars == 0;
        QuestReward reward = mission.GetReward(isFirstWin);

        // The mission's extra car, once opened, adds its reward and stays opened.
        if (ExtraCarsManager.Instance != null && ExtraCarsManager.Instance.NeedExtraCarReward)
        {
            // The extra car's reward is parsed from its text and added to the base reward.
            reward = reward + QuestReward.Parse(mission.ExtraCarInfo.ExtraReward);
            // Creates the record if needed; the car name is appended each time this branch runs.
            GetMissionData(mission.Id, true).OpenedCars.Add(mission.ExtraCarInfo.Name);
        }

        return new ActualMissionReward(reward, isFirstWin);
    }

    public void AddMissionWin(int id, int stars, int hpPercent)
    {
        MissionData data = GetMissionData(id, true);
        int oldRecord = data.Stars;
        // Math.Max keeps the record: with old 3 and new 2, the stored stars stay 3 and the event
        // gets stars 2, old 3, new 3.
        data.Stars = Math.Max(oldRecord, stars);
        LastMissionResult = MissionResult.Win;
        Debug.Log("MissionsStorage: mission " + id + " won with " + stars + " stars, bus hp " + hpPercent + "%");
        MissionWon(id, stars, oldRecord, data.Stars);
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem(DataKey, missionsData);
    }

    public void CleanupBeforeOnLoad()
    {
        missionsData = new List<MissionData>();
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        // Replaces the whole list with the server's, or with an empty list when nothing is saved.
        missionsData = loaderServer.LoadItem(DataKey, new List<MissionData>());
    }

    private void Load()
    {
        // Resources.Load returns null for a missing asset, so reading text fails here.
        JArray rows = JArray.Parse(Resources.Load<TextAsset>("data/missions").text);
        missions = new List<MissionInfo>();
        foreach (JObject row in rows)
        {
            // Mission objects come as JSON text, as the config sends them.
            JToken objects = row["MissionObjects"];
            // Removed before ToObject so the deserializer never reads the raw token;
            // MissionObject.Parse handles it instead.
            row.Remove("MissionObjects");
            var mission = row.ToObject<MissionInfo>();
            mission.MissionObjects = MissionInfo.MissionObject.Parse(objects);
            mission.UpdateMainWaveHasBandits();
            missions.Add(mission);
        }
    }
}
