using UnityEngine;

/// <summary>
/// Anything on the battlefield that can be attacked: units, bases and other targets.
/// </summary>
public interface ICommonBehaviour : IBounds
{
    UnitType Type { get; }

    CreatureTemplate.CreatureType CreatureType { get; }

    UnitTeam Team { get; }

    bool IsDead { get; }

    Vector3 XYZ { get; set; }

    Vector2 XZ { get; }

    Vector3 Scale { get; }

    float GetResist(DamageType damageType);

    bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options);
}
