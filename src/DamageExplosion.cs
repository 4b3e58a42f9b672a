/*
 * InitUnitExplosion deals the blast's damage once. It walks a copy of the unit register and sends
 * each unit in reach to AttackManager.DoAttack as explosion damage from the owner. Reach is
 * measured on the ground plane to the nearest edge of each unit's bounds, not to its centre.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A unit's blast: hits every unit but its owner and the ignored ones within a radius that grows with
/// the strength.
/// </summary>
public class DamageExplosion : MonoBehaviour
{
    public class ExplosionInfo
    {
        public int Strength { get; private set; }
        public CommonUnitBehaviour Owner { get; private set; }
        public int Damage { get; private set; }
        public List<CommonBehaviour> IgnoreTargets { get; set; }

        public ExplosionInfo(int strength, CommonUnitBehaviour owner, int damage)
        {
            Strength = strength;
            Owner = owner;
            Damage = damage;
            IgnoreTargets = new List<CommonBehaviour>();
        }
    }

    [SerializeField] private float radiusPerStrength = 15f;

    public void InitUnitExplosion(ExplosionInfo info)
    {
        // Strength 2 with the default 15 gives a radius of 30, and the sprite is scaled twice.
        float radius = radiusPerStrength * info.Strength;
        Vector2 center = new Vector2(transform.position.x, transform.position.z);
        transform.localScale = new Vector3(info.Strength, info.Strength, 1);

        foreach (ICommonBehaviour target in GameController.Instance.UnitRegister.Units.ToList())
        {
            if (target.IsDead || ReferenceEquals(target, info.Owner)) { continue; }
            if (info.IgnoreTargets.Any(t => ReferenceEquals(t, target))) { continue; }
            if (DistanceToBounds(center, target) > radius) { continue; }

            // Knockback points away from the centre; a unit exactly at its x gets +1.
            int dirX = target.XZ.x < center.x ? -1 : 1;
            AttackManager.DoAttack(info.Owner, target, info.Damage, DamageType.Explosion, dirX);
        }
    }

    private static float DistanceToBounds(Vector2 point, IBounds bounds)
    {
        // This is zero while the point lies between the edges; Left 10, Right 40 and x 0 give dx
        // 10.
        float dx = Mathf.Max(bounds.Left - point.x, 0, point.x - bounds.Right);
        float dz = Mathf.Max(bounds.Front - point.y, 0, point.y - bounds.Back);
        return Mathf.Sqrt(dx * dx + dz * dz);
    }
}
