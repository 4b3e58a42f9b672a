/*
 * Hits enemies in an area once, during Init. It takes a snapshot of the units not on the left
 * team, skips the dead, and tests each one against a box centred on the object. Every unit inside
 * takes explosion damage with no dealer, and the item type is recorded as the dealer id.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// An item's impact: hits the left team's enemies inside its box once, as the item.
/// </summary>
public class BoxColliderExplosion : MonoBehaviour
{
    [SerializeField] private Vector2 halfSize = new Vector2(30, 15);

    public void Init(CreatureTemplate.CreatureType itemType, int damage)
    {
        Vector3 center = transform.position;
        var targets = GameController.Instance.UnitRegister.GetUnitsForOtherTeam(UnitTeam.Left).ToList();
        foreach (ICommonBehaviour target in targets)
        {
            if (target.IsDead) { continue; }
            // With a centre x of 100 and halfSize.x of 30, a unit overlaps when Right is at least
            // 70 and Left is at most 130.
            bool inside = target.Right >= center.x - halfSize.x && target.Left <= center.x + halfSize.x
                && target.Back >= center.z - halfSize.y && target.Front <= center.z + halfSize.y;
            if (!inside) { continue; }

            // The hit pushes a unit away from the centre: left of it gives -1, otherwise 1.
            int dirX = target.XZ.x < center.x ? -1 : 1;
            AttackManager.DoAttack(null, target, damage, DamageType.Explosion, dirX,
                o => o[AttackOption.DealerUnitId] = itemType);
        }
    }
}
