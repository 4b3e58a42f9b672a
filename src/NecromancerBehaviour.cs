/*
 * A zombie that never attacks directly: its attack goes to the same random choice as its rest,
 * either a normal rest or a special clip that raises children. The special clip's animation events
 * reach AnimationEvent, which counts them from zero and spawns one child on each of the first
 * three. Each spawn goes through a single zone object shared by every spawn. The glow turns on at
 * the first event and off at the third. CoMain walks and rests until death and stops walking once
 * the enemy base is reached during a battle.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class NecromancerBehaviour : ZombieBehaviour
{
    /// <summary>
    /// Created on the first spawn and parented to the unit, so later spawns reuse this zone and it
    /// moves with the necromancer.
    /// </summary>
    private AoeObject spawnZone;
    
    private int clipSpecial;
    /// <summary>
    /// Must be reset before each special clip so the case numbers match the clip's event order.
    /// </summary>
    private int eventsCounter;

    protected override void CustomZombieInit()
    {
        base.CustomZombieInit();
        this.clipSpecial = this.ClipSpecial;
        this.BattleUnit.SetShieldEffects(enable: true);
    }

    protected override IEnumerator CoRest()
    {
        // Range(0, 100) gives 0..99, so a probability of 30 takes the spawn branch on rolls 0..29;
        // a value of 100 or more always spawns.
        if (UnityEngine.Random.Range(0, 100) >= this.Creature.Template.SpecialActionProbability)
            return base.CoRest();
        return this.CoSpawnChildren();
    }

    protected override IEnumerator CoAttack()
    {
        return this.CoRest();
    }

    protected override void Die()
    {
        // Clears the glow in case death comes between the first and third event, which would
        // otherwise leave it lit.
        this.ToggleSpecialGlow(enable: false);
        base.Die();
    }

    private void AnimationEvent()
    {
        eventsCounter++;
        // Events after the third match no case and do nothing.
        switch (this.eventsCounter)
        {
            case 1:
                this.SpawnOneChild();
                this.ToggleSpecialGlow(enable: true);
                this.Dust();
                break;
            case 2:
                this.SpawnOneChild();
                break;
            case 3:
                this.SpawnOneChild();
                this.ToggleSpecialGlow(enable: false);
                break;
        }
    }

    private void Dust()
    {
        GameController.Instance.AoeTemplates.Spawn(Aoe.Template.SimpleDust, XYZ);
    }

    protected override IEnumerator CoMain()
    {
        if (!this.IsDead)
        {
            // Scales the sprite's X by the move direction so it faces the way it walks.
            this.BattleUnit.SpriteScale = new Vector3(this.Targeter.MoveDirectionX, 1f, 1f);
            this.Randomizer.UpdateVisualBonusEffect();
        }
        while (!this.IsDead)
        {
            this.CheckTimelessWhileInMainCoroutine();
            if (this.NeedWalk())
            {
                yield return this.CoWalk();
                // After each walk cycle, a unit that has left the battlefield destroys itself and
                // ends the loop.
                if (this.IsAwayFromBattlefield())
                {
                    this.Destroy();
                    yield break;
                }
            }
            else
                yield return this.CoRest();
        }
    }

    protected override IEnumerator CoWalk()
    {
        this.BattleUnit.PlayClip(this.ClipMove, null);
        // Moves one step per fixed update until the move clip ends, so one call covers one clip
        // length; death exits early.
        do
        {
            if (this.IsDead)
                yield break;
            this.UnitMover.MoveForward();
            yield return WaitFor.FixedUpdate;
        }
        while (!this.BattleUnit.IsClipEnded);
    }

    protected override bool NeedWalk()
    {
        var inBattle = GameController.Instance.BattleState == GameController.BattleStateEnum.InProgress;
        // At the enemy base during battle, walking stops and CoMain falls through to CoRest, which
        // spawns children or rests.
        if (inBattle && this.IsEnemyBaseReached)
        {
            return false;
        }

        return base.NeedWalk();
    }
    private void SpawnOneChild()
    {
        // An animation event can arrive after the unit's BattleUnit is gone; the spawn is skipped
        // then.
        if (this.BattleUnit == null) return;
        if (spawnZone == null)
        {
            Vector3 pos = XYZ;
            spawnZone = GameController.Instance.AoeTemplates.Spawn(Aoe.Template.NecromancerZone, pos);
            // Passing true keeps the zone at its current world position while it follows the unit.
            spawnZone.transform.SetParent(BattleUnit.transform, true);
        }
        spawnZone.RaiseEvent(Aoe.Event.Spawn);
    }

    private IEnumerator CoSpawnChildren()
    {
        // Restarts the count so the three events of this clip map to cases 1 to 3.
        this.eventsCounter = 0;
        yield return CoPlayClipOnce(this.clipSpecial, AnimationEvent);
    }
}
