/*
 * Spawns one team's units and items onto the battlefield and turns deck text into deck items. Each
 * SpawnUnit overload fills in defaults and passes on to the longest one. That one instantiates the
 * prefab found by GetPrefab, initialises its BattleUnit, then passes a SpawnInfo to the
 * behaviour's SpawnerInitialization. SpawnAction uses the same prefab lookup for barrels, medkits
 * and turrets. Stop sets IsStopped and stops this component's coroutines; Resume only clears the
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CreatureType = CreatureTemplate.CreatureType;

/// <summary>
/// Puts units of one team on the battlefield. A unit is the prefab named after its creature type
/// in that type's unit data; its BattleUnit is initialised and then its behaviour.
/// </summary>
public class Spawner : MonoBehaviour
{
    /// <summary>
    /// Carries every spawn setting to CommonUnitBehaviour.SpawnerInitialization in one object, so
    /// the longest SpawnUnit overload makes a single call.
    /// </summary>
    public class SpawnInfo
    {
        public UnitTeam Team { get; set; }
        public CreatureType RealType { get; set; }
        public BattleUnit BattleUnit { get; set; }
        public int SpawnLookDirectionX { get; set; }
        public CommonUnitBehaviour.ResurrectType ResurrectType { get; set; }
        public int ResurrectCounter { get; set; }
        public bool FromStartWave { get; set; }
        public bool FromFinalWave { get; set; }
        public UnitRandomizer.Bonus Bonus { get; set; }
    }

    public UnitTeam Team { get; protected set; }

    public bool IsStopped { get; private set; }

    /// <summary>
    /// The x up to which the enemy's shooters come to fire at this team's base.
    /// </summary>
    public virtual float XPosUnderShooterFire
    {
        get { return transform.position.x; }
    }

    /// <summary>
    /// The Left team faces +x and gets 1; every other team gets -1. The short SpawnUnit overload
    /// uses this as the default look direction.
    /// </summary>
    public static int TeamToDir(UnitTeam team)
    {
        return team == UnitTeam.Left ? 1 : -1;
    }

    /// <summary>
    /// "z_naked:3, z_girl" gives two Runner items, counts 3 and 1. Empty text gives an empty deck.
    /// </summary>
    public static List<DeckItem> ParseDeckFromString(string deck)
    {
        var items = new List<DeckItem>();
        if (string.IsNullOrEmpty(deck))
            return items;

        // RemoveEmptyEntries means a doubled or trailing comma adds no item. An unknown creature
        // name makes Enum.Parse throw, and a non-numeric count makes int.Parse throw.
        foreach (string entry in deck.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // "z_naked:3" splits into "z_naked" and "3", giving a count of 3. An entry without a
            // colon gets a count of 1, and any part after the second is ignored.
            string[] parts = entry.Split(':');
            var item = new DeckItem
            {
                Type = CreatureTypes.Runner,
                CreatureType = (CreatureType)Enum.Parse(typeof(CreatureType), parts[0].Trim()),
                Count = parts.Length > 1 ? int.Parse(parts[1].Trim()) : 1
            };
            items.Add(item);
        }

        return items;
    }

    /// <summary>
    /// Event missions hold one deck per barricade level, separated by '|'.
    /// </summary>
    public static List<List<DeckItem>> ParseDeckForEventMission(string decks)
    {
        if (string.IsNullOrEmpty(decks))
            return new List<List<DeckItem>>();
        // Split keeps empty segments, so "a||b" gives three decks with an empty middle one, since
        // ParseDeckFromString returns an empty list for empty text.
        return decks.Split('|').Select(d => ParseDeckFromString(d)).ToList();
    }

    public CommonUnitBehaviour SpawnUnit(CreatureType type, float x, float z)
    {
        // Defaults are the team's own facing and the default unit colour.
        return SpawnUnit(type, x, z, TeamToDir(Team), Colors.DefaultUnitColor);
    }

    public CommonUnitBehaviour SpawnUnit(CreatureType type, float x, float z, int dirX, Color color)
    {
        return SpawnUnit(type, x, z, dirX, color, CommonUnitBehaviour.ResurrectType.None, 0);
    }

    public CommonUnitBehaviour SpawnUnit(CreatureType type, float x, float z, int dirX, Color color,
                                         CommonUnitBehaviour.ResurrectType resurrectType, int resurrectCounter)
    {
        // Defaults are no start or final wave and no bonus.
        return SpawnUnit(type, x, z, dirX, color, resurrectType, resurrectCounter, false, false, UnitRandomizer.Bonus.None);
    }

    public CommonUnitBehaviour SpawnUnit(CreatureType type, float x, float z, int dirX, Color color,
                                         CommonUnitBehaviour.ResurrectType resurrectType, int resurrectCounter,
                                         bool fromStartWave, bool fromFinalWave, UnitRandomizer.Bonus bonus)
    {
        // The unit is placed at height 0, at the given x and z.
        GameObject go = Instantiate(GetPrefab(type), new Vector3(x, 0, z), Quaternion.identity);
        BattleUnit battleUnit = go.GetComponent<BattleUnit>();
        // The BattleUnit is set up first, and the behaviour then receives it in SpawnInfo.
        battleUnit.Init(type, color);

        CommonUnitBehaviour unit = go.GetComponent<CommonUnitBehaviour>();
        unit.SpawnerInitialization(new SpawnInfo
        {
            Team = Team,
            RealType = type,
            BattleUnit = battleUnit,
            SpawnLookDirectionX = dirX,
            ResurrectType = resurrectType,
            ResurrectCounter = resurrectCounter,
            FromStartWave = fromStartWave,
            FromFinalWave = fromFinalWave,
            Bonus = bonus
        });
        return unit;
    }

    /// <summary>
    /// Puts an item (barrel, medkit, turret) at the position for this team; free items are not
    /// counted as hired by the player.
    /// </summary>
    public GameObject SpawnAction(CreatureType type, Vector3 position, bool free)
    {
        GameObject go = Instantiate(GetPrefab(type), position, Quaternion.identity);

        var item = go.GetComponent<CommonBaseBehaviour>();
        if (item != null)
            item.Init(Team);
        var medkit = go.GetComponent<MedkitBehaviour>();
        if (medkit != null)
        {
            medkit.TeamForHealing = Team;
            medkit.SkipStartAnimation = free;
        }

        // Only items that are not free raise ActionHired with their type.
        if (!free)
            Events.Instance.RaiseActionHired(type);
        return go;
    }

    public virtual void Stop()
    {
        IsStopped = true;
        StopAllCoroutines();
    }

    protected void Resume()
    {
        // Only the flag is cleared; coroutines stopped by Stop are not restarted here.
        IsStopped = false;
    }

    private static GameObject GetPrefab(CreatureType type)
    {
        string prefabName = type.ToString();
        UnitDataScriptableObject data = GameController.Instance.AssetBundleLoaderUnitData.LoadBundle(type);
        // The prefab must match the type's name exactly (ordinal comparison). A missing bundle or
        // a missing prefab throws InvalidOperationException, so callers never receive a null
        // prefab.
        GameObject prefab = data != null ? data.Prefabs.Find(p => prefabName.Equals(p.name, StringComparison.Ordinal)) : null;
        if (prefab == null)
            throw new InvalidOperationException("No unit prefab " + prefabName);
        return prefab;
    }
}
