/*
 * Starts the unit in a boosted special mode and drops it after the first special melee attack. In
 * that mode it has full aggression and agility, 1.2x speed, triple melee damage with a certain
 * crit, a custom melee zone, freeze-debuff resistance and no fire-zone tracking. The stats are
 * saved into defaultState before the boosts are applied, so Restore brings back the normal values.
 * The base init is told not to start its main coroutine, and this class starts CoMain itself once
 * setup is done.
 */
using System;
using System.Collections;
using UnityEngine;

public class MechanicBehaviour : HumanBehaviour
{
    private UnitState defaultState;
    private bool specialMode = true;

    public override void InitHuman(Spawner.SpawnInfo info)
    {
        DenyStartMainCoroutineOnInit = true;

        base.InitHuman(info);

        ClipMove = ClipData.HashMove2; // needed to inner speed calc, will be fixed after the unit restore.

        defaultState = new UnitState();
        // Must run before the boosts below, or Restore would bring the boosted values back.
        defaultState.Save(this);

        Creature.Aggression = 100;
        Creature.Agility = 100;
        Creature.Speed.SetCustomSpeed(Creature.Speed.DefaultSpeed * 1.2f);
        Creature.MeleeDamage.Value *= 3;

        Creature.MeleeDamage.CritChance = 1.0f;

        Targeter.MeleeZoneX = 30;
        Targeter.MeleeZoneZ = 20;

        HaveResistForFreezeDebuff = true;
        UnitMover.EnableFireZoneTracker = false;

        StartCoroutine(CoMain());
    }

    protected override int GetMeleeClip()
    {
        if (specialMode)
        {
            return ClipData.HashMeleeSpecial;
        }

        return base.GetMeleeClip();
    }

    protected override IEnumerator CoPerformNonLoopMeleeAttack()
    {
        yield return base.CoPerformNonLoopMeleeAttack();

        // The special mode ends only after an attack the unit survives. A dead unit keeps the
        // special flags.
        if (!IsDead && specialMode)
        {
            specialMode = false;
            ClipMove = ClipData.HashMove;
            defaultState.Restore(this);
            UnitMover.EnableFireZoneTracker = true;
            GameController.Instance.CorpseManager.SpawnDecal(CreatureType, CorpseManager.Decal.AfterMelee, XYZ, Targeter.MoveDirectionX);
        }
    }


    protected override void OnMeleeAttackTriggered()
    {
        base.OnMeleeAttackTriggered();
        // During special mode each hit raises dust 30 units ahead, plus a small death explosion
        // unless the target is a base.
        if (specialMode)
        {
            var shift = new Vector3(Targeter.MoveDirectionX * 30, 0, 0);
            var xyz = XYZ + shift;
            Instantiate(GameController.Instance.BattleEffects.FxDustExplosion, xyz, Quaternion.identity);

            if (Target != null && Target.Type != UnitType.Base)
            {
                GameController.Instance.Explosions.SpawnSmallDeathExploson(xyz);
            }
        }
    }
}
