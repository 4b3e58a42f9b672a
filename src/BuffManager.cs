using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's in-battle boosts: how many are stored, the boost level, and the values per rank from
/// data/buffs.json.
/// </summary>
public class BuffManager
{
    public enum Type
    {
        EnhancedTeam,
        ImprovedGenerator,
        EnergyDrink,
        None
    }

    public enum RankDependentType
    {
        InGameDuration,
        Value
    }

    private class BuffData
    {
        public int StartCount { get; set; }
        public Dictionary<Type, float> Coeff { get; set; }
        public Dictionary<RankDependentType, Dictionary<Type, float[]>> Ranks { get; set; }
    }

    private const string LevelKey = "BuffLevel";
    private const string CountKeyPrefix = "BuffCount_";

    private static BuffManager instance = new BuffManager();
    public static BuffManager Instance { get { return instance; } }

    private BuffData data;

    private BuffData Data
    {
        get
        {
            if (data == null)
            {
                data = JsonConvert.DeserializeObject<BuffData>(Resources.Load<TextAsset>("data/buffs").text);
            }
            return data;
        }
    }

    public int Level
    {
        get { return PlayerPrefs.GetInt(LevelKey, 0); }
    }

    public int GetBuffCount(Type type)
    {
        return PlayerPrefs.GetInt(CountKeyPrefix + type, Data.StartCount);
    }

    public void AddBuffToStorage(Type type, int count)
    {
        PlayerPrefs.SetInt(CountKeyPrefix + type, GetBuffCount(type) + count);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 1 for a boost with no coefficient.
    /// </summary>
    public float GetBuffCoeff(Type type)
    {
        float coeff;
        return Data.Coeff.TryGetValue(type, out coeff) ? coeff : 1f;
    }

    /// <summary>
    /// A level of -1 means the player's level; a level past the table takes its last rank.
    /// </summary>
    public float GetBuffRankDependentValue(Type type, RankDependentType valueType, int level)
    {
        if (level < 0)
        {
            level = Level;
        }
        float[] ranks = Data.Ranks[valueType][type];
        return ranks[Mathf.Min(level, ranks.Length - 1)];
    }
}
