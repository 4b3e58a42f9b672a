using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds a unit's targets among its enemies: the melee zone ahead of it, and the best distant
/// target. The targets are enumerated afresh on every search.
/// </summary>
public class UnitTargeter
{
    private ICommonBehaviour owner;
    private IEnumerable<ICommonBehaviour> targets = Enumerable.Empty<ICommonBehaviour>();
    private int moveDirectionX = 1;

    public event Action MoveDirectionSetEvent = () => { };

    public int MoveDirectionX
    {
        get { return moveDirectionX; }
        set
        {
            moveDirectionX = value;
            MoveDirectionSetEvent();
        }
    }

    public float MeleeZoneX { get; set; }

    public float MeleeZoneZ { get; set; }

    public float AoeRadius { get; private set; }

    public float AoeHalfRadiusZ { get; private set; }

    public bool CreatureCanMove { get; private set; }

    public void Init(int moveDirectionX, ICommonBehaviour owner, IEnumerable<ICommonBehaviour> targets, bool creatureCanMove, float aoeRadius, float aoeHalfRadiusZ)
    {
        this.owner = owner;
        this.targets = targets;
        CreatureCanMove = creatureCanMove;
        AoeRadius = aoeRadius;
        AoeHalfRadiusZ = aoeHalfRadiusZ;

        var unit = owner as CommonUnitBehaviour;
        if (unit != null && unit.Creature != null)
        {
            MeleeZoneX = unit.Creature.Template.MeleeZoneX;
            MeleeZoneZ = unit.Creature.Template.MeleeZoneZ;
        }
        MoveDirectionX = moveDirectionX;
    }

    /// <summary>
    /// The enemies of the left team, whoever asks: the targets of the human side's items.
    /// </summary>
    public IEnumerable<ICommonBehaviour> GetHumanTargets()
    {
        return GameController.Instance.UnitRegister.GetUnitsForOtherTeam(UnitTeam.Left);
    }

    public IEnumerable<ICommonBehaviour> Targets
    {
        get { return targets.Where(t => t != null && !t.IsDead && t != owner); }
    }

    /// <summary>
    /// Distance along the move direction from the owner to the near edge of the target's box;
    /// negative when the target is behind.
    /// </summary>
    public float GetDistanceAhead(ICommonBehaviour target)
    {
        float nearEdge = MoveDirectionX > 0 ? target.Left : target.Right;
        return (nearEdge - owner.XYZ.x) * MoveDirectionX;
    }

    public bool IsTargetInVerticalMeleeZone(ICommonBehaviour target)
    {
        float z = owner.XYZ.z;
        return z >= target.Front - MeleeZoneZ && z <= target.Back + MeleeZoneZ;
    }

    public bool IsTargetInMeleeZone(ICommonBehaviour target, float extraMoveX = 0f)
    {
        float ahead = GetDistanceAhead(target);
        float width = target.Right - target.Left;
        return ahead >= -width && ahead <= MeleeZoneX + extraMoveX && IsTargetInVerticalMeleeZone(target);
    }

    /// <summary>
    /// The current target while it stays alive in the zone, else the nearest enemy in the zone.
    /// </summary>
    public ICommonBehaviour GetMeleeTarget(ICommonBehaviour current, float extraMoveX)
    {
        return GetMeleeTarget(Targets, current, extraMoveX);
    }

    public ICommonBehaviour GetMeleeTarget(IEnumerable<ICommonBehaviour> candidates, ICommonBehaviour current, float extraMoveX)
    {
        if (current != null && !current.IsDead && IsTargetInMeleeZone(current, extraMoveX))
        {
            return current;
        }

        ICommonBehaviour best = null;
        float bestDist = float.MaxValue;
        foreach (var t in candidates)
        {
            if (t == null || t.IsDead || !IsTargetInMeleeZone(t, extraMoveX))
            {
                continue;
            }
            float dist = Mathf.Abs(GetDistanceAhead(t)) + Mathf.Abs(t.XYZ.z - owner.XYZ.z);
            if (dist < bestDist)
            {
                bestDist = dist;
                best = t;
            }
        }
        return best;
    }

