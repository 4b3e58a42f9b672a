using System;
using UnityEngine;

/// <summary>
/// A shooter's geometry: whether a target or a point lies within the weapon's range from the
/// muzzle, and whether the target lies within the shoot angle of the facing.
/// </summary>
public class UnitShootingUtils
{
    private UnitTargeter targeter;
    private Func<Vector2> getSpawnPos;
    private float rangeRadius;
    private float shootAngle;

    public UnitShootingUtils()
    {
        TargetFilterCanMiss = IsTargetInShootRangeRadius;
    }

    /// <summary>
    /// Targets within range whatever the angle, so a shooter that cannot turn may miss them.
    /// </summary>
    public Func<ICommonBehaviour, bool> TargetFilterCanMiss { get; private set; }

    public void Init(UnitTargeter targeter, Func<Vector2> getSpawnPos, float rangeRadius, float shootAngle)
    {
        this.targeter = targeter;
        this.getSpawnPos = getSpawnPos;
        this.rangeRadius = rangeRadius;
        this.shootAngle = shootAngle;
    }

    public bool IsGoodShootAngle(ICommonBehaviour target)
    {
        return IsGoodShootAngle(getSpawnPos(), targeter.MoveDirectionX, shootAngle, target);
    }

    public bool IsTargetInShootRangeRadius(ICommonBehaviour target)
    {
        Vector2 spawnPos = getSpawnPos();
        return Vector2.Distance(spawnPos, NearestPoint(spawnPos, target)) <= rangeRadius;
    }

    public bool IsPositionInShootRangeRadius(float x)
    {
        return Mathf.Abs(x - getSpawnPos().x) <= rangeRadius;
    }

    public void DrawGizmosHRBehaviour(ICommonBehaviour target)
    {
        if (getSpawnPos == null)
        {
            return;
        }

        Vector2 spawnPos = getSpawnPos();
        var from = new Vector3(spawnPos.x, 0, spawnPos.y);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(from, from + new Vector3(rangeRadius * targeter.MoveDirectionX, 0, 0));
        if (target != null)
        {
            Gizmos.color = IsGoodShootAngle(target) ? Color.red : Color.white;
            Gizmos.DrawLine(from, target.XYZ);
        }
    }

    /// <summary>
    /// The target's nearest point, on the ground plane, to the position: a base spans its depth.
    /// </summary>
    public static Vector2 NearestPoint(Vector2 position, ICommonBehaviour target)
    {
        return new Vector2(Mathf.Clamp(position.x, target.Left, target.Right), Mathf.Clamp(position.y, target.Front, target.Back));
    }

    /// <summary>
    /// Whether the target lies ahead of the position, within angle degrees of the facing dirX; a
    /// target level with the position is within any angle.
    /// </summary>
    public static bool IsGoodShootAngle(Vector2 position, int dirX, float angle, ICommonBehaviour target)
    {
        Vector2 point = NearestPoint(position, target);
        float ahead = (point.x - position.x) * dirX;
        float side = Mathf.Abs(point.y - position.y);
        if (side <= 0f)
        {
            return ahead >= 0f;
        }
        return ahead > 0f && Mathf.Atan2(side, ahead) * Mathf.Rad2Deg <= angle;
    }
}
