using UnityEngine;

/// <summary>
/// Moves a unit at its current speed, one fixed step per call, kept on the road, and turns it
/// toward an enemy that hit it from behind.
/// </summary>
public class UnitMover
{
    private CommonUnitBehaviour unit;
    private UnitTargeter targeter;
    private int defaultMoveDirectionX;
    private ICommonBehaviour forcedTarget;

    public bool EnableFireZoneTracker { get; set; } = true;

    public void Init(CommonUnitBehaviour unit, UnitTargeter targeter)
    {
        this.unit = unit;
        this.targeter = targeter;
        defaultMoveDirectionX = targeter.MoveDirectionX;
    }

    private float Step
    {
        get { return unit.IsFrozen ? 0f : unit.Creature.Speed.Current * Time.fixedDeltaTime; }
    }

    public void MoveForward()
    {
        MoveBy(new Vector3(targeter.MoveDirectionX * Step, 0, 0));
    }

    /// <summary>
    /// One step straight toward the point.
    /// </summary>
    public void MoveToXZ(float x, float z)
    {
        var delta = new Vector2(x, z) - unit.XZ;
        var step = Vector2.ClampMagnitude(delta, Step);
        MoveBy(new Vector3(step.x, 0, step.y));
    }

    /// <summary>
    /// One step along z toward the target's lane; false when already in it.
    /// </summary>
    public bool MoveByZ(ICommonBehaviour target)
    {
        if (targeter.IsTargetInVerticalMeleeZone(target) || Step <= 0f)
        {
            return false;
        }
        float dz = Mathf.Clamp(target.XYZ.z - unit.XYZ.z, -Step, Step);
        MoveBy(new Vector3(0, 0, dz));
        return true;
    }

    /// <summary>
    /// One step forward and toward the target's lane, to get past it; false when in its lane and
    /// already level with it.
    /// </summary>
    public bool MoveOutflankStep(ICommonBehaviour target)
    {
        if (Step <= 0f)
        {
            return false;
        }
        bool inLane = targeter.IsTargetInVerticalMeleeZone(target);
        float dz = inLane ? 0f : Mathf.Clamp(target.XYZ.z - unit.XYZ.z, -Step, Step);
        bool behind = targeter.GetDistanceAhead(target) > 0;
        if (inLane && !behind)
        {
            return false;
        }
        MoveBy(new Vector3(behind ? targeter.MoveDirectionX * Step : 0f, 0, dz));
        return true;
    }

    /// <summary>
    /// Remembers the dealer of a hit from behind (dirToDealerX against the move direction), so the
    /// unit turns to it.
    /// </summary>
    public void CheckChangeMoveDirByForcedTarget(int dirToDealerX, ICommonBehaviour dealer)
    {
        if (dealer == null || dealer.IsDead || dealer.Type == UnitType.Base || dirToDealerX == 0)
        {
            return;
        }
        if (dirToDealerX != targeter.MoveDirectionX)
        {
            forcedTarget = dealer;
        }
    }

    /// <summary>
    /// Faces the forced target while it lives, then the default direction again; true when the
    /// direction changed.
    /// </summary>
    public bool ApplyChangeMoveDirByForcedTarget()
    {
        if (forcedTarget != null && forcedTarget.IsDead)
        {
            forcedTarget = null;
        }
        int dir = forcedTarget != null
            ? (forcedTarget.XYZ.x < unit.XYZ.x ? -1 : 1)
            : defaultMoveDirectionX;
        if (dir == targeter.MoveDirectionX)
        {
            return false;
        }
        targeter.MoveDirectionX = dir;
        unit.BattleUnit.SpriteScale = new Vector3(dir, 1, 1);
        return true;
    }

    private void MoveBy(Vector3 delta)
    {
        var pos = unit.XYZ + delta;
        pos.z = Mathf.Clamp(pos.z, GameController.RoadMinZ, GameController.RoadMaxZ);
        unit.XYZ = pos;
    }
}
