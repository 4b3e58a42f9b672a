/*
 * Base melee zombie. InitMeleeZombie builds the creature data, facing, targeting, movement and
 * registration, runs the CustomZombieInit hook and then starts CoMain unless that is denied.
 * CoMain first plays any resurrection clip and optional idle waiting, then loops until death. Each
 * pass drops dead targets and attacks a melee target if there is one. Otherwise it walks or rests,
 * and it destroys the unit once it is away from the battlefield. Attacked applies resistance,
 * critical doubling, shields, sounds and effects. On a strong enough fatal hit it swaps the death
 * clip for an empty one and spawns a mega-damage effect before Die plays the death clip.
 */
using System.Collections;
using System.Collections.Generic;
using BattleZombies;
using UnityEngine;
using CreatureType = CreatureTemplate.CreatureType;

public class ZombieBehaviour : CommonUnitBehaviour
{
    /// <summary>
    /// Name of the clip used as the death clip when the body disintegrates, so no death animation
    /// is shown.
    /// </summary>
    const string TRIGGER_EMPTY = "Empty";

    int clipResurrect;
    int clipResurrectSpecial;
    int clipDeath;

    protected int ClipMove { get; set; }
    public bool InitedInBusZone { get; private set; }
    protected bool WaitingBeforeMoving { get; private set; }
    public bool FromFinalWave { get; private set; }

    protected int ClipResurrect
    {
        get { return clipResurrect; }
    }

    public void InitMeleeZombie(UnitTeam team, CreatureType creatureType, BattleUnit battleUnit, int spawnLookDirectionX,
                                ResurrectType resType = ResurrectType.None,
                                bool waitingBeforeMoving = false, bool fromFinalWave = false)
    {
        InitCommonZombie(team, creatureType, battleUnit, spawnLookDirectionX, resType, waitingBeforeMoving, fromFinalWave);
        // The hook must follow the common init because subclasses read BattleUnit, Targeter and
        // the clips set there.
        CustomZombieInit();

        if (!DenyStartMainCoroutineOnInit)
        {
            StartCoroutine(CoMain());
        }
    }

    protected virtual void CustomZombieInit()
    {
    }

    /// <summary>
    /// A static counter shared by every zombie type, so names run Type_1, Type_2 and so on across
    /// all zombies rather than per type.
    /// </summary>
    static int nameGenerator = 0;

    protected virtual void InitCommonZombie(UnitTeam team, CreatureType creatureType, BattleUnit battleUnit, int spawnLookDirectionX,
                                            ResurrectType resType = ResurrectType.None,
                                            bool waitingBeforeMoving = false,
                                            bool fromFinalWave = false)
    {
        Init(team);

        var prefix = creatureType.ToString();
        name = prefix + "_" + ++nameGenerator;

        BattleUnit = battleUnit;
        Creature = new CreatureInstance(UnitsManager.Instance.GetCreature(creatureType));
        battleUnit.TrackSpeed(Creature.Speed);
        SpawnLookDirectionX = spawnLookDirectionX;
        ResType = resType;
        Randomizer = UnitRandomizer.Create(this);
        // A zombie spawned left of BusStartPointX counts as inited in the bus zone.
        InitedInBusZone = battleUnit.transform.position.x < BusStartPointX;
        // Waiting is honoured only when the template has at least one idle clip, so a request for
        // a creature without idles is ignored.
        WaitingBeforeMoving = waitingBeforeMoving && Creature.Template.IdleCount > 0;
        FromFinalWave = fromFinalWave;
        InitAnimationClips();

        // Team must already be set by Init, because the direction is chosen per team.
        var moveDirectionX = GetMoveDirectionX();
        Targeter.Init(moveDirectionX, this, GetTargets(),
                      false, Creature.Template.AoeRadius, Creature.Template.AoeHalfRadiusZ);
        Type = UnitType.Zombie;
        GameController.Instance.UnitRegister.RegisterUnit(this);
        UnitMover.Init(this, Targeter);

        CreatureTemplate.ApplyAnimOffsetY(creatureType, BattleUnit.Animator.transform);
        CreateHealthBar();
    }

