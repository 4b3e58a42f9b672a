/*
 * Implements ICommonBehaviour with settable identity, team and position, and no resistance to any
 * damage type.
 */
using System;
using UnityEngine;

/// <summary>
/// A battlefield target that records its hits and answers what the test tells it to.
/// </summary>
public class FakeTarget : ICommonBehaviour
{
    /// <summary>
    /// By default every attack is answered false, and DoAttack passes that back as its result.
    /// </summary>
    public Func<AttackOptions, bool> OnAttacked = options => false;

    public int Hits { get; private set; }

    public int LastDamage { get; private set; }

    public UnitType Type { get; set; }

    public CreatureTemplate.CreatureType CreatureType { get; set; }

    public UnitTeam Team { get; set; }

    public bool IsDead { get; set; }

    public Vector3 XYZ { get; set; }

    public Vector2 XZ { get { return new Vector2(XYZ.x, XYZ.z); } }

    public Vector3 Scale { get { return Vector3.one; } }

    /// <summary>
    /// The box reaches 5 units on either side of XYZ, on x and on z.
    /// </summary>
    public float Left { get { return XYZ.x - 5; } }

    public float Right { get { return XYZ.x + 5; } }

    public float Front { get { return XYZ.z - 5; } }

    public float Back { get { return XYZ.z + 5; } }

    public float GetResist(DamageType damageType)
    {
        return 0;
    }

    /// <summary>
    /// The dealer, damage type and direction are ignored; only the options reach OnAttacked.
    /// </summary>
    public bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        Hits++;
        LastDamage = damage;
        return OnAttacked(options);
    }
}
