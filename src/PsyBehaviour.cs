/*
 * A zombie whose rest may become a special clip whose animation event pushes and damages enemy
 * units and spawns a displacement explosion effect. Targets come from the other team, filtered by
 * the push manager, and only those on the side the unit faces are hit. ApplyPushByZone scales
 * damage and push force linearly with closeness to the centre, down to zero at PsyMaxPushDistance.
 * On death the unit disintegrates into an alien explosion.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PsyBehaviour : ZombieBehaviour
{
    private int clipSpecial;

    protected override void CustomZombieInit()
    {
        base.CustomZombieInit();
        clipSpecial = ClipSpecial;
    }

    protected override IEnumerator CoRest()
    {
        if (UnityEngine.Random.Range(0, 100) < Creature.Template.SpecialActionProbability)
        {
            return CoPlayClipOnce(clipSpecial, AnimationEvent);
        }
        else
        {
            return base.CoRest();
        }
    }

    protected override void Die()
    {
        MarkDisintegrated();
        BattleUnit.ColorController.InstantHide();
        GameController.Instance.Explosions.SpawnAlienDeathExplosion(XYZ);

        base.Die();
    }

    public void ApplyPushByZone(Vector2 center, List<ICommonBehaviour> targets, int maxDamage)
    {
        float speed = BattleParams.Instance.PsyPushSpeed;
        float force = BattleParams.Instance.PsyPushForce;
        float maxDist = BattleParams.Instance.PsyMaxPushDistance;
        // The force at distance zero; damage is divided by it so that a target at the centre takes
        // the full maxDamage.
        float maxForce = maxDist * force;

        foreach (var target in targets)
        {
            int dirX = target.XZ.x < center.x ? -1 : 1;
            // dirX is -1 for a target left of centre and 1 otherwise; targets behind the unit are
            // skipped.
            if (dirX != Targeter.MoveDirectionX) { continue; }
            
            float dist = Vector2.Distance(center, target.XZ);
            float targetForce = (maxDist - dist) * force;
            // Weak pushes are dropped; with force 2 and maxDist 100, a target farther than 98.5
            // gives less than 3.
            if (targetForce < 3) { continue; }

            // With maxDist 100 and dist 40 the ratio is 60/100, so damage is 60% of maxDamage,
            // rounded.
            int damage = Mathf.RoundToInt(targetForce / maxForce * maxDamage);
            AttackManager.DoAttack(null, target, damage, DamageType.Melee, -dirX);

            // A target killed by the hit is not pushed.
            if (target.IsDead) { continue; }

            // The duration grows with force at the fixed PsyPushSpeed, so a stronger push lasts
            // longer.
            float time = targetForce / speed;
            GameController.Instance.PushManager.ApplyPushTo(target, targetForce, dirX, time, Ease.Unset); 
        }
    }

    private void SpawnExplosion(Vector2 center)
    {
        GameController.Instance.InitDisplacementShader();
        UnitDataScriptableObject data = GameController.Instance.AssetBundleLoaderUnitData.LoadBundle(CreatureType);
        // The prefab is looked up by case-insensitive name among the creature's bundle prefabs.
        FxPsyDisplacementExplosion effect = Instantiate(
            data.Prefabs.Find(p => "FxPsyDisplacementExplosion".Equals(p.name, System.StringComparison.CurrentCultureIgnoreCase)),
            GameController.Instance.EffectsParent, false).GetComponent<FxPsyDisplacementExplosion>();
        effect.transform.position = XYZ;
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayTelecineticBlast(BattleUnit.AudioSource));
    }

    private void AnimationEvent()
    {
        // The lazy query is turned into a list once, before ApplyPushByZone iterates it.
        var targets = GameController.Instance.UnitRegister.GetUnitsForOtherTeam(Team)
            .Where(c => GameController.Instance.PushManager.IsCanApplyPushTo(c));

        ApplyPushByZone(XZ, targets.ToList(), Creature.MeleeDamage.Value);
        SpawnExplosion(XYZ);
    }
}
