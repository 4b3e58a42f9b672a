using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;
using CreatureType = CreatureTemplate.CreatureType;

/// <summary>
/// The creature templates and their targeting data (data/units.json), the units the player owns and
/// the deck selected for battle.
/// </summary>
public class UnitsManager : ISaveable
{
    public enum UnitBuyMethod
    {
        InGameCurrency,
        WeeklyEvent
    }

    private const string BoughtKey = "units.bought";
    private const string SelectedKey = "units.selected";

    private static UnitsManager instance = new UnitsManager();

    private Dictionary<CreatureType, CreatureTemplate> templates;
    private List<CreatureType> bought = new List<CreatureType>();
    private List<CreatureType> selectedForBattle = new List<CreatureType>();
    private List<CreatureType> defaultUnits = new List<CreatureType>();

    public static UnitsManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// The templates of the units the player can hire, owned or not: human persons and the items with
    /// a hire cost.
    /// </summary>
    public List<CreatureTemplate> AvailableUnits
    {
        get { return Templates.Values.Where(t => IsHumanPerson(t.UnitId) || IsHumanItem(t.UnitId) && t.Cost > 0).ToList(); }
    }

    public List<CreatureTemplate> UnitsCanBeBoughtForInGameCurrency
    {
        get { return AvailableUnits.Where(t => t.BuyCondition.Price > 0 && !IsBought(t.UnitId)).ToList(); }
    }

    public List<CreatureType> UnitsSelectedForBattle
    {
        get { return selectedForBattle; }
    }

    private List<CreatureType> DefaultUnits
    {
        get
        {
            if (templates == null)
                Load();
            return defaultUnits;
        }
    }

    private Dictionary<CreatureType, CreatureTemplate> Templates
    {
        get
        {
            if (templates == null)
                Load();
            return templates;
        }
    }

    public static bool IsZombie(CreatureType type)
    {
        return type.ToString().StartsWith("z_");
    }

    public static bool IsBandit(CreatureType type)
    {
        return type.ToString().StartsWith("b_");
    }

    public static bool IsHumanItem(CreatureType type)
    {
        return type.ToString().StartsWith("item_");
    }

    public static bool IsBase(CreatureType type)
    {
        return type == CreatureType.h_base || type == CreatureType.z_base;
    }

    public static bool IsHumanPerson(CreatureType type)
    {
        return type.ToString().StartsWith("h_") && !IsBase(type);
    }

    /// <summary>
    /// Humans the player hires and humans that only appear in battle (a risen h_glenn2).
    /// </summary>
    public static bool IsHumanPersonOrUnCollectibleHuman(CreatureType type)
    {
        return IsHumanPerson(type);
    }

    public static bool IsBigZombie(CreatureType type)
    {
        return type == CreatureType.z_boss || type == CreatureType.z_heavyGuard || type == CreatureType.z_cephalopoda;
    }

    /// <summary>
    /// Units that never move: bases and placed items.
    /// </summary>
    public static bool IsStandingUnit(ICommonBehaviour unit)
    {
        return unit.Type == UnitType.Base || unit.Type == UnitType.Support;
    }

    /// <summary>
    /// The type whose template a unit uses; every type here has its own.
    /// </summary>
    public static CreatureType GetRealType(CreatureType type)
    {
        return type;
    }

    public CreatureTemplate GetCreature(CreatureType type)
    {
        CreatureTemplate template;
        return Templates.TryGetValue(type, out template) ? template : null;
    }

    public bool IsBought(CreatureType type)
    {
        return bought.Contains(type) || DefaultUnits.Contains(type);
    }

    public void SetUnitBought(CreatureType type, bool isBought, UnitBuyMethod method, QuestReward price = null, int rank = 0)
    {
        bought.Remove(type);
        if (isBought)
            bought.Add(type);
        Debug.Log("UnitsManager: " + type + (isBought ? " bought" : " not bought") + " by " + method +
                  (price != null ? " for " + price : "") + ", rank " + rank);
    }

    /// <summary>
    /// Keeps in the battle selection only the units the player owns; with none left, the default
    /// units are selected.
    /// </summary>
    public void ClaimAndViewUnitsSelectedForBattle()
    {
        selectedForBattle = selectedForBattle.Where(IsBought).Distinct().ToList();
        if (selectedForBattle.Count == 0)
            selectedForBattle = new List<CreatureType>(DefaultUnits);
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        saverServer.SaveItem(BoughtKey, bought);
        saverServer.SaveItem(SelectedKey, selectedForBattle);
    }

    public void CleanupBeforeOnLoad()
    {
        bought = new List<CreatureType>();
        selectedForBattle = new List<CreatureType>();
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        bought = loaderServer.LoadItem(BoughtKey, new List<CreatureType>());
        selectedForBattle = loaderServer.LoadItem(SelectedKey, new List<CreatureType>());
    }

    private void Load()
    {
        JObject data = JObject.Parse(Resources.Load<TextAsset>("data/units").text);
        defaultUnits = data["DefaultUnits"].ToObject<List<CreatureType>>();
        templates = new Dictionary<CreatureType, CreatureTemplate>();
        foreach (JObject row in data["Units"])
        {
            var template = row.ToObject<CreatureTemplate>();
            templates[template.UnitId] = template;
            if (row["Targeting"] != null)
                DataReader.GetInstance().AddUnitTargetingInfo(template.UnitId, row["Targeting"].ToObject<UnitTargetingInfo>());
        }
    }
}