    protected override void InitAnimationClips()
    {
        base.InitAnimationClips();

        clipResurrect = BattleUnit.GetClip(ClipData.HashSpawn);
        clipResurrectSpecial = BattleUnit.GetClip(ClipData.HashSpawn2);
        ClipMove = BattleUnit.GetClip(ClipData.HashMove);
        ClipIdle = BattleUnit.GetClip(ClipData.HashIdle);
        clipDeath = BattleUnit.GetClip(ClipData.HashDeath);
    }

    int GetMoveDirectionX()
    {
        switch (Team)
        {
        case UnitTeam.Left:
            return 1;
        case UnitTeam.Right:
            return -1;
        case UnitTeam.Neutral:
            int dir;
            var target = Targeter.FindNearestTargetForNeutralZombieAttacker(this, GetTargets(), out dir);
            // A neutral zombie heads toward the nearest target that is found, or otherwise picks a
            // direction at random: Range(0, 2) returns 0 or 1.
            return target != null ? dir :
                UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
        default:
            // Any team value other than the three handled throws.
            throw new UnityEngine.UnityException();
        }
    }

    public override IEnumerable<ICommonBehaviour> GetTargets()
    {
        var unitRegister = GameController.Instance.UnitRegister;
        return unitRegister.GetUnitsForOtherTeam(Team);
    }

    protected virtual IEnumerator CoBeforeMainLoop()
    {
        if (ResType != ResurrectType.None)
        {
            // The health bar stays hidden while the resurrection clip plays and is shown again
            // afterwards.
            HealthBar.HiddenByPreparing = true;
            ResurrectActions();
            int resClip = ResType == ResurrectType.Special ? clipResurrectSpecial : clipResurrect;
            var e = ProcessResurrect(resClip);
            while (e.MoveNext())
            {
                yield return e.Current;
            }
            HealthBar.HiddenByPreparing = false;
        }

        if (!IsDead)
        {
            Randomizer.UpdateVisualBonusEffect();

            if (WaitingBeforeMoving)
            {
                // While waiting, the zombie faces a random way. For example, MoveDirectionX of -1
                // with dirSign -1 gives a sprite scale x of 1, facing against its path.
                int dirSign = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
                BattleUnit.SpriteScale = new Vector3(Targeter.MoveDirectionX * dirSign, 1, 1);
                // This enumerator travels up through CoMain to Unity, which runs it as a nested
                // coroutine before CoBeforeMainLoop continues.
                yield return CoWaitBeforeMoving();
            }
            else
            {
                BattleUnit.SpriteScale = new Vector3(Targeter.MoveDirectionX, 1, 1);
            }
        }
    }

    protected IEnumerator CoWaitBeforeMoving()
    {
        // The loop rests repeatedly. If CanRest is false it ends at once and WaitingBeforeMoving
        // stays true.
        while (WaitingBeforeMoving && CanRest)
        {
            yield return CoRest();
            if (IsDead)
            {
                yield break;
            }

            var bus = GameController.Instance.BattleBus;
            var bill = bus != null ? bus.Bill : null;
            // Hiring any human unit or firing the bus bill ends the wait and turns the zombie back
            // along its path.
            if (GameController.Instance.UnitRegister.HumanUnitHired ||
                (bill != null && bill.DidFire))
            {
                WaitingBeforeMoving = false;
                BattleUnit.SpriteScale = new Vector3(Targeter.MoveDirectionX, 1, 1);
                yield break;
            }
        }
    }

    protected virtual IEnumerator CoMain()
    {
        var e = CoBeforeMainLoop();
        while (e.MoveNext())
        {
            yield return e.Current;
        }

        while (!IsDead)
        {
            CheckTimelessWhileInMainCoroutine();

            if (Target != null && Target.IsDead)
            {
                ClearTarget();
            }
            // When a forced target changes the move direction, the old target is dropped so a new
            // one is looked up this pass.
            var moveDirChanged = UnitMover.ApplyChangeMoveDirByForcedTarget();
            if (moveDirChanged)
            {
                ClearTarget();
            }
            {
				var hasMeleeTarget = IsAttackingMeleeTarget && Target != null && Targeter.IsTargetInMeleeZone(Target, ExtraMoveX);
                if (!hasMeleeTarget)
                {
                    var newMeleeTarget = Targeter.GetMeleeTarget(Target, ExtraMoveX);
                    // SetTarget also receives null when no melee target is found.
                    SetTarget(newMeleeTarget);
                    hasMeleeTarget = newMeleeTarget != null;
                }
				if (hasMeleeTarget)
				{
				    e = CoBeforeMeleeAttack(ClipIdle);
				    while (e.MoveNext())
				    {
				        yield return e.Current;
				    }

				    // The pre-attack step can take several frames, so death, the target's death
				    // and range are checked again before striking.
				    if (IsDead)
				    {
				        break;
				    }
				    // Range is checked here with no extra move allowance, stricter than the
				    // lookup. A target just outside restarts the loop instead of being attacked.
				    if (Target.IsDead || !Targeter.IsTargetInMeleeZone(Target, 0f))
				    {
				        continue;
				    }
				    e = CoAttack();
				    while (e.MoveNext())
				    {
				        yield return e.Current;
				    }
				}
				else if (!CanRest || NeedWalk())
				{
				    e = CoWalk();
				    while (e.MoveNext())
				    {
				        yield return e.Current;
				    }
				    if (IsAwayFromBattlefield())
				    {
				        Destroy();
				        yield break;
				    }
				}
				else
				{
				    e = CoRest();
				    while (e.MoveNext())
				    {
				        yield return e.Current;
				    }
				}
			}
        }
    }

