using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One healing pulse of a medkit: it heals the living units of its team within its radius by the
/// medkit's power (more for a kit dropped by a ranked medic), plays its clip, then reports done.
/// </summary>
public class HealExplosion : MonoBehaviour
{
    private const string ClipName = "heal_explosion";
    /// <summary>
    /// Each rank of the medic who dropped the kit adds this share of the heal.
    /// </summary>
    private const float RankBonus = 0.1f;

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private float radius = 105f;

    private UnitTeam teamForHealing;

    public void SetTeamForHealing(UnitTeam team)
    {
        teamForHealing = team;
    }

    public void Explode(Action onDone, int rank)
    {
        float power = BattleItemUpgradeManager.Instance.GetParameterValue(CreatureTemplate.CreatureType.item_medkit, BattleItemUpgradeManager.UpgradeType.Power);
        int heal = Mathf.RoundToInt(power * (1 + rank * RankBonus));
        var center = new Vector2(transform.position.x, transform.position.z);

        foreach (var behaviour in GameController.Instance.UnitRegister.GetUnits(teamForHealing))
        {
            var unit = behaviour as CommonUnitBehaviour;
            if (unit != null && !unit.IsDead && (unit.XZ - center).sqrMagnitude <= radius * radius)
            {
                unit.Creature.HealthPoints.Restore(heal);
            }
        }

        StartCoroutine(CoWaitClip(onDone));
    }

    private IEnumerator CoWaitClip(Action onDone)
    {
        animator.Play(ClipName);
        do
        {
            yield return null;
        }
        while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

        onDone();
    }
}
