/*
 * A zombie that hunts a distant target that is not a support unit and speeds up as it closes in.
 * On contact it dies by its own hand. Against a target that is not a CommonUnitBehaviour, it
 * attacks once the target is in melee range and then kills itself. Against a unit within distance
 * 10, it converts that unit to offal and kills itself. With no target it walks or rests like other
 * zombies. A light follows the sprite and is hidden on death, and the death sound is suppressed
 * after a self-inflicted death.
 */
using System.Collections;
using UnityEngine;

public class SphereBehaviour : ZombieBehaviour
{
    private const CreatureTemplate.CreatureType ConvertingPreyTo = CreatureTemplate.CreatureType.z_offal;
    private FxRotatingLight rotatingLight;
    /// <summary>
    /// Set just before the self-kill so PlayDeathSound can tell it apart from an ordinary death.
    /// </summary>
    private bool suicideTrigger;
    
    protected override void CustomZombieInit()
    {
        base.CustomZombieInit();

        Color color = new Color(1, 1, 1, 0.6f);
        
        rotatingLight = Game.Instance.LightsStorage.SpawnLight(LightsStorage.Color.LightBlue,
            BattleUnit.AnimatorSprite.transform.parent, color);
        rotatingLight.transform.localPosition = new Vector3(2, 15, 0.01f);
    }
    
    private ICommonBehaviour FindDistantTarget()
    {
        // Support units are never chosen as targets.
        System.Func<ICommonBehaviour, bool> filter = (t) => !(t.Type == UnitType.Support);
        return Targeter.FindBestDistTargetForHumanAttacker(filter);
    }

    private IEnumerator MoveTo(ICommonBehaviour target)
    {
        // A frozen sphere waits one fixed step without moving.
        if (IsFrozen)
        {
            yield return WaitFor.FixedUpdate;
            yield break;
        }

        BattleUnit.PlayClipIfNotPlaying(ClipMove);
        
        // Against a base the sphere just walks forward; other targets are approached at their XZ
        // position.
        if (target.Type == UnitType.Base)
        {
            UnitMover.MoveForward();
        }
        else
        {
            UnitMover.MoveToXZ(target.XYZ.x, target.XYZ.z);
        }
        
        yield return WaitFor.FixedUpdate;
    }
    protected override IEnumerator CoMain()
    {
        yield return CoBeforeMainLoop();
        while (!IsDead)
        {
            CheckTimelessWhileInMainCoroutine();
            if (Target != null && Target.IsDead) ClearTarget();
            // A forced change of move direction drops the current target so that a new one is
            // searched for.
            var moveDirChanged = UnitMover.ApplyChangeMoveDirByForcedTarget();
            if (moveDirChanged) ClearTarget();
            if (Target == null)
            {
                var searchTarget = FindDistantTarget();
                
                if (searchTarget != null)
                {
                    SetTarget(searchTarget);
                    SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlaySphereAgression(BattleUnit.AudioSource));
                }
            }
            if (Target != null)
            {
                Vector2 attackPoint = Target.XZ;
                if (Target.Type == UnitType.Base)
                {
                    // Aims at the base's near edge: Right when moving left (-1), otherwise Left.
                    attackPoint.x = Targeter.MoveDirectionX == -1 ? Target.Right : Target.Left;
                }
                
                float distToTargetSqr = (XZ - attackPoint).sqrMagnitude;
                // Capping the squared distance at 10000 (distance 100) keeps the speed formula
                // below from going negative.
                if (distToTargetSqr > 10000f) { distToTargetSqr = 10000f; }

                var unitTarget = Target as CommonUnitBehaviour;
                if (unitTarget == null)
                {
                    if (Targeter.IsTargetInMeleeZone(Target))
                    {
                        IsNextAttackCritical = Creature.MeleeDamage.CheckIfCritical();
                        Attack(IsNextAttackCritical);
                        suicideTrigger = true;
                        MakeFatalDamage(this);
                        // continue returns to the IsDead check, which ends the loop once the
                        // self-damage is fatal.
                        continue;
                    }
                }
                else if (distToTargetSqr <= 10 * 10)
                {
                    // Reached only when the target is a unit within distance 10 (squared distance
                    // 100 or less).
                    GameController.Instance.Explosions.SpawnSmallDeathExploson(unitTarget.XYZ);
                    unitTarget.ConvertTo(ConvertingPreyTo, 0);
                    suicideTrigger = true;
                    MakeFatalDamage(this);
                    continue;
                }
                
                // Speed rises as the target nears. At distance 60 (squared 3600) it is (10000 -
                // 3600) / 20 = 320, and at contact it is 500. Below the default it is raised to
                // the default.
                float speedPPS = (10000f - distToTargetSqr) / 20;
                if (speedPPS < Creature.Speed.DefaultSpeed) { speedPPS = Creature.Speed.DefaultSpeed; }
                Creature.Speed.SetCustomSpeed(speedPPS);
                yield return MoveTo(Target);
            }
            else
            {
                // Without a target, the custom speed is cleared so normal walking speed applies.
                Creature.Speed.SetCustomSpeed(null);
                // A unit that cannot rest keeps walking even when it does not need to.
                if (!CanRest || NeedWalk())
                {
                    yield return CoWalk();
                    if (IsAwayFromBattlefield())
                    {
                        Destroy();
                        yield break;
                    }
                }
                else
                {
                    yield return CoRest();
                }
            }
        }
    }

    protected override IEnumerator CoWalk()
    {
        BattleUnit.PlayClip(ClipMove);
        do
        {
            if (IsDead) yield break;
            UnitMover.MoveForward();
            yield return WaitFor.FixedUpdate;
        }
        while (!BattleUnit.IsClipEnded);
    }
    
    protected override void PlayDeathSound()
    {
        // The sphere death sound plays only when something else killed the sphere.
        if (!suicideTrigger)
        {
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlaySphereDeath());
        }
    }
    
    protected override void Die()
    {
        MarkDisintegrated();
        
        if (rotatingLight != null) rotatingLight.Hide();
        
        base.Die();
    }
}