    protected virtual IEnumerator CoRest()
    {
        var e = CoIdle(ClipIdle);
        while (e.MoveNext())
        {
            yield return e.Current;
        }
    }

    protected virtual IEnumerator CoAttack()
    {
        IsAttackingMeleeTarget = true;

        // The critical roll happens before the clip is picked, so the animation event's Attack
        // call uses the same result.
        IsNextAttackCritical = Creature.MeleeDamage.CheckIfCritical();
        // A ClipMeleeCritical of 0 means there is no dedicated clip, and a critical hit then uses
        // a random normal attack clip.
        var needCriticalClip = ClipMeleeCritical != 0 && IsNextAttackCritical;
        var clipAttack = needCriticalClip ? ClipMeleeCritical : GetRandomMeleeAttackClip();
        BattleUnit.PlayClip(clipAttack, OnAttackTriggered);
        // If the zombie dies mid-clip, it waits one more physics step and stops. Otherwise it
        // waits until the clip ends, then removes the event callback.
        do
        {
            if (IsDead)
            {
                yield return WaitFor.FixedUpdate;
                break;
            }
            yield return WaitFor.FixedUpdate;
        } while (!BattleUnit.IsClipEnded);
        BattleUnit.ClearEventDelegate(clipAttack);
    }

    protected virtual void OnAttackTriggered() // animation event
    {
        Attack(IsNextAttackCritical);
    }

    protected virtual void OnWalkTriggered()
    {
    }

    protected virtual bool NeedWalk()
    {
        if (GameController.Settings.Mode == GameController.Mode.PvP)
        {
            return true;
        }
        if (IsInsideOwnBase || GameController.Settings.Mission.IsEvent)
        {
            return true;
        }

        // Range(0, 100) returns 0 to 99, so Agility 30 walks on 30 of 100 rolls. An Agility of 100
        // or more always walks, and 0 or less never does, outside PvP, the own base and event
        // missions.
        var rnd = UnityEngine.Random.Range(0, 100);
        var mustWalk = Agility > rnd;
        return mustWalk;
    }

    protected virtual IEnumerator CoWalk()
    {
        BattleUnit.PlayClip(ClipMove, OnWalkTriggered);
        do
        {
            if (IsDead)
            {
                yield break;
            }

            // Walking stops as soon as a melee target is within reach, and the main loop then
            // takes over the attack.
            if (Targeter.GetMeleeTarget(Target, ExtraMoveX) != null)
            {
                yield break;
            }
            UnitMover.MoveForward();
            yield return WaitFor.FixedUpdate;
        } while (!BattleUnit.IsClipEnded);
    }

