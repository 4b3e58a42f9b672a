/*
 * Runs the main decision loop of a human unit as a coroutine started from InitHuman. CoMain
 * handles ordinary units. After resurrection and any PvP start block, each pass checks in order
 * the freeze debuff, moving off the bus way, a bandit leaving the base and a queued
 * CustomMainLoopAction. Otherwise it selects targets: high-priority distant targets beat melee
 * targets, and melee beats walking to a distant target. With no target the unit walks on, or idles
 * in PvP. CoMainZombieBaseAttacker drives units that attack the enemy base and prefers a
 * cephalopod over the front base. Both loops run until death or until the unit leaves the
 * battlefield and is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
 
public class HumanBehaviour : CommonHumanBehaviour
{
    /// <summary>
    /// Reused buffer filled by Targeter.FindMeleeTargets; each pass of either loop fills it before
    /// reading it.
    /// </summary>
    private readonly List<ICommonBehaviour> meleeTargets = new List<ICommonBehaviour>();
 
    public override void InitHuman(Spawner.SpawnInfo info)
    {
        base.InitHuman(info);
 
        if (!DenyStartMainCoroutineOnInit)
        {
            // The loop is chosen once here, from whether the targeter marks the unit as an enemy
            // base attacker.
            var mainRoutine = Targeter.IsEnemyBaseAttacker() ? CoMainZombieBaseAttacker() : CoMain();
            StartCoroutine(mainRoutine);
        }
    }
 
    protected override void ResurrectActions()
    {
        base.ResurrectActions();
 
        // The h_glenn2 visual type comes back with half of its maximum health removed, e.g. 50
        // taken from a max of 100.
        if(VisualType == CreatureTemplate.CreatureType.h_glenn2)
            Creature.HealthPoints.Subtract(Creature.HealthPoints.Max / 2);
    }
 
    protected IEnumerator CoMain()
    {
        var coResurrect = CoResurrect();
        while (coResurrect.MoveNext())
        {
            yield return coResurrect.Current;
        }
 
        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            // While PvP is blocked the unit idles and a start balloon is spawned on every step;
            // the outer loop restarts the idle clip if it finishes before the block lifts.
            while (GameController.Instance.PVPBattleGui.Blocked)
            {
                var routine = CoIdle(ClipIdle);
                while (routine.MoveNext() && GameController.Instance.PVPBattleGui.Blocked)
                {
                    SpawnBalloon(UnitReplics.ReplicType.HumanStartPVP, false);
                    yield return routine.Current;
                }
            }
        }
 
        if (!IsDead)
        { 
            // Sets the sprite facing from the move direction once the unit is free to act.
            BattleUnit.SpriteScale = new Vector3(Targeter.MoveDirectionX, 1, 1);
            Randomizer.UpdateVisualBonusEffect();
        }
 
        while (!IsDead)
        {
            CheckTimelessWhileInMainCoroutine();
 
            if (Target != null && Target.IsDead)
                ClearTarget();
 
            // Branch order sets priority: a frozen unit with an idle clip idles before any
            // movement, custom action or targeting.
            if (FreezeDebuffActive && HaveIdle)
            {
                var coIdle = CoIdle(ClipIdle);
                while (coIdle.MoveNext())
                {
                    yield return coIdle.Current;
                }
            }
            else if (IsMovingAwayFromBusWay)
            {
                var routine = CoMoveAwayFromBusWay();
                while (routine.MoveNext())
                {
                    yield return routine.Current;
                }
            }
            else if (IsBanditLeavingBase())
            {
                var coMoveWithoutTarget = CoMoveWithoutTarget();
                while (coMoveWithoutTarget.MoveNext())
                {
                    yield return coMoveWithoutTarget.Current;
                }
            }
            else if (CustomMainLoopAction != null)
            {
                var routine = CustomMainLoopAction;
                // The custom action stops as soon as CustomMainLoopAction is cleared, even
                // mid-routine.
                while (CustomMainLoopAction != null && routine.MoveNext())
                {
                    yield return routine.Current;
                }
                // An action queued by the ending one is kept for the next pass.
                if (CustomMainLoopAction == routine)
                    CustomMainLoopAction = null;
            }
            else
            {
                // snipers must take move direction overlapped by forced target
                bool moveDirectionChanged = UnitMover.ApplyChangeMoveDirByForcedTarget();
                // A direction change caused by a forced target makes the current target stale, so
                // it is dropped.
                if (moveDirectionChanged)
                    ClearTarget(); 
 
                // melee attackers first search melee targets (snipers and df don't), 
                // distant targets may be stronger then melee
                bool gotDistantTarget = false;
                ICommonBehaviour distantTarget = null;
                bool gotMeleeTargets = false;
                bool skipHighPriorityTargetSearch = false;
                if (IsAttackingMeleeTarget)
                {
                    // current target in melee already - do nothing else
                    skipHighPriorityTargetSearch = true;
                }
                else
                {
                    // find melee targets first
                    // this action also requires for scrolling when there are no other targets
                    gotMeleeTargets = true;
                    Targeter.FindMeleeTargets(meleeTargets);
 
                    // if enemy base in melee zone, skip other targets search (mele or dist) to not
                    // stop/attack something else
                    var enemyBaseTarget = meleeTargets.Find(t => t.Type == UnitType.Base && Targeter.IsTargetInMeleeZone(t, ExtraMoveX));
                    if (enemyBaseTarget != null)
                    {
                        skipHighPriorityTargetSearch = true;
                    }
                }
 
                // Reached only when no melee fight is in progress and no enemy base is in the
                // melee zone.
                if (!skipHighPriorityTargetSearch)
                {
                    gotDistantTarget = true;
                    // With a barricade the enemy base counts as a distant target; without one,
                    // bases are excluded.
                    distantTarget = GameController.Settings.Mission.WithBarricade 
                        ? FindDistantTarget()
                        : FindDistantTargetExceptEnemyBase();
 
                    if (distantTarget != null && Targeter.IsHighPriorityTarget(distantTarget))
                    {
                        var routine = CoAttackOrMoveTo(distantTarget);
                        while (routine.MoveNext())
                        {
                            yield return routine.Current;
                        }
                        // After a high-priority target is handled, the pass restarts so every
                        // check above runs again.
                        continue;
                    }
                }
 
                // Runs only when the first search was skipped because the unit was already
                // fighting in melee.
                if (!gotMeleeTargets)
                {
 
                    Targeter.FindMeleeTargets(meleeTargets);
                }
 
                var meleeTarget = Targeter.GetMeleeTarget(meleeTargets, Target, ExtraMoveX);
 
                if (meleeTarget != null)
                {
                    var routine = CoAttackMelee(meleeTarget, ClipIdle);
                    while (routine.MoveNext())
                    {
                        yield return routine.Current;
                    }
                }
                else
                {
                    // A distant target found earlier in this pass is reused, so the search runs at
                    // most once per pass.
                    if (!gotDistantTarget)
                    {
                        distantTarget = GameController.Settings.Mission.WithBarricade
                            ? FindDistantTarget()
                            : FindDistantTargetExceptEnemyBase();
                    }
 
                    if (distantTarget != null)
                    {
                        var routine = CoMoveTo(distantTarget);
                        while (routine.MoveNext())
                        {
                            yield return routine.Current;
                        }
                    }
                    else
                    {
                        // With no target at all, the unit walks on outside PvP and stands idle in
                        // PvP.
                        var move = (GameController.Settings.Mode != GameController.Mode.PvP)
                            ? CoMoveWithoutTarget()
                            : CoIdle(ClipIdle);
 
                        while (move.MoveNext())
                        {
                            yield return move.Current;
                        }
 
                        // if unit moved too far - dies
                        // ElectroBarricade Event workaround - coins should be dropped when unit dies without barricade
                        if (IsAwayFromBattlefield())
                        {
                            // The loot effect is placed at the zombie base x, at the unit's own y
                            // and z.
                            if (GameController.Settings.Mission.IsEvent && !GameController.Settings.Mission.WithBarricade)
                            {
                                FxLoot fx = Instantiate(GameController.Instance.BattleEffects.FxLoot);
                                fx.Init(BattleLoot.InBattleItemType.Coins, 10);
                                fx.transform.position = new Vector3(GameController.Instance.ZombieBase.transform.position.x, XYZ.y, XYZ.z);
                            }
 
                            // Destroying the unit also ends this loop through yield break.
                            Destroy();
                            yield break;
                        }
                    }
                }
            }
        }
    }
 
    private IEnumerator CoMainZombieBaseAttacker()
    {
        if (!IsDead)
            Randomizer.UpdateVisualBonusEffect();
 
        while (!IsDead)
        {
            CheckTimelessWhileInMainCoroutine();
 
            if (Target != null && Target.IsDead)
                ClearTarget();
 
            // Here moving off the bus way is checked before the freeze debuff, the reverse of
            // CoMain.
            if (IsMovingAwayFromBusWay)
            {
                var routine = CoMoveAwayFromBusWay();
                while (routine.MoveNext())
                {
                    yield return routine.Current;
                }
            }
            else if (FreezeDebuffActive && HaveIdle)
            {
                var routineIdle = CoIdle(ClipIdle);
                while (routineIdle.MoveNext())
                {
                    yield return routineIdle.Current;
                }
            }
            else
            {
                // если в зоне атаки есть цефалопод - убить его как "основной источник урона"
                // если нет цефалопода - убить переднюю ("первую") базу
                var enemyBase = GameController.Instance.UnitRegister.GetUnits(UnitTeam.Right).FirstOrDefault(t => t is CephalopodaBehaviour)
                                ?? GameController.Instance.GetOtherTeam(Team).Base;
 
                // if the enemy base isn`t in zombie base attack area - go to the base
                // else attack the base
                if (enemyBase != null && !enemyBase.IsDead && !Targeter.IsTargetInVerticalMeleeZone(enemyBase))
                {
                    // A live target outside the vertical melee zone is walked to; a missing or
                    // dead target falls through to the melee search below.
                    var routine = CoMoveTo(enemyBase);
                    while (routine.MoveNext())
                    {
                        yield return routine.Current;
                    }
                }
                else
                {
                    Targeter.FindMeleeTargets(meleeTargets);
                    // Only a base or a cephalopod inside the melee zone is attacked here; other
                    // melee targets are ignored.
                    var enemyBaseInMeleeRange = meleeTargets.Find(t => (t.Type == UnitType.Base || t is CephalopodaBehaviour) && Targeter.IsTargetInMeleeZone(t, ExtraMoveX));
 
                    if (enemyBaseInMeleeRange != null)
                    {
                        var routine = CoAttackMelee(enemyBaseInMeleeRange, ClipIdle);
                        while (routine.MoveNext())
                        {
                            yield return routine.Current;
                        }
                    }
                    else
                    {
                        ICommonBehaviour distantTarget = FindDistantTargetExceptEnemyBase();
 
                        if (distantTarget != null)
                        {
                            // With a non-base distant target, the unit takes one outflank step per
                            // pass instead of attacking it.
                            var routine = CoOutflank(distantTarget);
                            while (routine.MoveNext())
                            {
                                yield return routine.Current;
                            }
                        }
                        else
                        {
                            var routine = CoMoveWithoutTarget();
                            while (routine.MoveNext())
                            {
                                yield return routine.Current;
                            }
 
                            // if unit moved too far - dies
                            if (IsAwayFromBattlefield())
                            {
                                Destroy();
                                yield break;
                            }
                        }
                    }
                }
            }
        }
    }
 
    /// <summary>
    /// If CoSetTarget yields anything, it is run to its end and nothing else happens. Otherwise the
    /// target is attacked in melee when it is in the melee zone, or walked to.
    /// </summary>
    private IEnumerator CoAttackOrMoveTo(ICommonBehaviour target)
    {
        // attack if melee aim or aim in x & z
        var coSetTarget = CoSetTarget(target, ClipIdle);
        if (coSetTarget.MoveNext())
        {
            do
            {
                yield return coSetTarget.Current;
            } while (coSetTarget.MoveNext());
            yield break;
        }
 
        // move otherwise
        bool isTargetInMeleeZone = Targeter.IsTargetInMeleeZone(target, IsAttackingMeleeTarget ? 0 : ExtraMoveX);
        // While already fighting in melee, the zone is checked without ExtraMoveX.
        if (isTargetInMeleeZone)
        {
            var routine = CoAttackMelee(target, ClipIdle);
            while (routine.MoveNext())
            {
                yield return routine.Current;
            }
        }
        else
        {
            var routine = CoMoveTo(target);
            while (routine.MoveNext())
            {
                yield return routine.Current;
            }
        }
    }
 
    private ICommonBehaviour FindDistantTarget()
    {
        Func<ICommonBehaviour, bool> defaultCondition = t => true;
        Func<ICommonBehaviour, bool> backwardCondition = t => t.XYZ.z < BusWayMinZ;
 
        // After moving off the bus way, only targets with z below BusWayMinZ are considered.
        if (DidMoveAwayFromBusWay)
        {
            return Targeter.FindBestDistTargetForHumanAttacker(backwardCondition);
        }
        else
        {
            return Targeter.FindBestDistTargetForHumanAttacker(defaultCondition);
        }
    }
 
    private ICommonBehaviour FindDistantTargetExceptEnemyBase()
    {
        // Same selection as FindDistantTarget, except that any base creature type is filtered out.
        Func<ICommonBehaviour, bool> defaultCondition = t => UnitsManager.IsBase(t.CreatureType) == false;
        Func<ICommonBehaviour, bool> backwardCondition = t => UnitsManager.IsBase(t.CreatureType) == false &&
                                                              t.XYZ.z < BusWayMinZ;
 
        if (DidMoveAwayFromBusWay)
        {
            return Targeter.FindBestDistTargetForHumanAttacker(backwardCondition);
        }
        else
        {
            return Targeter.FindBestDistTargetForHumanAttacker(defaultCondition);
        }
    }
 
    private IEnumerator CoOutflank(ICommonBehaviour target)
    {
        // One step per call: the move clip plays if the step moved the unit and idle plays
        // otherwise, then a single fixed update is yielded and the caller's loop decides again.
        if (UnitMover.MoveOutflankStep(target))
            BattleUnit.PlayClipIfNotPlaying(ClipMove);
        else
            BattleUnit.PlayClipIfNotPlaying(ClipIdle);
 
        yield return WaitFor.FixedUpdate;
    }
 
    protected override void Die()
    {
        base.Die();
    }
 
}
