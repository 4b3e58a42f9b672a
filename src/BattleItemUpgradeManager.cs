/*
 * Keeps one level per battle item and reads its parameters from the JSON resource data/items,
 * parsed on first use and kept. The level indexes each parameter list, and levels run from 1 up to
 * the length of the item's longest list. Only the level table is saved, as JSON under items.levels
 * through the local saver.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SaveGame;
using UnityEngine;

/// <summary>
/// The levels of the battle items (turret, grenade, barrel, medkit) and their parameters by level
/// from data/items.json; the levels are kept in the save.
/// </summary>
public class BattleItemUpgradeManager : ISaveable
{
    public enum UpgradeType
    {
        Power,
        StatAmount,
        StatDamage,
        StatHp
    }

    private const string SaveKey = "items.levels";

    private static BattleItemUpgradeManager instance = new BattleItemUpgradeManager();
    public static BattleItemUpgradeManager Instance { get { return instance; } }

    private Dictionary<CreatureTemplate.CreatureType, Dictionary<UpgradeType, float[]>> parameters;
    private Dictionary<CreatureTemplate.CreatureType, int> levels = new Dictionary<CreatureTemplate.CreatureType, int>();

    private Dictionary<CreatureTemplate.CreatureType, Dictionary<UpgradeType, float[]>> Parameters
    {
        get
        {
            // Parsed once on first access; a missing resource or malformed JSON throws at that
            // point, not at startup.
            if (parameters == null)
                parameters = JsonConvert.DeserializeObject<Dictionary<CreatureTemplate.CreatureType, Dictionary<UpgradeType, float[]>>>(
                    Resources.Load<TextAsset>("data/items").text);
            return parameters;
        }
    }

    /// <summary>
    /// Levels start at 1.
    /// </summary>
    public int GetCurrentLevel(CreatureTemplate.CreatureType type)
    {
        int level;
        // An item with no entry, never upgraded or loaded, counts as level 1.
        return levels.TryGetValue(type, out level) ? level : 1;
    }

    private int GetMaxLevel(CreatureTemplate.CreatureType type)
    {
        int max = 1;
        // An item missing from the data throws KeyNotFoundException. Lists of 3 and 5 entries give
        // a maximum level of 5.
        foreach (var values in Parameters[type].Values)
            max = Mathf.Max(max, values.Length);
        return max;
    }

    public bool IsMaxLevelReached(CreatureTemplate.CreatureType type)
    {
        return GetCurrentLevel(type) >= GetMaxLevel(type);
    }

    public void IncrementLvl(CreatureTemplate.CreatureType type)
    {
        // At the maximum level the increment is clamped away and the level stays the same.
        levels[type] = Mathf.Min(GetCurrentLevel(type) + 1, GetMaxLevel(type));
    }

    /// <summary>
    /// The parameter at the item's level; a list shorter than the level gives its last value.
    /// </summary>
    public float GetParameterValue(CreatureTemplate.CreatureType type, UpgradeType upgradeType)
    {
        float[] values = Parameters[type][upgradeType];
        // At level 4 with values [10, 20, 30] the index is min(4, 3) - 1 = 2, giving 30. Level 1
        // gives 10.
        return values[Mathf.Min(GetCurrentLevel(type), values.Length) - 1];
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverLocal.SaveItem(SaveKey, JsonConvert.SerializeObject(levels));
    }

    public void CleanupBeforeOnLoad()
    {
        // Empties the table so that items missing from the next load stay at level 1.
        levels = new Dictionary<CreatureTemplate.CreatureType, int>();
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        string saved = loaderLocal.LoadItem<string>(SaveKey, null);
        // A null result means there is no save yet, and the cleared table stays.
        if (saved != null)
            levels = JsonConvert.DeserializeObject<Dictionary<CreatureTemplate.CreatureType, int>>(saved);
    }
}
