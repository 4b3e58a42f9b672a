/*
 * Drives a ranged human through the whole battle. It first waits for resurrection, then waits
 * while the PvP GUI is blocked, and then repeats a main loop until death. Each loop step picks one
 * of: freeze idle, moving off the bus way, a custom action, a melee response, or ranged behaviour.
 * The ranged path reloads when ammo is short and may hold position once the enemy base is within
 * shoot range. Otherwise it picks a target and aims, shoots or moves toward it. Inner routines are
 * stepped by hand with MoveNext, so each step can end early on death or when a state flag changes.
 */
using System.Collections;
using UnityEngine;

public class HumanRangeBehaviour : CommonHumanBehaviour
{
    /// <summary>
    /// Bounds in fixed-time seconds for one aim pause. Each CoAim call picks a random value between
    /// them.
    /// </summary>
    private const float MinAimTime = 0.3f;
    private const float MaxAimTime = 0.5f;

    private int clipAim;

    private int clipFire;

    private int clipReload;

    /// <summary>
    /// Cleared on every target change. CoAimAndShoot then only aims on one pass and shoots on a
    /// later pass.
    /// </summary>
    private bool isAimedToTarget;
    private bool isEnemyBaseReached;
    /// <summary>
    /// The enemy spawner X recorded when the base was reached. A later spawner position beyond it
    /// clears the reached flag.
    /// </summary>
    private float? enemyBaseCheckedSpawnerX;
    /// <summary>
    /// The unit's own X when the base was reached. Moving back past it clears the reached flag.
    /// </summary>
    private float enemyBaseReachedPositionX = float.MinValue;

    private UnitShootingUtils shootingUtils = new UnitShootingUtils();

    protected int ClipAim
    {
        get
        {
            return clipAim;
        }

        set
        {
            clipAim = value;
        }
    }

    protected virtual int ClipFire
    {
        get
        {
            return clipFire;
        }

        set
        {
            clipFire = value;
        }
    }

    protected int ClipReload
    {
        get
        {
            return clipReload;
        }

        set
        {
            clipReload = value;
        }
    }

    protected virtual Vector2 BulletSpawnPos
    {
        get { return XZ + new Vector2(Creature.Weapon.OffsetX * Targeter.MoveDirectionX, 0); }
    }

    protected UnitShootingUtils ShootingUtils
    {
        get
        {
            return shootingUtils;
        }
    }

    public override void MoveAwayFromBusWay()
    {
        // Moving away from the bus way shifts the unit, so the held-at-base state no longer
        // applies.
        isEnemyBaseReached = false;
        base.MoveAwayFromBusWay();
    }

    public override void InitHuman(Spawner.SpawnInfo info)
    {
        base.InitHuman(info);
        // A lambda is passed instead of a value, so the shooting helper reads the spawn position
        // fresh as the unit moves and turns.
        shootingUtils.Init(Targeter, () => BulletSpawnPos, Creature.Weapon.RangeRadius, Creature.Weapon.ShootAngle);
        StartCoroutine(CoStates());
    }

    protected override void InitAnimationClips()
    {
        base.InitAnimationClips();
        clipAim = BattleUnit.GetClip(ClipData.HashAim);
        clipFire = BattleUnit.GetClip(ClipData.HashFire);
        clipReload = BattleUnit.GetClip(ClipData.HashReload);
    }

    protected virtual IEnumerator CoStates()
    {
        var routine = CoResurrect();

        while (routine.MoveNext())
        {
            yield return routine.Current;
        }

        SpawnBalloon(UnitReplics.ReplicType.HumanStartPVP, true);
        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            if (GameController.Instance.PVPBattleGui.Blocked)
            {
                // The outer loop restarts the idle clip each time it ends. The inner loop also
                // stops as soon as the block lifts, so the unit reacts within one step.
                while (GameController.Instance.PVPBattleGui.Blocked)
                {
                    routine = CoIdle(ClipIdle);
                    while (routine.MoveNext() && GameController.Instance.PVPBattleGui.Blocked)
                    {
                        SpawnBalloon(UnitReplics.ReplicType.HumanStartPVP, false);
                        yield return routine.Current;
                    }
                }
            }
        }

        if (!IsDead)
        {
            Randomizer.UpdateVisualBonusEffect();
        }

