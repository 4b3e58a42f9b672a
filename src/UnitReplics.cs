using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Speech balloons over units: one at a time per unit, and not too often unless forced.
/// </summary>
public class UnitReplics
{
    public enum ReplicType
    {
        HumanStartPVP,
        HumanShoot,
        BanditShoot,
        HumanReload,
        BanditReload,
        SoldierCapSpecial
    }

    private const float BalloonTime = 2f;
    private const float Cooldown = 6f;
    private const int ChancePercent = 20;

    private static UnitReplics instance = new UnitReplics();
    public static UnitReplics Instance { get { return instance; } }

    private readonly Dictionary<CommonUnitBehaviour, float> lastTimes = new Dictionary<CommonUnitBehaviour, float>();

    /// <summary>
    /// Forgets the balloons of the last battle.
    /// </summary>
    public void Init()
    {
        lastTimes.Clear();
    }

    /// <summary>
    /// Shows the balloon over the unit when forced, or by chance once its last one is old enough.
    /// </summary>
    public bool TrySpawn(CommonUnitBehaviour unit, ReplicType type, bool force)
    {
        float last;
        bool cooling = lastTimes.TryGetValue(unit, out last) && Time.time - last < (force ? BalloonTime : Cooldown);
        if (cooling || !force && Random.Range(0, 100) >= ChancePercent)
        {
            return false;
        }

        lastTimes[unit] = Time.time;
        var balloon = new GameObject("balloon_" + type);
        balloon.transform.SetParent(unit.transform, false);
        balloon.transform.localPosition = new Vector3(0, 120, 0);
        Object.Destroy(balloon, BalloonTime);
        return true;
    }
}
