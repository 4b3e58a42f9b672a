/*
 * Keeps one rank-and-bonus record per creature type in a single shared instance. The first time a
 * type is asked for, it gets a record with rank 1 and bonus 0. GetBonusBattle and DebugUpgrade
 * both go through GetRecord, so even a read adds the type to the dictionary. The whole dictionary
 * is saved as one JSON string, and a load replaces it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SaveGame;

/// <summary>
/// The human units' ranks and battle bonuses; kept in the save.
/// </summary>
public class UnitUpgradeManager : ISaveable
{
    public class Record
    {
        public int CurrentRank = 1;
        public int Bonus;
    }

    private const string SaveKey = "units.upgrades";

    private static UnitUpgradeManager instance = new UnitUpgradeManager();
    public static UnitUpgradeManager Instance { get { return instance; } }

    private Dictionary<CreatureTemplate.CreatureType, Record> records = new Dictionary<CreatureTemplate.CreatureType, Record>();

    public Record GetRecord(CreatureTemplate.CreatureType type)
    {
        Record record;
        if (!records.TryGetValue(type, out record))
        {
            record = new Record();
            records[type] = record;
        }
        return record;
    }

    /// <summary>
    /// The bonus, in percent, that the unit's stats get in battle.
    /// </summary>
    public int GetBonusBattle(CreatureTemplate.CreatureType type)
    {
        return GetRecord(type).Bonus;
    }

    public void DebugUpgrade(CreatureTemplate.CreatureType type, int rank, int bonus)
    {
        Record record = GetRecord(type);
        record.CurrentRank = rank;
        record.Bonus = bonus;
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        // Only the local saver is written to; the server saver is not used.
        saverLocal.SaveItem(SaveKey, JsonConvert.SerializeObject(records));
    }

    public void CleanupBeforeOnLoad()
    {
        records = new Dictionary<CreatureTemplate.CreatureType, Record>();
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        string saved = loaderLocal.LoadItem<string>(SaveKey, null);
        // Without a saved string the records stay as they were, which is the empty dictionary only
        // if CleanupBeforeOnLoad ran first.
        if (saved != null)
            records = JsonConvert.DeserializeObject<Dictionary<CreatureTemplate.CreatureType, Record>>(saved);
    }
}
