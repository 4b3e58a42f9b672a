/*
 * Keeps one shared registry that maps creature types to targeting info, created when the type
 * loads and reached through GetInstance. A lookup for a type that was never registered falls back
 * to an empty value instead of failing.
 */
using System.Collections.Generic;

public class DataReader
{
    private static DataReader instance = new DataReader();

    #region CONSTRUCTORS

    public DataReader()
    {
    }

    #endregion

    #region STATIC METHODS

    public static DataReader GetInstance()
    {
        return instance;
    }

    #endregion

    #region UNIT TARGETING INFO

    private Dictionary<CreatureTemplate.CreatureType, UnitTargetingInfo> unitTargetingInfos =
        new Dictionary<CreatureTemplate.CreatureType, UnitTargetingInfo>();

    public void AddUnitTargetingInfo(CreatureTemplate.CreatureType type, UnitTargetingInfo info)
    {
        // Indexer assignment replaces any earlier info for the same type instead of throwing on a
        // duplicate key.
        unitTargetingInfos[type] = info;
    }

    public UnitTargetingInfo GetUnitTargetingInfo(CreatureTemplate.CreatureType type)
    {
        UnitTargetingInfo info;

        if (!unitTargetingInfos.TryGetValue(type, out info))
            info = UnitTargetingInfo.Empty;

        return info;
    }

    #endregion
}
