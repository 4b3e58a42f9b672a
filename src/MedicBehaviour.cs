/*
 * A ranged human that may drop a medkit. The check runs after a target change, on an idle step,
 * and on a move without target. Each time it rolls SpecialActionProbability. If no medkit already
 * lies within HealRadius and a living, injured ally is within it, the unit plays its special clip,
 * whose event spawns a medkit just ahead. In PvP the medkit comes from the unit's own team
 * spawner, otherwise from the human spawner.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class MedicBehaviour : HumanRangeBehaviour
{
    private const float HealRadius = 105.0f;
    /// <summary>
    /// Distances are compared squared to skip the square root: 105 squared is 11025.
    /// </summary>
    private const float HealRadiusSqr = HealRadius * HealRadius;

    private int clipSpecial;

    protected override int ClipSpecial
    {
        get
        {
            // Zero means not yet read. If the base also returns 0, the lookup is repeated on every
            // access.
            if (clipSpecial != 0)
            {
                return clipSpecial;
            }

            return (clipSpecial = base.ClipSpecial);
        }
    }

    protected override IEnumerator CoWaitAfterTargetChangedPart1(ICommonBehaviour newTarget, int clipIdle)
    {
        if (CheckIfSpecialIsAvailable())
        {
            return CoSpecial();
        }

        return base.CoWaitAfterTargetChangedPart1(newTarget, clipIdle);
    }

    private bool CheckIfSpecialIsAvailable()
    {
        if (Creature.Template.SpecialActionProbability > 0)
        {
            // A positive probability with no special clip is a setup error and throws. A zero
            // probability skips this check.
            if (ClipSpecial == 0)
            {
                throw new Exception("Special clip is missing for unit " + CreatureType);
            }
        }

        // Random.Range with ints excludes the maximum, so a probability of 25 succeeds on rolls 0
        // to 24.
        bool specialAvailable = UnityEngine.Random.Range(0, 100) < Creature.Template.SpecialActionProbability;

        if (!specialAvailable)
        {
            return false;
        }

        foreach (var medkit in GameController.Instance.UnitRegister.Medkits)
        {
            if (medkit == null)
            {
                continue;
            }

            var dist = XZ - medkit.XZ;
            // Any medkit already in range blocks another drop, which prevents stacking kits in one
            // place.
            if (dist.sqrMagnitude <= HealRadiusSqr)
            {
                return false;
            }
        }

        var allies = GameController.Instance.UnitRegister.GetUnits(Team);
        return allies.Any(u => CanHealUnit(u));
    }

    private bool CanHealUnit(ICommonBehaviour behaviour)
    {
        var unit = behaviour as CommonUnitBehaviour;

        // Only unit behaviours can be healed. Other registered behaviours and the dead are
        // skipped.
        if(unit == null || unit.IsDead)
        {
            return false;
        }

        if (unit.Creature.HealthPoints.IsMax)
        {
            return false;
        }

        var dist = XZ - unit.XZ;
        return (dist.sqrMagnitude <= HealRadiusSqr);
    }

    private IEnumerator CoSpecial()
    {
        return CoPlayClipOnce(ClipSpecial, SpecialEvent);
    }

    protected override IEnumerator CoIdleForOneFixedUpdate()
    {
        if (CheckIfSpecialIsAvailable())
        {
            return CoSpecial();
        }

        return base.CoIdleForOneFixedUpdate();
    }

    protected override IEnumerator CoMoveWithoutTarget()
    {
        if (CheckIfSpecialIsAvailable())
        {
            return CoSpecial();
        }

        return base.CoMoveWithoutTarget();
    }

    private void SpecialEvent()
    {
        // The kit lands 40 units ahead in the move direction and 3 units along z.
        var shift = new Vector3(40 * Targeter.MoveDirectionX, 0, 3);
        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            if (Team == UnitTeam.Left)
            {
                ((ZombieSpawner)GameController.Instance.LeftTeam.Spawner).SpawnAction(CreatureTemplate.CreatureType.item_medkit, XYZ + shift, true);
            }
            else
            {
                ((ZombieSpawner)GameController.Instance.RightTeam.Spawner).SpawnAction(CreatureTemplate.CreatureType.item_medkit, XYZ + shift, true);
            }
        }
        else
        {
            HumanSpawner.Instance.SpawnAction(CreatureTemplate.CreatureType.item_medkit, XYZ + shift, true);
        }
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        // The yellow cross marks the heal radius. The red line marks 20 units along z.
        Gizmos.color = Color.yellow;
        var scaleVectorX = new Vector3(HealRadius, 0, 0);
        var scaleVectorZ = new Vector3(0, 0, HealRadius);
        Gizmos.DrawLine(XYZ - scaleVectorX, XYZ + scaleVectorX);
        Gizmos.DrawLine(XYZ - scaleVectorZ, XYZ + scaleVectorZ);

        Gizmos.color = Color.red;
        var scaleVectorZ2 = new Vector3(0, 0, 20);
        Gizmos.DrawLine(XYZ - scaleVectorZ2, XYZ + scaleVectorZ2);
    }
}