    /// <summary>
    /// Fills the list with the enemies within twice the melee reach, the candidates of a melee search.
    /// </summary>
    public void FindMeleeTargets(List<ICommonBehaviour> result)
    {
        result.Clear();
        result.AddRange(Targets.Where(t => IsTargetInMeleeZone(t, MeleeZoneX)));
    }

    /// <summary>
    /// An enemy of a type that the owner's targeting data puts first.
    /// </summary>
    public bool IsHighPriorityTarget(ICommonBehaviour target)
    {
        var info = DataReader.GetInstance().GetUnitTargetingInfo(owner.CreatureType);
        return info.HighPriorityTargets.Contains(target.CreatureType);
    }

    public bool IsEnemyBaseAttacker()
    {
        var unit = owner as CommonUnitBehaviour;
        return unit != null && unit.Creature.Template.IsBaseAttacker;
    }

    /// <summary>
    /// The nearest enemy ahead (or overlapping) that passes the filter.
    /// </summary>
    public ICommonBehaviour FindBestDistTargetForHumanAttacker(Func<ICommonBehaviour, bool> filter)
    {
        ICommonBehaviour best = null;
        float bestDist = float.MaxValue;
        foreach (var t in Targets)
        {
            float ahead = GetDistanceAhead(t);
            if (ahead < -(t.Right - t.Left) || !filter(t))
            {
                continue;
            }
            float dist = Mathf.Abs(ahead) + Mathf.Abs(t.XYZ.z - owner.XYZ.z);
            if (dist < bestDist)
            {
                bestDist = dist;
                best = t;
            }
        }
        return best;
    }

    /// <summary>
    /// Keeps the current target while it is alive and passes the filter, else finds the nearest.
    /// </summary>
    public ICommonBehaviour FindBestDistTargetForRangedHumanAttacker(ICommonBehaviour current, Func<ICommonBehaviour, bool> filter)
    {
        if (current != null && !current.IsDead && filter(current) && GetDistanceAhead(current) >= -(current.Right - current.Left))
        {
            return current;
        }
        return FindBestDistTargetForHumanAttacker(filter);
    }

    /// <summary>
    /// The nearest of the targets and the direction to it; works before Init.
    /// </summary>
    public ICommonBehaviour FindNearestTargetForNeutralZombieAttacker(ICommonBehaviour attacker, IEnumerable<ICommonBehaviour> candidates, out int directionX)
    {
        ICommonBehaviour best = null;
        float bestDist = float.MaxValue;
        directionX = 1;
        foreach (var t in candidates)
        {
            if (t == null || t.IsDead || t == attacker)
            {
                continue;
            }
            float dist = Vector2.Distance(attacker.XZ, t.XZ);
            if (dist < bestDist)
            {
                bestDist = dist;
                best = t;
                directionX = t.XYZ.x < attacker.XYZ.x ? -1 : 1;
            }
        }
        return best;
    }

    public ICommonBehaviour GetEventBillRandomTarget()
    {
        var list = Targets.Where(t => t.Type != UnitType.Base).ToList();
        return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : null;
    }

    /// <summary>
    /// Whether an enemy stands ahead within distance along x, in the owner's lane; bases do not
    /// count when ignoreBases.
    /// </summary>
    public bool ChargerHasTargetsOnWay(float distance, bool ignoreBases)
    {
        return Targets.Any(t =>
        {
            if (ignoreBases && t.Type == UnitType.Base)
            {
                return false;
            }
            float ahead = GetDistanceAhead(t);
            return ahead >= 0 && ahead <= distance && IsTargetInVerticalMeleeZone(t);
        });
    }

    /// <summary>
    /// Other enemies within the AoE box around the target (x ± AoeRadius, z ± AoeHalfRadiusZ).
    /// </summary>
    public List<ICommonBehaviour> GetAoeTargets(ICommonBehaviour target)
    {
        return Targets.Where(t => t != target
                                  && Mathf.Abs(t.XYZ.x - target.XYZ.x) <= AoeRadius
                                  && Mathf.Abs(t.XYZ.z - target.XYZ.z) <= AoeHalfRadiusZ).ToList();
    }
}
