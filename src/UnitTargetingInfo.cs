using System.Collections.Generic;

/// <summary>
/// Targeting data of one creature type; Empty stands for a type with no data.
/// </summary>
public class UnitTargetingInfo
{
    public static readonly UnitTargetingInfo Empty = new UnitTargetingInfo();

    /// <summary>
    /// Enemy types that the unit goes for before the enemies in its melee reach.
    /// </summary>
    public List<CreatureTemplate.CreatureType> HighPriorityTargets { get; set; } = new List<CreatureTemplate.CreatureType>();
}