        // Each branch yields at least once, apart from the early exits in CoHasNoMeleeTarget, so
        // the loop moves forward frame by frame.
        while (!IsDead)
        {
            CheckTimelessWhileInMainCoroutine();

            if (Target != null && Target.IsDead)
            {
                ClearTarget();
            }

            if (FreezeDebuffActive && HaveIdle)
            {
                routine = CoIdle(ClipIdle);
                while (routine.MoveNext())
                {
                    yield return routine.Current;
                }
            }
            else if (IsMovingAwayFromBusWay)
            {
                routine = CoMoveAwayFromBusWay();

                while (routine.MoveNext())
                {
                    yield return routine.Current;
                }
            }
            else if (CustomMainLoopAction != null)
            {
                routine = CustomMainLoopAction;

                // CustomMainLoopAction is checked on every step, so setting it to null elsewhere
                // cancels the action at the next step.
                while (CustomMainLoopAction != null && routine.MoveNext())
                {
                    yield return routine.Current;
                }

                // Cleared afterwards so the same finished routine is not picked again on the next
                // pass.
                CustomMainLoopAction = null;
            }
            else
            {
                bool moveDirChanged = UnitMover.ApplyChangeMoveDirByForcedTarget();

                if (moveDirChanged)
                {
                    // A forced change of move direction makes the old target stale.
                    ClearTarget();
                }

                var meleeTarget = Targeter.GetMeleeTarget(Target, 0.0f);

                // An enemy base counts as no melee target unless the mission has a barricade, so
                // it is handled by the ranged path instead.
                if (meleeTarget == null || (meleeTarget != null && meleeTarget is CommonBaseBehaviour && !GameController.Settings.Mission.WithBarricade))
                {
                    routine = CoHasNoMeleeTarget();

                    while (routine.MoveNext())
                    {
                        yield return routine.Current;
                    }
                }
                else
                {
                    routine = CoMeleeAttackTarget(meleeTarget);

                    while (routine.MoveNext())
                    {
                        yield return routine.Current;
                    }
                }
            }
        }
    }

    protected virtual IEnumerator CoMeleeAttackTarget(ICommonBehaviour target)
    {
        var waitForTargetChanged = CoSetTarget(target, ClipIdle);

        // If setting the target yields anything, this step only plays that wait and ends. The
        // attack choice is then made again on the next loop pass.
        if (waitForTargetChanged.MoveNext())
        {
            do
            {
                yield return waitForTargetChanged.Current;
            }
            while (waitForTargetChanged.MoveNext());

            yield break;
        }

        bool haveEfficientAttack = Creature.Template.PushInfo.HavePush;

        // Shooting is preferred over melee, but only for units without a push attack, when the
        // target is not melee-only, and when the cage has enough ammo.
        if (!haveEfficientAttack && !WillOnlyMeleeAttackTarget(target) && CanShootWithoutReload())
        {
            if (shootingUtils.IsGoodShootAngle(target))
            {
                IEnumerator waitShoot = CoAimAndShoot();

                while (waitShoot.MoveNext())
                {
                    yield return waitShoot.Current;
                }

                yield break;
            }
            else
            {
                var waitToMove = CoMoveToTargetVertically(target);

                // A vertical move that yields nothing means the unit could not move. In that case
                // it falls through to the melee attack below.
                if (waitToMove.MoveNext())
                {
                    do
                    {
                        yield return waitToMove.Current;
                    } while (waitToMove.MoveNext());

                    yield break;
                }
            }
        }

        var waitAttack = CoAttackMelee(target, ClipIdle);

        while (waitAttack.MoveNext())
        {
            yield return waitAttack.Current;
        }
    }

    private void ValidateEnemyBaseReached(float checkSpawnerX)
    {
        // Example: moving right with the base reached at x 500, the flag is cleared if the unit is
        // now at 480. It is also cleared if the spawner is now further right than the recorded
        // value.
        if (!isEnemyBaseReached)
        {
            return;
        }

        if (Targeter.MoveDirectionX > 0)
        {
            if (enemyBaseReachedPositionX > XYZ.x || (enemyBaseCheckedSpawnerX != null && checkSpawnerX > enemyBaseCheckedSpawnerX))
            {
                isEnemyBaseReached = false;
            }
        }
        else
        {
            if (enemyBaseReachedPositionX < XYZ.x || (enemyBaseCheckedSpawnerX != null && checkSpawnerX < enemyBaseCheckedSpawnerX))
            {
                isEnemyBaseReached = false;
            }
        }
    }

    protected virtual IEnumerator CoHasNoMeleeTarget()
    {
        IEnumerator waitMove;

        // An empty cage always leads to a reload before anything else in this step.
        if (!CanShootWithoutReload())
        {
            // Reload
            waitMove = CoReload();

            while (waitMove.MoveNext())
            {
                yield return waitMove.Current;
            }

            yield break;
        }

        if (IsBanditLeavingBase())
        {
            waitMove = CoMoveWithoutTarget();

            while (waitMove.MoveNext())
            {
                yield return waitMove.Current;
            }

            yield break;
        }

        if (GameController.Settings.Mode != GameController.Mode.PvP)
        {
            float checkSpawnerX = GameController.Instance.GetOtherTeam(Team).Spawner.XPosUnderShooterFire;
            ValidateEnemyBaseReached(checkSpawnerX);

            if (!isEnemyBaseReached)
            {
                float reachBasePositionX = float.MaxValue;

                if (!GameController.Instance.IsTeamWon(Team))
                {
                    // For example, spawner x 1000, ExtraMoveX 20 and direction -1 give 1000 - 21 =
                    // 979. If that point is in shoot range on a barricade mission, the unit holds
                    // there.
                    reachBasePositionX = checkSpawnerX + (1.0f + ExtraMoveX) * Targeter.MoveDirectionX;
                    if (shootingUtils.IsPositionInShootRangeRadius(reachBasePositionX) && GameController.Settings.Mission.WithBarricade)
                    {
                        isEnemyBaseReached = true;
                        enemyBaseCheckedSpawnerX = checkSpawnerX;
                        // Recording the position and spawner X lets ValidateEnemyBaseReached
                        // notice later that the unit or the spawner has moved.
                        enemyBaseReachedPositionX = XYZ.x;
                        BattleUnit.PlayClip(ClipIdle);
                        // Ends the step after one clip change and no yield, so the main loop runs
                        // again in the same frame.
                        yield break;
                    }
                }
            }
        }

        var distTarget = Targeter.FindBestDistTargetForRangedHumanAttacker(Target, FindNearestDistTargetFilter);

        // With no target, a unit holding at the base only idles, reloading if needed. Any other
        // unit idles in PvP or walks on elsewhere, and is destroyed once it leaves the
        // battlefield.
        if (distTarget == null)
        {
            if (isEnemyBaseReached)
            {
               yield return CoIdleForOneFixedUpdate();
            }
            else
            {
                if (GameController.Settings.Mode == GameController.Mode.PvP)
                {
                    waitMove = CoIdle(ClipIdle);
                }
                else
                {
                    waitMove = CoMoveWithoutTarget();
                }

                while (waitMove.MoveNext())
                {
                    yield return waitMove.Current;
                }

                if (IsAwayFromBattlefield())
                {
                    Destroy();
                    yield break;
                }
            }

            yield break;
        }

        var waitForTargetChanged = CoSetTarget(distTarget, ClipIdle);

        if (waitForTargetChanged.MoveNext())
        {
            do
            {
                yield return waitForTargetChanged.Current;
            }
            while (waitForTargetChanged.MoveNext());

            yield break;
        }

        bool willOnlyMeleeAttackTarget = WillOnlyMeleeAttackTarget(distTarget);

        if (willOnlyMeleeAttackTarget)
        {
            // A melee-only target is never shot at. The unit just closes the distance.
            yield return CoMoveTo(distTarget);
        }
        else if (shootingUtils.IsTargetInShootRangeRadius(distTarget))
        {
            if (shootingUtils.IsGoodShootAngle(distTarget))
            {
                IEnumerator waitShoot = CoAimAndShoot();

                while (waitShoot.MoveNext())
                {
                    yield return waitShoot.Current;
                }
            }
            else
            {
                var waitToMove = CoMoveToTargetVertically(distTarget);

                if (waitToMove.MoveNext())
                {
                    do
                    {
                        yield return waitToMove.Current;
                    } while (waitToMove.MoveNext());
                }
                else
                {
                    // Yields one fixed update so this step is never empty. Without it the main
                    // loop would repeat within the same frame.
                    yield return WaitFor.FixedUpdate;
                }
            }
        }
        else if (isEnemyBaseReached)
        {
            var waitToMove = CoMoveToTargetVertically(distTarget);

            if (waitToMove.MoveNext())
            {
                do
                {
                    yield return waitToMove.Current;
                }
                while (waitToMove.MoveNext());
            }
            else
            {
                yield return CoIdleForOneFixedUpdate();
            }
        }
        else
        {
            var waitMoveToTarget = CoMoveToTarget(distTarget);

            while (waitMoveToTarget.MoveNext())
            {
                yield return waitMoveToTarget.Current;
            }
        }
    }

    protected override IEnumerator CoIdleForOneFixedUpdate()
    {
        // Checks for a full cage, not just enough ammo for one shot. Idle moments are therefore
        // used to top up the weapon.
        if (!Creature.Weapon.Cage.IsReloaded())
        {
            // Reload
            var waitAction = CoReload();

            while (waitAction.MoveNext())
            {
                yield return waitAction.Current;
            }

            yield break;
        }

        yield return base.CoIdleForOneFixedUpdate();
    }

    protected override bool SetTarget(ICommonBehaviour newTarget)
    {
        bool changed = base.SetTarget(newTarget);

        if (changed)
        {
            // A new target needs a fresh aim before the next shot.
            isAimedToTarget = false;
        }

        return changed;
    }

    private bool FindNearestDistTargetFilter(ICommonBehaviour t)
    {
        // Bases are never picked as ranged targets. Once the unit has left the bus way, only
        // targets with z below BusWayMinZ count.
        if (t.Type == UnitType.Base)
        {
            return false;
        }

        if (DidMoveAwayFromBusWay)
        {
            return t.XYZ.z < BusWayMinZ;
        }

        return true;
    }

    protected IEnumerator CoMoveToTargetVertically(ICommonBehaviour target)
    {
        // Yields once only when the unit actually moved. Callers use the result of the first
        // MoveNext to tell whether moving happened.
        bool moved = UnitMover.MoveByZ(target);

        if (moved)
        {
            BattleUnit.PlayClipIfNotPlaying(ClipMove);
            yield return WaitFor.FixedUpdate;
        }
        else
        {
            BattleUnit.PlayClipIfNotPlaying(ClipIdle);
        }
    }

    protected IEnumerator CoShoot()
    {
        if (UnitsManager.IsHumanPerson(CreatureType))
        {
            SpawnBalloon(UnitReplics.ReplicType.HumanShoot);
        }
        else if (UnitsManager.IsBandit(CreatureType))
        {
            SpawnBalloon(UnitReplics.ReplicType.BanditShoot);
        }

        // The clip is read once, so ClearEventDelegate clears the same clip that got the delegate
        // even if the virtual ClipFire would now return another.
        int clip = ClipFire;
        BattleUnit.PlayClip(clip, OnShootTriggered);

        do
        {
            yield return WaitFor.FixedUpdate;
        }
        while (!IsDead && !BattleUnit.IsClipEnded);

        BattleUnit.ClearEventDelegate(clip);
    }

    protected IEnumerator CoReload()
    {
        return CoReload(clipReload, Creature.Weapon.Cage.AmmoOnReload);
    }

    /// <summary>
    /// Ammo is added only when the clip plays to the end. Dying partway gives no rounds.
    /// </summary>
    protected IEnumerator CoReload(int clip, int ammoOnReload)
    {
        if (IsDead)
        {
            yield break;
        }

        SpawnBalloon(UnitsManager.IsHumanPerson(CreatureType) ? UnitReplics.ReplicType.HumanReload : UnitReplics.ReplicType.BanditReload);

        BattleUnit.PlayClip(clip);

        do
        {
            yield return WaitFor.FixedUpdate;
        }
        while (!IsDead && !BattleUnit.IsClipEnded);

        if (IsDead)
        {
            yield break;
        }

        Creature.Weapon.Cage.Reload(ammoOnReload);
    }

    protected bool CanShootWithoutReload()
    {
        return Creature.Weapon.Cage.CanSpendAmmo(Creature.Weapon.NeedAmmoToShoot);
    }

    protected override IEnumerator CoMoveWithoutTarget()
    {
        if (!Creature.Weapon.Cage.IsReloaded())
        {
            // Reload
            return CoReload();
        }

        return base.CoMoveWithoutTarget();
    }

    /// <summary>
    /// On an unaimed target this pass only aims and ends. The shot comes on a later main-loop pass,
    /// after rechecks that may pick another action.
    /// </summary>
    private IEnumerator CoAimAndShoot()
    {
        if (!isAimedToTarget)
        {
            var waitAim = CoAim();

            while (waitAim.MoveNext())
            {
                yield return waitAim.Current;
            }

            yield break;
        }

        var waitAimBeforeShoot = CoAimBeforeShoot();

        while (waitAimBeforeShoot.MoveNext())
        {
            yield return waitAimBeforeShoot.Current;
        }

        // The target may die during the extra aiming, and then no shot is fired.
        if (IsDead || Target.IsDead)
        {
            yield break;
        }

        var waitShoot = CoShoot();

        while (waitShoot.MoveNext())
        {
            yield return waitShoot.Current;
        }
    }

    protected IEnumerator CoAimBeforeShoot()
    {
        int startAggresssion = Aggression;
        int aggressionChance = Random.Range(0, 100);

        // The roll is 0 to 99. With Aggression 70, rolls 70 to 99 (a 30% chance) add IdleCount
        // extra aim pauses. Aggression 0 always adds them and then keeps aiming until Aggression
        // rises or someone dies.
        if (startAggresssion <= aggressionChance || Aggression == 0)
        {
            for (int index = 0; index < Creature.Template.IdleCount; index++)
            {
                var waitAim = CoAim();

                while (waitAim.MoveNext())
                {
                    yield return waitAim.Current;
                }

                if (IsDead || Target.IsDead)
                {
                    yield break;
                }
            }

            while (Aggression == 0)
            {
                var waitAim = CoAim();

                while (waitAim.MoveNext())
                {
                    yield return waitAim.Current;
                }

                if (IsDead || Target.IsDead)
                {
                    yield break;
                }
            }
        }
    }

    private IEnumerator CoAim()
    {
        float idleDelay = Random.Range(MinAimTime, MaxAimTime);
        float endTime = Time.fixedTime + idleDelay;

        BattleUnit.PlayClip(clipAim);

        do
        {
            yield return WaitFor.FixedUpdate;
        }
        while (!IsDead && Time.fixedTime < endTime);

        if (IsDead)
        {
            yield break;
        }

        // Set only after the full pause is survived, so dying partway leaves the unit unaimed.
        isAimedToTarget = true;
    }

    protected void OnShootTriggered()
    {
        Fire(spawnBullet: true);
    }

    protected virtual void Fire(bool spawnBullet, bool playSound = true)
    {
        if (playSound)
        {
            SoundManager.Instance.TryPlayOn<SoundsBattle>(sounds =>
            {
                sounds.WeaponShoot(BattleUnit.AudioSource, Creature.Weapon.Type);
            });
        }

        // One round is spent per shot whatever the number of Charges. A shotgun-like weapon with
        // several charges still costs one round.
        Creature.Weapon.Cage.SpendAmmo(1);

        if (spawnBullet)
        {
            for (int index = 0; index < Creature.Weapon.Charges; index++)
            {
                SpawnBullet();
            }
        }

        NoiseManager.NoiseEmitter emitter = NoiseEmitter;

        if(emitter != null)
        {
            emitter.EmitNoise(Creature.Weapon.WeaponNoise);
        }
    }

    private void SpawnBullet()
    {
        var xzBulletSpawn = BulletSpawnPos;
        var bullet = Instantiate(GameController.Instance.Bullet);
        bullet.transform.position = new Vector3(xzBulletSpawn.x, 0.0f, xzBulletSpawn.y);
        // The bullet is placed at the offset muzzle point, but Init gets the unit's own position.
        bullet.Init(this, Creature.Weapon, transform.position, Creature.Weapon.ShootAngle, gameObject.layer, Targeter.MoveDirectionX, Team);
    }

    protected virtual void OnDrawGizmos()
    {
       shootingUtils.DrawGizmosHRBehaviour(Target);
    }

    protected virtual bool WillOnlyMeleeAttackTarget(ICommonBehaviour target)
    {
        // Only the heavy guard treats a base as a melee-only target. Every other pairing returns
        // false.
        if (CreatureType == CreatureTemplate.CreatureType.h_heavyGuard && target is CommonBaseBehaviour)
        {
            return true;
        }

        return false;
    }
}
