/*
 * Tests for zombie specials, area effects, corpses, boosts and loot that run a real battle. They
 * start it through BattleRun, advance frames through InputLines and place zombies, humans and fake
 * targets at chosen coordinates. Every test except the loot test's pool check calls Battle first,
 * because the helpers read the static battle it sets. Tests then step time, either for a fixed
 * span or until a condition holds, and assert on health, counts, positions, freezes and events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using BuffType = BuffManager.Type;
using CreatureType = CreatureTemplate.CreatureType;
using LootType = BattleLoot.InBattleItemType;
using Object = UnityEngine.Object;

public class ZombiesTests
{
    /// <summary>
    /// Each Battle call replaces this field, so every helper acts on whichever battle was started
    /// last.
    /// </summary>
    static GameController battle;

    /// <summary>
    /// Seed 1 makes runs repeatable. Stopping the spawner and destroying the right team's units
    /// leaves only the units each test spawns, and the short run lets that take effect before the
    /// test goes on.
    /// </summary>
    static GameController Battle(string mission = "4")
    {
        battle = BattleRun.Start("--mission", mission, "--seed", "1");
        battle.ZombieSpawner.Stop();
        battle.UnitRegister.GetUnits(UnitTeam.Right).OfType<CommonUnitBehaviour>().ToList().ForEach(u => u.Destroy());
        Run(0.02f);
        return battle;
    }

    /// <summary>
    /// Agility is zeroed only while spawning and then restored on the shared template. A
    /// non-negative special value, such as 100, sets SpecialActionProbability and is not restored,
    /// so it stays for later spawns of that type in the same run.
    /// </summary>
    static U Zombie<U>(CreatureType type, float x, float z = 40, int special = -1) where U : CommonUnitBehaviour
    {
        CreatureTemplate template = Template(type);
        int agility = template.Agility;
        template.Agility = 0;
        if (special >= 0) template.SpecialActionProbability = special;
        var zombie = (U)battle.ZombieSpawner.SpawnUnit(type, x, z);
        template.Agility = agility;
        return zombie;
    }

    /// <summary>
    /// Unregistered fakes are never seen by units and are only reached when passed in directly, as
    /// the psy test does.
    /// </summary>
    static FakeTarget Fake(bool register, float x, float z = 40, UnitTeam team = UnitTeam.Right)
    {
        var fake = new FakeTarget { Team = team, CreatureType = CreatureType.h_naked, XYZ = new Vector3(x, 0, z) };
        if (register) battle.UnitRegister.RegisterUnit(fake);
        return fake;
    }

    /// <summary>
    /// Fails the test if the condition is still false after the given seconds of game time.
    /// </summary>
    static void Until(Func<bool> condition, float seconds) => Assert.True(BattleRun.RunUntil(condition, seconds));

    static void Run(float seconds) => InputLines.RunFrames(seconds);

    static CreatureTemplate Template(CreatureType type) => UnitsManager.Instance.GetCreature(type);

    static CommonUnitBehaviour Human(float x, float z = 40) => battle.LeftTeam.Spawner.SpawnUnit(CreatureType.h_naked, x, z);

    /// <summary>
    /// Counts only living units in the register, so killed or disintegrated units drop out.
    /// </summary>
    static int Count(CreatureType type) => battle.UnitRegister.Units.Count(u => u.CreatureType == type && !u.IsDead);

    /// <summary>
    /// The null attacker and 10000 damage make this a kill from no unit.
    /// </summary>
    static void Kill(ICommonBehaviour target) => AttackManager.DoAttack(null, target, 10000, DamageType.Melee, 1);

    [Fact]
    public void RestingSpecialsDoTheirActs()
    {
        Battle();
        // Special probability 100 makes each resting special act as soon as it can; the cop keeps
        // only its health object for the restore check.
        var cop = Zombie<AlienCopBehaviour>(CreatureType.z_alienCop, 300, 10, 100).Creature.HealthPoints;
        var egg = Zombie<PreEggBehaviour>(CreatureType.z_preEgg, 300, 80, 100);
        var puke = Zombie<PukeBehaviour>(CreatureType.z_puke, 400, 10, 100).BattleUnit;
        var necro = Zombie<NecromancerBehaviour>(CreatureType.z_necromancer, 400, 80, 100);
        Until(() => Count(CreatureType.z_naked) >= 3, 10);
        Assert.True(Count(CreatureType.z_naked) == 3 && necro.GetComponentInChildren<AoeObject>());
        Assert.Equal(cop.Max, cop.Current);
        cop.Subtract(50);
        Until(() => cop.Current > cop.Max - 50, 10);
        // After losing 50, the cop gains exactly AlienCopRestoreHP once, for example 100 to 50 to
        // 50 plus the restore value.
        Assert.Equal(cop.Max - 50 + BattleParams.Instance.AlienCopRestoreHP, cop.Current);
        Until(() => Count(CreatureType.z_egg) == 1 && egg.IsDead, 10);
        Until(() => puke.IsPlayingClip(puke.GetClip(ClipData.HashSpecial)), 2);
    }

    [Fact]
    public void ShielderRefillsTheSpentShieldsOfAlliesInRange()
    {
        Battle();
        // Both guards and the shielder stand at z 60, so only x differs: near is 60.9 from the
        // shielder at x 100 and far is 61.5, which puts the range edge between them.
        var near = Zombie<ZombieBehaviour>(CreatureType.z_heavyGuard, 39.1f, 60).Creature.HealthPoints;
        var far = Zombie<ZombieBehaviour>(CreatureType.z_heavyGuard, 161.5f, 60).Creature.HealthPoints;
        near.Subtract(near.ShieldMax);
        far.Subtract(far.ShieldMax);
        Zombie<ShielderBehaviour>(CreatureType.z_shielder, 100, 60, 100);
        Until(() => near.ShieldCurrent == near.ShieldMax, 10);
        Assert.True(far.ShieldCurrent == 0 && near.ShieldMax > 0);
    }

    [Fact]
    public void BarrelBlastPushesAndFreezesTheZombiesItHits()
    {
        Battle();
        // The barrel is spawned by the left team's spawner, and the test waits until it appears in
        // the register before placing the guard 30 to its right.
        battle.LeftTeam.Spawner.SpawnAction(CreatureType.item_red_barrel, new Vector3(100, 0, 40), true);
        Until(() => battle.UnitRegister.Units.OfType<BarrelBehaviour>().Any(), 2);
        var heavy = Zombie<ZombieBehaviour>(CreatureType.z_heavyGuard, 130);
        float x = heavy.XYZ.x;
        Kill(battle.UnitRegister.Units.OfType<BarrelBehaviour>().Single());
        Assert.True(heavy.IsFrozen);
        // Waiting the push time plus one short step lets the push finish; the guard must then have
        // moved exactly PushInfo.Common along x and be unfrozen.
        Run(PushManager.PushTime + 0.02f);
        Assert.Equal(Template(CreatureType.item_red_barrel).PushInfo.Common, heavy.XYZ.x - x, 0);
        Assert.False(heavy.IsFrozen);
    }

    [Fact]
    public void SpecialsDieOrRiseTheirWay()
    {
        Battle();
        // near, mid and the z 80 ally are registered so the later fat and putrid deaths can hit
        // them.
        FakeTarget near = Fake(true, 290), mid = Fake(true, 275), ally = Fake(true, 60, 80);
        var alien = Zombie<PreAlienBehaviour>(CreatureType.z_preAlien, 120, 20);
        var psy = Zombie<PsyBehaviour>(CreatureType.z_psy, 150);
        Kill(alien);
        Kill(psy);
        // Pre-alien and psy both disintegrate on death instead of leaving a corpse.
        Assert.True(alien.Disintegrated && psy.Disintegrated);
        Kill(Zombie<PrisonerBehaviour>(CreatureType.z_prisoner, 180, 60));
        // The earlier pre-alien is already dead, so a count of one means the prisoner's death
        // produced a new one.
        Until(() => Count(CreatureType.z_preAlien) == 1, 2);
        // Each unit is spawned with ResurrectType.Resurrect and 2 as its last argument; after the
        // kills below, the undead must hold 60 percent of its max health, rounded, and the soldier
        // exactly 1.
        var hp = new[] { CreatureType.z_undead, CreatureType.z_soldier }.Select(t => battle.ZombieSpawner.SpawnUnit(t, 150, 40, -1, Color.white, CommonUnitBehaviour.ResurrectType.Resurrect, 2).Creature.HealthPoints).ToArray();
        Kill(Zombie<YellowFatBehaviour>(CreatureType.z_yellowFat, 300));
        Kill(Zombie<PutridBehaviour>(CreatureType.z_putrid, 60, 80));
        Run(2);
        // Expected after two seconds: three hits on near, two on mid, three on the ally and three
        // living z_rotten.
        Assert.Equal(new[] { 3, 2, 3, 3 }, new[] { near.Hits, mid.Hits, ally.Hits, Count(CreatureType.z_rotten) });
        Assert.Equal(new[] { Mathf.RoundToInt(hp[0].Max * 0.6f), 1 }, hp.Select(h => h.Current));
    }

    [Fact]
    public void PsyBlastHitsAndPushesByDistance()
    {
        Battle();
        var psy = Zombie<PsyBehaviour>(CreatureType.z_psy, 200);
        float x = psy.XYZ.x;
        var heavy = Zombie<ZombieBehaviour>(CreatureType.z_heavyGuard, x - 40, 80);
        // Offsets from the psy: 40, 98.5 and 99 toward negative x, 20 toward positive x, and a
        // second target at 40 that becomes a putrid.
        FakeTarget[] targets = { Fake(false, x - 40), Fake(false, x - 98.5f), Fake(false, x - 99), Fake(false, x + 20), Fake(false, x - 40) };
        targets[4].CreatureType = CreatureType.z_putrid;
        // Half push resistance on the shared putrid template is reset after the run, so other
        // tests see it at zero.
        Template(CreatureType.z_putrid).PushInfo.Resist = 0.5f;
        psy.ApplyPushByZone(psy.XZ, targets.Append<ICommonBehaviour>(heavy).ToList(), 100);
        // With a zone of 100, damage falls off with distance: 60 at 40, 2 at 98.5, and none at 99
        // or on the far side at plus 20.
        Assert.Equal(new[] { 60, 2, 0, 0, 60 }, targets.Select(f => f.LastDamage));
        Assert.True(heavy.IsFrozen);
        Run(1);
        Template(CreatureType.z_putrid).PushInfo.Resist = 0;
        // The plain target ends 160 left of the psy, a push of 120; the putrid at half resistance
        // ends 100 left, a push of 60.
        Assert.True(Math.Abs(targets[0].XYZ.x - x + 160) + Math.Abs(targets[4].XYZ.x - x + 100) < 0.1);
        Assert.False(heavy.IsFrozen);
    }

    [Fact]
    public void SphereTurnsItsPreyIntoOffal()
    {
        Battle();
        var prey = Human(60);
        var sphere = Zombie<SphereBehaviour>(CreatureType.z_sphere, 160);
        Until(() => sphere.IsDead, 10);
        // One sphere kills the lone human and dies itself, leaving exactly one offal.
        Assert.True(prey.IsDead && Count(CreatureType.z_offal) == 1);
    }

    [Fact]
    public void WitchCriesRunsFastAndSlowsAfterAttack()
    {
        Battle();
        var speed = Zombie<WitchBehaviour>(CreatureType.z_witch, 500).Creature.Speed;
        // A left-team fake gives the witch a target to run at.
        Fake(true, 100, 40, UnitTeam.Left);
        Run(0.3f);
        float slow = speed.Current;
        // After 0.3 seconds the walking speed is the baseline; the witch must speed up and then
        // fall back to that same value.
        Until(() => speed.Current > slow, 10);
        Until(() => speed.Current == slow, 10);
    }

    [Fact]
    public void FireZoneBurnsReportsAndExpires()
    {
        Battle();
        FakeTarget target = Fake(true, 150);
        var hp = Zombie<ZombieBehaviour>(CreatureType.z_naked, 160).Creature.HealthPoints;
        AoeObject zone = battle.AoeTemplates.Spawn(Aoe.Template.SmallFireExplosion, new Vector3(150, 0, 40));
        var seen = new List<bool>();
        zone.TargetAppeared += (aoe, unit, first) => { if (unit == target) seen.Add(first); };
        // A spawned zone rejects a second Init, and its template rejects option changes, each by
        // throwing.
        Assert.Throws<Exception>(() => zone.Init(zone.Template));
        Assert.Throws<Exception>(() => zone.Template.Options[Aoe.TemplateOption.LifeTime] = TimeSpan.Zero);
        // The target goes into the zone, out to x -100 and back in, 0.8 seconds each.
        foreach (float x in new[] { 150f, -100, 150 })
        {
            target.XYZ = new Vector3(x, 0, 40);
            Run(0.8f);
        }
        // Only one appearance is reported for this target, flagged false, and the fake is never
        // hit while the zombie in the zone is burned. A Unity object tests false once destroyed,
        // so zone is still alive after 2.4 seconds.
        Assert.True(seen.SequenceEqual(new[] { false }) && hp.Current < hp.Max && target.Hits == 0 && zone);
        Run(1);
        Assert.False(zone);

        // A template with a lifetime alone makes a zone, in a box of no size.
        var options = new AoeOptions<Aoe.TemplateOption>();
        options[Aoe.TemplateOption.LifeTime] = TimeSpan.FromSeconds(1);
        var bare = new AoeTemplate();
        bare.CreateTemplate(new List<IAoeEffectSubscriber>(), options);
        var box = new GameObject("aoe").AddComponent<AoeObject>();
        box.Init(bare);
        // With no effect subscribers, the zone's half size stays zero.
        Assert.Equal(Vector2.zero, box.HalfSize);
        // Mission 2 gives the small fire explosion a lifetime of half a second.
        Assert.Equal(0.5f, Battle("2").AoeTemplates.Spawn(Aoe.Template.SmallFireExplosion, Vector3.zero).LifeTime);
    }

    [Fact]
    public void CorpsesRiseForTheirTeamOrFade()
    {
        Battle("1");
        Kill(Human(100));
        Kill(Zombie<ZombieBehaviour>(CreatureType.z_girl, 200));
        // In mission 1 the human's corpse rises as a right-team z_naked, while the girl zombie's
        // corpse does not.
        Until(() => Count(CreatureType.z_naked) == 1, 12);
        Assert.Contains(battle.UnitRegister.GetUnits(UnitTeam.Right), u => u.CreatureType == CreatureType.z_naked);
        Run(2);
        Assert.False(battle.CorpseManager.HasCorpses);
        Kill(Human(100));
        Until(() => battle.CorpseManager.HasCorpses, 3);
        // Fading the only corpse stops it rising, so after 12 seconds the count stays at one.
        battle.CorpseManager.FadeAllCorpses();
        Run(12);
        Assert.Equal(1, Count(CreatureType.z_naked));
    }

    [Fact]
    public void BoostsRunOneAtATime()
    {
        Battle();
        var buffs = BuffManager.Instance;
        buffs.AddBuffToStorage(BuffType.ImprovedGenerator, 1);
        buffs.AddBuffToStorage(BuffType.EnhancedTeam, 1);
        var expired = new List<BuffType>();
        battle.BuffActionsManager.BuffExpired += expired.Add;
        InputLines.Click("CanvasHUD/BuffPanel/ImprovedGenerator");
        InputLines.Click("CanvasHUD/BuffPanel/EnhancedTeam");
        // A second boost clicked while one runs does not replace it.
        Assert.Equal(BuffType.ImprovedGenerator, battle.BuffActionsManager.ActiveBuff);
        Until(() => Object.FindObjectsOfType<FxLoot>().Any(l => l.name == "loot_Water"), 1.5f);
        Run(buffs.GetBuffRankDependentValue(BuffType.ImprovedGenerator, BuffManager.RankDependentType.InGameDuration, -1));
        Assert.Equal(BuffType.ImprovedGenerator, Assert.Single(expired));
        var damage = Human(100).Creature.MeleeDamage;
        int before = damage.Value;
        InputLines.Click("CanvasHUD/BuffPanel/EnhancedTeam");
        Run(1.5f);
        // The team boost adds the ceiling of the coefficient's extra share, for example 10 damage
        // at 1.25 gives 10 + ceil(2.5) = 13.
        Assert.Equal(before + Mathf.CeilToInt(before * (buffs.GetBuffCoeff(BuffType.EnhancedTeam) - 1)), damage.Value);
    }

    [Fact]
    public void KillsDropLootThatIsCollected()
    {
        var pool = new BattleLoot.InBattleItemsPool();
        pool.Init("coins 1 10 3; water 1 2 0; xmasBox 1 1 9");
        Assert.Equal(new[] { LootType.Coins, LootType.XmasBox }, new[] { pool.GetItem().Type, pool.GetXmasBox().Type });
        // The pool has one coin item and one box to give, and a second GetItem returns null.
        Assert.Null(pool.GetItem());
        Battle();
        Func<float> gain = () => battle.LeftTeam.WaterManager.Water.Current + MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Coins);
        float start = gain();
        for (int i = 0; i < 20; i++)
            Kill(battle.ZombieSpawner.SpawnUnit(CreatureType.z_naked, 100 + i, 40));
        // Twenty kills must leave between one and twelve loot drops on the field.
        Assert.InRange(Object.FindObjectsOfType<FxLoot>().Length, 1, 12);
        Run(4);
        // Within four seconds all drops are collected and water plus coins has grown.
        Assert.True(Object.FindObjectsOfType<FxLoot>().Length == 0 && gain() > start);
    }

    [Fact]
    public void DropsAndExtraCarDoTheirWork()
    {
        Battle();
        var zombie = Zombie<ZombieBehaviour>(CreatureType.z_heavyGuard, 150);
        var hp = zombie.Creature.HealthPoints;
        hp.Subtract(hp.ShieldMax);
        HumanSpawner.Instance.SpawnAction(CreatureType.item_red_barrel, new Vector3(150, 0, 40), true);
        Until(() => Object.FindObjectOfType<BarrelBehaviour>(), 2);
        // With the shield stripped, the barrel's landing must cost the guard 20 health, and its
        // blast from the guard's attack a further 40.
        int impact = hp.Max - hp.Current;
        AttackManager.DoAttack(zombie, Object.FindObjectOfType<BarrelBehaviour>(), 10000, DamageType.Melee, -1);
        Assert.Equal(new[] { 20, 40 }, new[] { impact, hp.Max - hp.Current - impact });
        Human(80, 60);
        // Spawning a human at z 60 must lead to the extra car reward flag within two seconds, with
        // two z_naked alive.
        Until(() => ExtraCarsManager.Instance.NeedExtraCarReward, 2);
        Assert.Equal(2, Count(CreatureType.z_naked));
        var flare = Object.Instantiate(battle.HolderActionDrops.GetPrefab("h_specops"), new Vector3(0, 0, 40), Quaternion.identity);
        Until(() => Count(CreatureType.h_specops) == 1, 5);
        // The flare must call in one specops within five seconds and destroy itself within six
        // more.
        Until(() => !flare, 6);
        Assert.Contains(CreatureType.z_cheechmarin, DataReader.GetInstance().GetUnitTargetingInfo(CreatureType.h_swat).HighPriorityTargets);
    }
}