    public override bool Attacked(ICommonBehaviour dealer, int damage, DamageType dmgType, int dmgDirX, AttackOptions options)
    {
        if (IsDead)
        {
            return false;
        }
        if (IsImmortal)
        {
            return false;
        }

        // Whether sparks may appear is decided from the damage type before resistance changes the
        // damage.
        var canSpawnDamageEffect = NeedSparkSpawn(dmgType);
        var finalDamage = ApplyResistToDamage(dealer, dmgType, damage);

        var isCritical = options.TryGet(AttackOption.Critical, false);
        var denyDamageEffect = options.TryGet(AttackOption.DenySpawnDamageEffect, false);

        if (isCritical)
        {
            // Doubling applies after resistance: 10 damage resisted down to 7 becomes 14. The
            // blood splash and critical text appear only for a positive result.
            finalDamage *= 2;
            if (finalDamage > 0)
            {
                SpawnBloodSplashAndCritText(dmgDirX);
            }
        }

        // Health is stored before subtraction for the strong-hit test on death.
        var healthBefore = Creature.HealthPoints.Current;
        Creature.HealthPoints.Subtract(finalDamage, options.TryGet(AttackOption.DamagePastShield, false));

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
        if (!denyDamageEffect)
        {
            SpawnDamageEffect(dealer, dmgDirX, finalDamage, dmgType, canSpawnDamageEffect);
        }
        if (finalDamage > 0)
        {
            SpawnDamageText(finalDamage, dmgType, isCritical, dealer);
        }

        // The base class receives the original damage argument, not the resisted and doubled
        // value.
        base.Attacked(dealer, damage, dmgType, dmgDirX, options);
        if (IsDead)
        {
            if (FxZombieMegaDamage.IsSuitableCreature(CreatureType))
            {
                if (FxZombieMegaDamage.IsSuitableDamage(dmgType))
                {
                    // The swap must happen before Die, because Die starts the death coroutine with
                    // clipDeath.
                    if (isCritical || FxZombieMegaDamage.IsStrongHit(healthBefore, finalDamage))
                    {
                        MarkDisintegrated();
                        clipDeath = BattleUnit.GetClip(TRIGGER_EMPTY);
                        SpawnMegaDamage();
                    }
                }
            }

            Die();
            return true;
        }

        // A survivor may turn toward the dealer; the negated hit direction points back at it.
        UnitMover.CheckChangeMoveDirByForcedTarget(-dmgDirX, dealer);
        return false;
    }

    void SpawnMegaDamage()
    {
        var fx = Instantiate(GameController.Instance.BattleEffects.FxZombieMegaDamagePrefab,
                             GameController.Instance.EffectsParent, false);
        fx.transform.position = XYZ;
        fx.transform.localScale = Scale;
    }

    /// <summary>
    /// First strips the target's shield, when it has one, then deals the target's remaining
    /// health as explosion damage.
    /// </summary>
    protected void MakeFatalDamage(CommonUnitBehaviour target)
    {
        DamageType dtype = DamageType.Explosion;
        // Shield damage is dealt first. The health read below comes after that hit, so the second
        // attack deals exactly the health left.
        var shieldDamage = target.Creature.HealthPoints.ShieldCurrent;
        if (shieldDamage > 0)
        {
            AttackManager.DoAttack(this, target, shieldDamage, dtype, Targeter.MoveDirectionX);
        }
        var abilityDmg = target.Creature.HealthPoints.Current;
        AttackManager.DoAttack(this, target, abilityDmg, dtype, Targeter.MoveDirectionX);
    }

    protected void ToggleSpecialGlow(bool enable)
    {
        if (enable)
        {
            // The glow starts only on a living unit, while stopping it only needs a BattleUnit.
            if (BattleUnit != null && !IsDead)
            {
                BattleUnit.StartMoraleIndication(FearAndRageAnimation.AnimationType.ZombieSpecial);
            }
        }
        else
        {
            if (BattleUnit != null)
            {
                BattleUnit.StopMoraleIndication(FearAndRageAnimation.AnimationType.ZombieSpecial);
            }
        }
    }

    protected override void Die()
    {
        base.Die();
        // clipDeath may be the empty clip set by a disintegrating hit in Attacked.
        StartCoroutine(CoDie(clipDeath));
        PlayDeathSound();
    }

    protected virtual void PlayDeathSound()
    {
        if (UnitsManager.IsBigZombie(CreatureType))
        {
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.BigZombieDeath());
        }
        else
        {
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.CommonZombieDeath());
        }
    }

    public override void SpawnerInitialization(Spawner.SpawnInfo info)
    {
        base.SpawnerInitialization(info);
        // FromStartWave is passed as the waiting-before-moving flag, so zombies from the start
        // wave may idle until waiting ends.
        InitMeleeZombie(info.Team, info.RealType, info.BattleUnit, info.SpawnLookDirectionX, info.ResurrectType,
                        info.FromStartWave, info.FromFinalWave);
    }
}
