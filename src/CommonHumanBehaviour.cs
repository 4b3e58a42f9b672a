/*
 * Builds a human or bandit unit on top of the shared unit logic and gives it its hits, movement
 * steps and melee strikes. The spawner calls SpawnerInitialization: the base stores the resurrect
 * counter and bonus, then InitHuman sets up the team, name, creature stats, targeter,
 * registration, mover and health bar. The coroutine helpers each run a clip to its end, or a
 * single fixed step, and are meant to be run nested inside a larger coroutine. A hit goes through
 * Attacked, which works out and applies the damage, shows effects and then lets the base record
 * it. Freeze and bus-way state are kept as flags and events that other code reads.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A human (or bandit) unit: its setup from the spawner, moves toward targets, melee strikes,
/// the hits it takes, freezes, and leaving the bus's way after a win.
/// </summary>
public abstract class CommonHumanBehaviour : CommonUnitBehaviour
{
    /// <summary>
    /// After a win the bus drives off along the far lanes, from this z up.
    /// </summary>
    protected const float BusWayMinZ = 64f;
    /// <summary>
    /// Target z for units walking out of the bus's lanes; CoMoveAwayFromBusWay stops once z is at
    /// or below this.
    /// </summary>
    private const float BusWayFreeZ = 50f;

    /// <summary>
    /// Shared by every instance, so each unit gets a distinct numbered name.
    /// </summary>
    private static int nameGenerator = 0;

    private int clipResurrect;
    private int clipDeath;

    public event Action<ICommonBehaviour> FreezeEffectChanged = (u) => { };
    public event Action FreezeDebuffActiveChanged = () => { };

    public bool FreezeDebuffActive { get; private set; }

    public bool HaveResistForFreezeDebuff { get; set; }

    public bool IsMovingAwayFromBusWay { get; private set; }

    public bool DidMoveAwayFromBusWay { get; private set; }

    protected int ClipMove { get; set; }

    protected bool HaveIdle
    {
        get { return ClipIdle != 0; }
    }

    /// <summary>
    /// An action that the main loop runs next, before its targeting.
    /// </summary>
    protected IEnumerator CustomMainLoopAction { get; set; }

    /// <summary>
    /// Where the unit's button hangs, above its head.
    /// </summary>
    protected Vector3 UnitButtonOffset
    {
        get { return new Vector3(0, 110, 0); }
    }

    /// <summary>
    /// The base must run first so the resurrect counter and spawn bonus are stored before the unit
    /// is built.
    /// </summary>
    public override void SpawnerInitialization(Spawner.SpawnInfo info)
    {
        base.SpawnerInitialization(info);
        InitHuman(info);
    }

    public virtual void InitHuman(Spawner.SpawnInfo info)
    {
        // Team must be set here, before the bonus lookup and the targeter setup read it.
        Init(info.Team);
        var type = info.RealType;
        // Pre-increment numbers units from 1, e.g. the third unit spawned of a type gets the name
        // type_3.
        name = type + "_" + ++nameGenerator;

        BattleUnit = info.BattleUnit;
        // Only left-team units get the battle upgrade bonus; right-team units use 0.
        int bonus = Team == UnitTeam.Left ? UnitUpgradeManager.Instance.GetBonusBattle(type) : 0;
        // The Creature setter also sets Width from the template and Depth to 0.
        Creature = new CreatureInstance(UnitsManager.Instance.GetCreature(type), bonus);
        BattleUnit.TrackSpeed(Creature.Speed);
        SpawnLookDirectionX = info.SpawnLookDirectionX;
        ResType = info.ResurrectType;
        Randomizer = UnitRandomizer.Create(this);
        InitAnimationClips();

        // Right-team units move toward -x and all others toward +x; the AoE sizes come from the
        // template.
        Targeter.Init(Team == UnitTeam.Right ? -1 : 1, this, GetTargets(), true,
                      Creature.Template.AoeRadius, Creature.Template.AoeHalfRadiusZ);
        // Faces the spawn look direction when one is given (non-zero), otherwise the move
        // direction.
        BattleUnit.SpriteScale = new Vector3(SpawnLookDirectionX != 0 ? SpawnLookDirectionX : Targeter.MoveDirectionX, 1, 1);
        Type = UnitType.Human;
        GameController.Instance.UnitRegister.RegisterUnit(this);
        UnitMover.Init(this, Targeter);

        CreatureTemplate.ApplyAnimOffsetY(type, BattleUnit.Animator.transform);
        CreateHealthBar();
    }

    protected override void InitAnimationClips()
    {
        base.InitAnimationClips();
        // A clip value of 0 means the clip is missing, which is what HaveIdle checks.
        ClipMove = BattleUnit.GetClip(ClipData.HashMove);
        clipResurrect = BattleUnit.GetClip(ClipData.HashSpawn);
        clipDeath = BattleUnit.GetClip(ClipData.HashDeath);
    }

    public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        // Dead units, and immortal ones such as units during ProcessResurrect, ignore the hit and
        // report it as not fatal.
        if (IsDead || IsImmortal)
        {
            return false;
        }

        // Checked before the damage lands, because the hit may bring the shield to zero and still
        // deserve sparks.
        var canSpawnDamageEffect = NeedSparkSpawn(dmgType);
        // Example: damage 10 with a resist of 0.5 gives RoundToInt(10 × 0.5) = 5.
        var finalDamage = ApplyResistToDamage(dealer, dmgType, damage);
        var isCritical = options.TryGet(AttackOption.Critical, false);
        if (isCritical)
        {
            // The crit doubles the damage after resist, e.g. 5 becomes 10; the splash and "Crit!"
            // text only show when something gets through.
            finalDamage *= 2;
            if (finalDamage > 0)
            {
                SpawnBloodSplashAndCritText(dmgDirX);
            }
        }

        Creature.HealthPoints.Subtract(finalDamage, options.TryGet(AttackOption.DamagePastShield, false));

        // Sound is on unless the options turn it off, while damage effects are shown unless an
        // option denies them.
        if (options.TryGet(AttackOption.PlaySound, true))
        {
            if (dmgType == DamageType.Range)
            {
                SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.RangeHit(dealer));
            }
            else
            {
                SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.MeleeHit(isCritical, dealer));
            }
        }
        if (!options.TryGet(AttackOption.DenySpawnDamageEffect, false))
        {
            SpawnDamageEffect(dealer, dmgDirX, finalDamage, dmgType, canSpawnDamageEffect);
        }
        if (finalDamage > 0)
        {
            SpawnDamageText(finalDamage, dmgType, isCritical, dealer);
        }

        // The register is told the damage as passed in, before resist and crit; the base also
        // stores the fatal direction, which Die's death clip uses.
        base.Attacked(dealer, damage, dmgType, dmgDirX, options);
        if (IsDead)
        {
            Die();
            return true;
        }

        // A surviving unit may turn toward the dealer, who lies opposite the hit direction.
        UnitMover.CheckChangeMoveDirByForcedTarget(-dmgDirX, dealer);
        return false;
    }

    protected override void Die()
    {
        // The base marks the unit dead, clears its target, unregisters it and raises the kill
        // events before the death clip starts.
        base.Die();
        StartCoroutine(CoDie(clipDeath));
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayHumanDeath(Creature.Template.Gender));
    }

    public void SetFreezeDebuff(bool active)
    {
        // Resistance only blocks switching the debuff on; setting the value it already has raises
        // no event.
        if (active && HaveResistForFreezeDebuff || FreezeDebuffActive == active)
        {
            return;
        }
        FreezeDebuffActive = active;
        FreezeDebuffActiveChanged();
    }

    protected override void OnFrozenChanged()
    {
        FreezeEffectChanged(this);
    }

    public virtual void MoveAwayFromBusWay()
    {
        // Only living units in the far lanes (z ≥ 64) need to walk; all others are marked done at
        // once.
        if (!IsDead && XYZ.z >= BusWayMinZ)
        {
            IsMovingAwayFromBusWay = true;
        }
        else
        {
            DidMoveAwayFromBusWay = true;
        }
    }

    /// <summary>
    /// Walks down out of the bus's lanes.
    /// </summary>
    protected IEnumerator CoMoveAwayFromBusWay()
    {
        ClearTarget();
        BattleUnit.PlayClipIfNotPlaying(ClipMove);
        // Each fixed step moves toward (x, 50); the flags are reset even when the unit dies on the
        // way.
        while (!IsDead && XYZ.z > BusWayFreeZ)
        {
            UnitMover.MoveToXZ(XYZ.x, BusWayFreeZ);
            yield return WaitFor.FixedUpdate;
        }
        IsMovingAwayFromBusWay = false;
        DidMoveAwayFromBusWay = true;
    }

    /// <summary>
    /// Whether the unit is a bandit still inside its team's base; it walks out before fighting.
    /// </summary>
    protected bool IsBanditLeavingBase()
    {
        return UnitsManager.IsBandit(CreatureType) && IsInsideOwnBase;
    }

    protected IEnumerator CoResurrect()
    {
        if (ResType != ResurrectType.None)
        {
            // The bar stays hidden while the unit rises.
            HealthBar.HiddenByPreparing = true;
            ResurrectActions();
            var e = ProcessResurrect(clipResurrect);
            // Steps through the inner enumerator by hand so it runs inside this coroutine rather
            // than as a separately started one.
            while (e.MoveNext())
            {
                yield return e.Current;
            }
            HealthBar.HiddenByPreparing = false;
        }
    }

    /// <summary>
    /// Sets the target; when it is a new one, the unit first reacts to it (CoWaitAfterTargetChangedPart1).
    /// </summary>
    protected IEnumerator CoSetTarget(ICommonBehaviour target, int clipIdle)
    {
        // SetTarget returns false for the same target; a null target is cleared with no reaction.
        if (!SetTarget(target) || target == null)
        {
            yield break;
        }
        var e = CoWaitAfterTargetChangedPart1(target, clipIdle);
        while (e.MoveNext())
        {
            yield return e.Current;
        }
    }

    /// <summary>
    /// Turns to the new target and stands for a step.
    /// </summary>
    protected virtual IEnumerator CoWaitAfterTargetChangedPart1(ICommonBehaviour newTarget, int clipIdle)
    {
        // An x scale of ±1 flips the sprite to face the move direction.
        BattleUnit.SpriteScale = new Vector3(Targeter.MoveDirectionX, 1, 1);
        BattleUnit.PlayClipIfNotPlaying(clipIdle);
        yield return WaitFor.FixedUpdate;
    }

    /// <summary>
    /// One step toward the target: into its lane, then on along x.
    /// </summary>
    protected IEnumerator CoMoveTo(ICommonBehaviour target)
    {
        BattleUnit.PlayClipIfNotPlaying(ClipMove);
        if (!Targeter.IsTargetInVerticalMeleeZone(target))
        {
            float edge = Targeter.MoveDirectionX > 0 ? target.Left : target.Right;
            // Example with MeleeZoneX 30 and edge 100: from x 50 the gap is 50, so it heads to
            // (100, z); from x 80 it keeps x 80 and only changes lane.
            UnitMover.MoveToXZ(Mathf.Abs(edge - XYZ.x) > Targeter.MeleeZoneX ? edge : XYZ.x, target.XYZ.z);
        }
        else if (!Targeter.IsTargetInMeleeZone(target))
        {
            // Already in the lane but out of reach, so it walks on along x.
            UnitMover.MoveForward();
        }
        yield return WaitFor.FixedUpdate;
    }

    protected IEnumerator CoMoveToTarget(ICommonBehaviour target)
    {
        return CoMoveTo(target);
    }

    protected virtual IEnumerator CoMoveWithoutTarget()
    {
        BattleUnit.PlayClipIfNotPlaying(ClipMove);
        UnitMover.MoveForward();
        yield return WaitFor.FixedUpdate;
    }

    protected virtual IEnumerator CoIdleForOneFixedUpdate()
    {
        BattleUnit.PlayClipIfNotPlaying(ClipIdle);
        yield return WaitFor.FixedUpdate;
    }

    /// <summary>
    /// Takes the target, waits as its Aggression says, then strikes once if it is still in reach.
    /// </summary>
    protected virtual IEnumerator CoAttackMelee(ICommonBehaviour meleeTarget, int clipWait)
    {
        SetTarget(meleeTarget);
        var e = CoBeforeMeleeAttack(clipWait);
        while (e.MoveNext())
        {
            yield return e.Current;
        }
        // Checked again after the wait, because the target may have died or stepped out of exact
        // reach, with no extra margin.
        if (IsDead || Target == null || Target.IsDead || !Targeter.IsTargetInMeleeZone(Target, 0f))
        {
            yield break;
        }

        IsAttackingMeleeTarget = true;
        // The crit is rolled before the clip is chosen so that GetMeleeClip can pick the critical
        // clip.
        IsNextAttackCritical = Creature.MeleeDamage.CheckIfCritical();
        e = CoPerformNonLoopMeleeAttack();
        while (e.MoveNext())
        {
            yield return e.Current;
        }
    }

    protected virtual IEnumerator CoPerformNonLoopMeleeAttack()
    {
        int clip = GetMeleeClip();
        // Damage is dealt at the clip's animation event, not when the clip starts.
        BattleUnit.PlayClip(clip, OnMeleeAttackTriggered);
        do
        {
            if (IsDead)
            {
                break;
            }
            yield return WaitFor.FixedUpdate;
        }
        while (!BattleUnit.IsClipEnded);
        // Runs after a death break too, so the event delegate is always cleared.
        BattleUnit.ClearEventDelegate(clip);
    }

    protected virtual int GetMeleeClip()
    {
        // Returns 0 when there is no critical clip and no melee clips.
        return ClipMeleeCritical != 0 && IsNextAttackCritical ? ClipMeleeCritical : GetRandomMeleeAttackClip();
    }

    protected virtual void OnMeleeAttackTriggered() // animation event
    {
        Attack(IsNextAttackCritical);
    }

    protected void SpawnBalloon(UnitReplics.ReplicType type, bool force = false)
    {
        UnitReplics.Instance.TrySpawn(this, type, force);
    }

    protected void Heal(int hp)
    {
        Creature.HealthPoints.Restore(hp);
    }

    protected void SmallExplosionDeath(CreatureTemplate.CreatureType type)
    {
        GameController.Instance.Explosions.SpawnSmallDeathExploson(XYZ);
        SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.SmallExplosion(BattleUnit.AudioSource));
    }
}
