/*
 * Gives a ranged human a shield phase. When the shield first drops to zero, HealthPoints_Changed
 * queues CoChangeState as the custom main-loop action. That routine plays a transition clip,
 * leaves a shield decal, steps the unit back and switches it to a second set of idle, move, fire
 * and melee clips.
 */
using System.Collections;
using UnityEngine;
 
public class HeavyGuardBehaviour : HumanRangeBehaviour
{
    private int clipChangeState;
 
    private int lastShieldValue;
 
    public override void InitHuman(Spawner.SpawnInfo info)
    {
        base.InitHuman(info);
 
        HealthBar.ShowHealthWhenFull = true;  // force show HP bar when HP/Armor full
 
        // Starts at the full shield; with a ShieldMax of 0 the transition never triggers.
        lastShieldValue = Creature.HealthPoints.ShieldMax;
 
        Creature.HealthPoints.Changed += HealthPoints_Changed;
    }
 
    protected override void InitAnimationClips()
    {
        base.InitAnimationClips();
        clipChangeState = Animator.StringToHash("ChangeState");
    }
 
    private void HealthPoints_Changed()
    {
        if (lastShieldValue > 0)
        {
            if (Creature.HealthPoints.ShieldCurrent <= 0)
            {
                // Storing the non-positive value makes the outer condition false from now on, so
                // the transition is queued only once.
                lastShieldValue = Creature.HealthPoints.ShieldCurrent;
                CustomMainLoopAction = CoChangeState();
            }
        }
    }
 
    private IEnumerator CoChangeState()
    {
        // The health bar stays hidden during the transition clip, which ends early if the unit
        // dies.
        HealthBar.HiddenBySpecial = true;
        var routine = CoPlayClipOnce(clipChangeState);
        while (!IsDead && routine.MoveNext())
        {
            yield return routine.Current;
        }
        HealthBar.HiddenBySpecial = false;
 
        GameController.Instance.CorpseManager.SpawnDecal(GameController.Instance.BattleEffects.FxShieldDecal, XYZ, Targeter.MoveDirectionX);
 
        //change animations
        ClipIdle = Animator.StringToHash("Idle2");
        ClipMove = Animator.StringToHash("Move2");
        ClipAim = Animator.StringToHash("Idle2");
        ClipFire = Animator.StringToHash("Fire2");
        ClipReload = Animator.StringToHash("Idle2");
 
        MeleeAttackClips.Clear();
        MeleeAttackClips.Add(Animator.StringToHash("Melee2"));
 
        CustomMainLoopAction = null;
        // Shifts 20 units against the move direction, e.g. x decreases by 20 when facing right.
        XYZ += new Vector3(-20 * Targeter.MoveDirectionX, 0);
    }
 
    protected override int GetMeleeClip()
    {
        int clip;
        // After the transition the melee list holds only Melee2, so this returns it unless a
        // critical clip applies.
        if (ClipMeleeCritical != 0 && IsNextAttackCritical)
            clip = ClipMeleeCritical;
        else
            clip = MeleeAttackClips[0];
        return clip;
    }
}
