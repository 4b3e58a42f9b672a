/*
 * Drives a mission battle frame by frame to check ranged humans, the turret, the medkit and a
 * shooting zombie against registered fake targets. Quiet stops the zombie waves and clears the
 * right team first, so every hit a FakeTarget counts comes from a unit the test placed. Call
 * reaches private methods through reflection. Run uses it to start one coroutine by itself and
 * reports whether it finished in time. WithSpecial forces a template's special roll for one action
 * and then restores it. Tests then assert on hit counts, damage, ammo left in the weapon's cage
 * and the clip playing.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using CreatureType = CreatureTemplate.CreatureType;

/// <summary>
/// Ranged humans, the turret, the medkit and the smoker in a battle.
/// </summary>
public class RangedTests
{
    private static GameController Quiet(string mission = "1")
    {
        GameController battle = BattleRun.Start("--mission", mission);
        battle.ZombieSpawner.Stop();
        // ToList takes the list of right-team units before any of them is destroyed, so the loop
        // does not enumerate the register while destroying.
        foreach (var unit in battle.UnitRegister.GetUnits(UnitTeam.Right).OfType<CommonUnitBehaviour>().ToList())
            unit.Destroy();
        InputLines.RunFrames(Engine.RealStep);
        return battle;
    }

    /// <summary>
    /// Spawns at z 40, the lane every Enemy target also uses; the cast throws InvalidCastException
    /// if the spawned behaviour is not a T.
    /// </summary>
    private static T Human<T>(CreatureType type, float x = 0) where T : CommonUnitBehaviour
    {
        return (T)HumanSpawner.Instance.SpawnUnit(type, x, 40);
    }

    /// <summary>
    /// The target goes into the running battle's unit register so units can pick it; the tests read
    /// back its Hits and LastDamage. The default team Right with type Zombie makes it an enemy of
    /// the humans.
    /// </summary>
    private static FakeTarget Enemy(float x, UnitTeam team = UnitTeam.Right)
    {
        var target = new FakeTarget { Team = team, Type = UnitType.Zombie, XYZ = new Vector3(x, 0, 40) };
        GameController.Instance.UnitRegister.RegisterUnit(target);
        return target;
    }

    /// <summary>
    /// Searches from the runtime type up through each base type, looking only at methods declared
    /// on that level. Private methods of base classes are found this way, and a subclass's own
    /// method wins. If no level has the name, t becomes null and the next GetMethod call throws
    /// NullReferenceException. Two overloads on one level make GetMethod throw
    /// AmbiguousMatchException.
    /// </summary>
    private static object Call(object o, string name, params object[] args)
    {
        for (Type t = o.GetType(); ; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
                return m.Invoke(o, args);
        }
    }

    // Runs the unit's coroutine alone; whether it ended in time.
    private static bool Run(MonoBehaviour unit, float seconds, string name, params object[] args)
    {
        // Stopping the unit's other coroutines keeps its own behaviour loop from playing clips or
        // moving it while the named one runs.
        unit.StopAllCoroutines();
        bool done = false;
        // Wrap lets the flag flip only when the inner coroutine finishes by itself; if it is
        // stopped, done stays false and RunUntil uses up its time.
        unit.StartCoroutine(Wrap((IEnumerator)Call(unit, name, args), () => done = true));
        return BattleRun.RunUntil(() => done, seconds);
    }

    /// <summary>
    /// Sets SpecialActionProbability to 100 while act runs, so the special branch is taken; the
    /// finally puts the old value back on the template even if act throws an assertion.
    /// </summary>
    private static bool WithSpecial(CommonUnitBehaviour unit, Func<bool> act)
    {
        CreatureTemplate template = unit.Creature.Template;
        int probability = template.SpecialActionProbability;
        template.SpecialActionProbability = 100;
        try
        {
            return act();
        }
        finally
        {
            template.SpecialActionProbability = probability;
        }
    }

    private static IEnumerator Wrap(IEnumerator e, Action end)
    {
        // Unity runs a yielded IEnumerator as a nested coroutine, so end is called only after e
        // has run to its end.
        yield return e;
        end();
    }

    [Fact]
    public void RangedHumanAimsThenShootsAndReloadsWhenEmpty()
    {
        Quiet();
        FakeTarget enemy = Enemy(150);
        var swat = Human<HumanRangeBehaviour>(CreatureType.h_swat);

        // The swat aims before its first shot, so the target has no hits yet when the aim clip
        // starts.
        Assert.True(BattleRun.RunUntil(() => swat.BattleUnit.IsPlayingClip(ClipData.HashAim), 2));
        Assert.Equal(0, enemy.Hits);
        // The reload comes only with the magazine empty: six shots of 15 damage land before the
        // reload clip, and no round is left to spend.
        Assert.True(BattleRun.RunUntil(() => swat.BattleUnit.IsPlayingClip(ClipData.HashReload), 20));
        Assert.Equal(6, enemy.Hits);
        Assert.Equal(15, enemy.LastDamage);
        Assert.False(swat.Creature.Weapon.Cage.CanSpendAmmo(1));
        Assert.True(BattleRun.RunUntil(() => swat.Creature.Weapon.Cage.IsReloaded(), 2));

        // The fake target is unregistered after the real zombie spawns at 120, so the swat has
        // only the zombie left to shoot and kills it.
        CommonUnitBehaviour zombie = GameController.Instance.ZombieSpawner.SpawnUnit(CreatureType.z_naked, 120, 40);
        GameController.Instance.UnitRegister.UnregisterUnit(enemy);
        Assert.True(BattleRun.RunUntil(() => zombie.IsDead, 20));
    }

    [Fact]
    public void AShotSpendsOneRoundWhateverItsCharges()
    {
        Quiet();
        FakeTarget enemy = Enemy(100);
        var guard = Human<HumanRangeBehaviour>(CreatureType.h_guard);

        // The guard's first burst lands three hits and leaves exactly one round in the cage.
        Assert.True(BattleRun.RunUntil(() => enemy.Hits > 0, 10));
        Assert.Equal(3, enemy.Hits);
        Assert.True(guard.Creature.Weapon.Cage.CanSpendAmmo(1));
        Assert.False(guard.Creature.Weapon.Cage.CanSpendAmmo(2));
    }

    [Fact]
    public void AggressionHundredNeverPreAimsAndZeroKeepsAiming()
    {
        Quiet();
        var swat = Human<HumanRangeBehaviour>(CreatureType.h_swat);
        // SetTarget is called by reflection so that CoAimBeforeShoot has a target without the
        // unit's own loop running.
        Call(swat, "SetTarget", Enemy(150));

        // With Aggression 100 the aim coroutine ends within 0.02 s on every one of 20 runs; with 0
        // it is still aiming after 3 s.
        swat.Creature.Aggression = 100;
        for (int i = 0; i < 20; i++)
            Assert.True(Run(swat, 0.02f, "CoAimBeforeShoot"));
        swat.Creature.Aggression = 0;
        Assert.False(Run(swat, 3, "CoAimBeforeShoot"));
        Assert.True(swat.BattleUnit.IsPlayingClip(ClipData.HashAim));
    }

    [Fact]
    public void CopReloadsOneRoundInsteadOfStrikingInMelee()
    {
        Quiet();
        var cop = Human<HumanCopBehaviour>(CreatureType.h_cop);
        FakeTarget enemy = Enemy(15);
        // With two rounds spent and the target at 15, the melee coroutine reloads instead of
        // striking. It ends with exactly three rounds in the cage and no hit on the target.
        cop.Creature.Weapon.Cage.SpendAmmo(2);

        Assert.True(Run(cop, 3, "CoAttackMelee", enemy, 0));
        Assert.True(cop.BattleUnit.IsPlayingClip(ClipData.HashReload2));
        Assert.Equal(0, enemy.Hits);
        Assert.True(cop.Creature.Weapon.Cage.CanSpendAmmo(3));
        Assert.False(cop.Creature.Weapon.Cage.CanSpendAmmo(4));
    }

    [Fact]
    public void SpecopsFiresAPistolOnEachDeathEvent()
    {
        Quiet();
        FakeTarget enemy = Enemy(150);
        var specops = Human<SpecopsBehaviour>(CreatureType.h_specops);
        // A 10000-damage melee hit kills the specops; the test then expects its weapon to be a
        // pistol and four hits on the target within two seconds.
        AttackManager.DoAttack(null, specops, 10000, DamageType.Melee, 1);

        Assert.Equal(Weapon.WeaponType.Pistol, specops.Creature.Weapon.Type);
        InputLines.RunFrames(2);
        Assert.Equal(4, enemy.Hits);
    }

    [Fact]
    public void FlamethrowerFlamesFollowTheFireClipAndWindShortensThem()
    {
        Quiet("3");
        var fire = Human<FlamethrowerBehaviour>(CreatureType.h_firefighter);
        var flame = fire.GetComponentInChildren<ParticleSystem>();
        // Single throws unless the unit has exactly one looping AudioSource.
        AudioSource loop = fire.GetComponents<AudioSource>().Single(s => s.loop);

        Assert.Contains(fire.Creature.Weapon.RangeRadius, new[] { 10f, 50f });
        // Coroutines are stopped so that only the clips played below drive the flame particles and
        // the looping sound. Both start with the fire clip and stop once the idle clip replaces
        // it, each within 0.05 s.
        fire.StopAllCoroutines();
        fire.BattleUnit.PlayClip(ClipData.HashFire);
        InputLines.RunFrames(0.05f);
        Assert.True(flame.isPlaying && loop.isPlaying);
        fire.BattleUnit.PlayClip(ClipData.HashIdle);
        InputLines.RunFrames(0.05f);
        Assert.False(flame.isPlaying || loop.isPlaying);
    }

    [Fact]
    public void HeavyGuardChangesItsClipsOnceWhenItsShieldBreaksAndMeleesBases()
    {
        GameController battle = Quiet();
        var guard = Human<HeavyGuardBehaviour>(CreatureType.h_heavyGuard);
        int changeState = Animator.StringToHash("ChangeState");

        // The zombie base is a melee-only target for the heavy guard, while a fake enemy at 300 is
        // not.
        Assert.True((bool)Call(guard, "WillOnlyMeleeAttackTarget", battle.ZombieBase));
        Assert.False((bool)Call(guard, "WillOnlyMeleeAttackTarget", Enemy(300)));
        // A 120-point ranged hit makes ChangeState play within a second and end within three,
        // after which the melee clip is Melee2. A second hit of 10 does not play ChangeState again
        // within two seconds.
        AttackManager.DoAttack(null, guard, 120, DamageType.Range, -1);
        Assert.True(BattleRun.RunUntil(() => guard.BattleUnit.IsPlayingClip(changeState), 1));
        Assert.True(BattleRun.RunUntil(() => !guard.BattleUnit.IsPlayingClip(changeState), 3));
        Assert.Equal(Animator.StringToHash("Melee2"), Call(guard, "GetMeleeClip"));
        AttackManager.DoAttack(null, guard, 10, DamageType.Range, -1);
        Assert.False(BattleRun.RunUntil(() => guard.BattleUnit.IsPlayingClip(changeState), 2));
    }

    [Fact]
    public void MedicDropsOneMedkitThatHealsInItsRadiusInPulses()
    {
        GameController battle = Quiet();
        var medic = Human<MedicBehaviour>(CreatureType.h_medic);
        // Near stands at 60 and far at 200; their coroutines are stopped so they stay in place,
        // and both lose 60 health.
        var near = Human<CommonUnitBehaviour>(CreatureType.h_naked, 60);
        var far = Human<CommonUnitBehaviour>(CreatureType.h_naked, 200);
        foreach (var ally in new[] { near, far })
        {
            ally.StopAllCoroutines();
            ally.Creature.HealthPoints.Subtract(60);
        }
        // With the special forced, one idle step drops a medkit, and a second check refuses the
        // special, so only one kit exists.
        Assert.True(WithSpecial(medic, () => Run(medic, 3, "CoIdleForOneFixedUpdate")));
        Assert.False(WithSpecial(medic, () => (bool)Call(medic, "CheckIfSpecialIsAvailable")));
        MedkitBehaviour kit = battle.UnitRegister.Medkits.Single();
        // The kit lands 40 to the right of the medic, compared to one decimal place.
        Assert.Equal(medic.XZ.x + 40, kit.XZ.x, 1);

        InputLines.RunFrames(Engine.RealStep * 2);
        // After two real steps the near ally has had one pulse of 33 health, giving Max - 60 + 33.
        // It is full by the time the kit is gone. Far, at 200, is outside the radius and keeps Max
        // - 60.
        Assert.Equal(near.Creature.HealthPoints.Max - 60 + 33, near.Creature.HealthPoints.Current);
        Assert.True(BattleRun.RunUntil(() => battle.UnitRegister.Medkits.Count == 0, 15));
        Assert.True(near.Creature.HealthPoints.IsMax);
        Assert.Equal(far.Creature.HealthPoints.Max - 60, far.Creature.HealthPoints.Current);
    }

    [Fact]
    public void SergeantsShoutMakesTheOtherHumansElite()
    {
        Quiet();
        var cap = Human<SoldierCapBehaviour>(CreatureType.h_soldierCap);
        var ally = Human<CommonUnitBehaviour>(CreatureType.h_naked, 50);
        // With the special forced, the cap's wait after a target change gives the ally the Elite
        // bonus and leaves the cap itself with none.
        Assert.True(WithSpecial(cap, () => Run(cap, 3, "CoWaitAfterTargetChangedPart1", Enemy(150), 0)));
        Assert.Equal(UnitRandomizer.Bonus.Elite, ally.Randomizer.CurrentBonus);
        Assert.Equal(UnitRandomizer.Bonus.None, cap.Randomizer.CurrentBonus);
    }

    [Fact]
    public void TurretFiresItsAmmoOverheatsReloadsAndDies()
    {
        Quiet();
        FakeTarget enemy = Enemy(150);
        var turret = HumanSpawner.Instance.SpawnAction(CreatureType.item_turret, new Vector3(0, 0, 40), true).GetComponent<TurretBehaviour>();

        // The turret's first loss of health is exactly 10, from 100 to 90, and it comes when its
        // ammo is out. The reload then finishes within 4 s, with 20 hits on the target by then.
        Assert.True(BattleRun.RunUntil(() => turret.HealthPoints.Current < 100, 10));
        Assert.Equal(90, turret.HealthPoints.Current);
        Assert.False(turret.Creature.Weapon.Cage.CanSpendAmmo(1));
        Assert.True(BattleRun.RunUntil(() => turret.Creature.Weapon.Cage.IsReloaded(), 4));
        Assert.Equal(20, enemy.Hits);

        // At 5 health left the turret dies within 10 s, its animator is in Suicide, and the object
        // is then destroyed. turret == null uses Unity's equality, which is true for a destroyed
        // object.
        turret.HealthPoints.Subtract(85);
        Assert.True(BattleRun.RunUntil(() => turret.IsDead, 10));
        Assert.True(turret.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Suicide"));
        Assert.True(BattleRun.RunUntil(() => turret == null, 2));
    }

    [Fact]
    public void SmokerShootsInsteadOfResting()
    {
        GameController battle = Quiet();
        FakeTarget human = Enemy(0, UnitTeam.Left);
        // The smoker spawns at 150 facing a left-team fake human at 0; with the special forced,
        // CoRest ends, and half a second later the human has one hit of 10.
        var smoker = battle.ZombieSpawner.SpawnUnit(CreatureType.z_cheechmarin, 150, 40);
        Assert.True(WithSpecial(smoker, () => Run(smoker, 3, "CoRest")));
        InputLines.RunFrames(0.5f);
        Assert.Equal(1, human.Hits);
        Assert.Equal(10, human.LastDamage);
    }
}
