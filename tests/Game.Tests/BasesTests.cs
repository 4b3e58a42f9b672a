/*
 * Exercises the bases and unit abilities of a mission-1 battle in the live scene. StartBattle
 * builds it and runs three seconds of frames, Hit strikes from the human base and returns whether
 * the target reports it destroyed, and Spawn and Dummy place units whose hits are caught from the
 * unit register's attack event. Timed outcomes are checked by running frame time in chunks and
 * asserting before and after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using CreatureType = CreatureTemplate.CreatureType;
using State = GameController.BattleStateEnum;

public class BasesTests
{
    private static GameController Battle { get { return GameController.Instance; } }

    private static void StartBattle()
    {
        Scenes.Start(PlayerOptions.Parse(new[] { "Battle", "--mission", "1" }));
        InputLines.RunFrames(3f);
    }

    private static bool Hit(ICommonBehaviour target, int damage)
    {
        return AttackManager.DoAttack(Battle.HumanBase, target, damage, DamageType.Melee, 1);
    }

    [Fact]
    public void BarricadeDestroyedWinsOnceAndExplodesFor1_6s()
    {
        StartBattle();
        var barricade = (BarricadeBehaviour)Battle.ZombieBase;
        int destroyed = 0;
        bool finished = false;
        barricade.BaseDestroyed += () => destroyed++;
        barricade.ExplosionsFinished += () => finished = true;

        // Leaves one health point, so the barricade survives and the hit returns false.
        Assert.False(Hit(barricade, barricade.HealthPoints.Current - 1));
        Assert.True(Hit(barricade, 5));
        // A hit on the destroyed barricade returns false and does not raise BaseDestroyed a second
        // time.
        Assert.False(Hit(barricade, 5));

        Assert.Equal(1, destroyed);
        Assert.Equal(State.LeftTeamWon, Battle.BattleState);
        Assert.DoesNotContain(barricade, Battle.UnitRegister.Units);
        // 1.2 s is too early and 1.2 + 0.6 = 1.8 s is enough, which brackets the 1.6 s explosion.
        InputLines.RunFrames(1.2f);
        Assert.False(finished);
        InputLines.RunFrames(0.6f);
        Assert.True(finished);
    }

    [Fact]
    public void EventBarricadeBrokenRefillsAtTheNextLevel()
    {
        Scenes.Start(PlayerOptions.Parse(new[] { "Battle", "--event" }));
        var barricade = Battle.ZombieBase;
        Assert.Equal(1, BarricadeLevel.Shown);
        Assert.Equal(100, barricade.HealthPoints.Current);

        // In event mode a breaking hit is not a kill: the barricade goes to level 2 with 150
        // health and the battle goes on.
        Assert.False(Hit(barricade, 100));

        Assert.Equal(2, BarricadeLevel.Shown);
        Assert.Equal(150, barricade.HealthPoints.Current);
        Assert.Equal(State.InProgress, Battle.BattleState);
    }

    [Fact]
    public void ImmortalBusTakesNoDamageDestroyedLosesAndRollsBack()
    {
        StartBattle();
        var bus = Battle.HumanBase;
        bool finished = false;
        bus.ExplosionsFinished += () => finished = true;
        // The immortal flag is on only for this one hit, so all 1000 health points are still there
        // for the lethal hit below.
        Settings.Instance.LocalSave.IsImmortalBasesOn = true;
        Assert.False(Hit(bus, 5000));
        Settings.Instance.LocalSave.IsImmortalBasesOn = false;
        Assert.Equal(1000, bus.HealthPoints.Current);

        Assert.True(Hit(bus, bus.HealthPoints.Total));

        Assert.Equal(State.RightTeamWon, Battle.BattleState);
        Assert.Null(HumanSpawner.Instance.HireHuman(CreatureType.h_naked, 0));
        Assert.Equal(CommonCar.State.MoveBack, bus.Bus.CarState);
        InputLines.RunFrames(1.8f);
        Assert.True(finished);
        Assert.True(bus.transform.position.x < -347);
    }

    [Fact]
    public void BusDrivesOffAfterAWinOnceBillIsIn()
    {
        StartBattle();
        var bus = Battle.HumanBase;
        Assert.NotNull(HumanSpawner.Instance.HireHuman(CreatureType.h_naked, 0));

        Hit(Battle.ZombieBase, Battle.ZombieBase.HealthPoints.Current);
        // Six seconds after the win, the bus has driven past BusRight and Bill has neither fired
        // nor been shown.
        InputLines.RunFrames(6f);

        Assert.False(bus.Bus.Bill.DidFire);
        Assert.False(bus.Bus.Bill.gameObject.activeSelf);
        Assert.Equal(CommonCar.State.Moving, bus.Bus.CarState);
        Assert.True(bus.transform.position.x > BusBehaviour.BusRight);
    }

    [Fact]
    public void BillFiresWhenWaterIsFullAndNobodyHired()
    {
        StartBattle();
        var bill = Battle.BattleBus.Bill;
        // Full water with nobody hired makes Bill fire and hide within two seconds.
        Battle.LeftTeam.WaterManager.Water.Add(WaterManager.MaxWater);
        InputLines.RunFrames(2f);

        Assert.True(bill.DidFire);
        Assert.False(bill.gameObject.activeSelf);
    }

    [Fact]
    public void ShieldDamageBreaksBusPartsInOrder()
    {
        // Parts are added on the Map scene before Battle is loaded, and there the bus shows 40
        // shield points with the two Window1 parts.
        Scenes.Start(PlayerOptions.Parse(new[] { "Map" }));
        CarPartsManager.Instance.AddOwnedPart(new OwnedPart(CarPartId.Window1, 0));
        CarPartsManager.Instance.AddOwnedPart(new OwnedPart(CarPartId.Window1, 1));
        UnityEngine.SceneManagement.SceneManager.LoadScene("Battle");
        InputLines.RunFrames(3f);
        var bus = Battle.HumanBase;
        Assert.Equal(40, bus.HealthPoints.ShieldCurrent);

        // 30 damage brings the shield from 40 down to 10 and removes one of the two parts from
        // both the owned and the placed lists.
        AttackManager.DoAttack(Battle.ZombieBase, bus, 30, DamageType.Melee, -1);

        Assert.Equal(10, bus.HealthPoints.ShieldCurrent);
        Assert.Single(CarPartsManager.Instance.OwnedParts);
        Assert.Single(CarPartsManager.Instance.PlacedParts);
        CarPartsManager.Instance.CleanupBeforeOnLoad();
    }

    private static CommonUnitBehaviour Spawn(CreatureType type, float x)
    {
        // Types named with the "h_" prefix come from the human spawner and all others from the
        // battle's zombie spawner, each at depth 40.
        Spawner spawner = type.ToString().StartsWith("h_") ? (Spawner)HumanSpawner.Instance : Battle.ZombieSpawner;
        return spawner.SpawnUnit(type, x, 40);
    }

    // A zombie that outlives the test's strikes; it reports the dealer's hits.
    private static CommonUnitBehaviour Dummy(float x, ICommonBehaviour dealer, Action<int, bool> hit)
    {
        var zombie = Spawn(CreatureType.z_naked, x);
        zombie.Creature.HealthPoints.Max = 100000;
        zombie.Creature.HealthPoints.Restore(100000);
        // The handler sees every attack in the register and passes on only hits on this zombie
        // from this dealer, so a null dealer, as in the grenade test, matches only attacks with no
        // attacker.
        Battle.UnitRegister.UnitWasAttacked += (attacker, attacked, damage, type, dir, options) =>
        {
            if (attacked == zombie && attacker == dealer)
                hit(damage, options.TryGet(AttackOption.Critical, false));
        };
        return zombie;
    }

    [Fact]
    public void GrenaderThrowsOnClickThenCoolsDown()
    {
        StartBattle();
        var button = Spawn(CreatureType.h_grenader, -190).GetComponentInChildren<Button>();
        // The first click throws a grenade, and an immediate second click is refused by the
        // cooldown.
        Assert.True(button.Click());
        Assert.False(button.Click());
        InputLines.RunFrames(0.45f);
        var grenade = UnityEngine.Object.FindObjectOfType<GrenadeBehaviour>();
        int damage = 0;
        // The dummy is put 160 units right of where the grenade is after 0.45 s. One second later
        // it has taken 60 damage, the grenade is gone and the button is still cooling down.
        Dummy(grenade.transform.position.x + 160, null, (d, c) => damage = d);

        InputLines.RunFrames(1f);

        Assert.Equal(60, damage);
        Assert.Null(UnityEngine.Object.FindObjectOfType<GrenadeBehaviour>());
        Assert.False(button.Click());
    }

    [Fact]
    public void ChopperHealsOnlyWhenMissingAFullHeal()
    {
        StartBattle();
        var chopper = Spawn(CreatureType.h_chopper, -180);
        var hp = chopper.Creature.HealthPoints;
        var button = chopper.GetComponentInChildren<Button>();

        // 199 lost health keeps the heal button disabled and the 200th point enables it. After the
        // heal, health is back to 1000 and the button is disabled again.
        hp.Subtract(199);
        Assert.False(button.interactable);
        hp.Subtract(1);
        Assert.True(button.Click());
        InputLines.RunFrames(1.5f);

        Assert.Equal(1000, hp.Current);
        Assert.False(button.interactable);
    }

    [Fact]
    public void MechanicFirstStrikeIsATripleCritical()
    {
        StartBattle();
        var mechanic = Spawn(CreatureType.h_mechanic, -150);
        var hits = new List<string>();
        // The dummy stands 25 units ahead of the mechanic, and each hit is recorded as its damage
        // plus " crit" when critical.
        Dummy(-125, mechanic, (d, c) => hits.Add(d + (c ? " crit" : "")));

        InputLines.RunFrames(3f);

        // 60 is three times the melee damage of 20 that is left afterwards, although the crit
        // chance is only 0.1.
        Assert.Equal("60 crit", hits.First());
        Assert.Equal(20, mechanic.Creature.MeleeDamage.Value);
        Assert.Equal(0.1f, mechanic.Creature.MeleeDamage.CritChance);
    }

    [Fact]
    public void SawCriticalLoopStrikesFiveTimesWithItsSounds()
    {
        StartBattle();
        var saw = Spawn(CreatureType.h_saw, -150);
        saw.Creature.MeleeDamage.CritChance = 1f;
        var animator = saw.BattleUnit.Animator;
        int loopStrikes = 0;
        Dummy(-125, saw, (d, c) => loopStrikes += animator.GetCurrentAnimatorStateInfo(0).IsName("SpecialIdle") ? 1 : 0);
        var sounds = new List<string>();
        var source = saw.BattleUnit.GetComponents<AudioSource>().Last();

        // Steps one real frame at a time, for at most 400 steps, until saw_release has been
        // recorded.
        for (int i = 0; i < 400 && sounds.LastOrDefault() != "saw_release"; i++)
        {
            InputLines.RunFrames(Engine.RealStep);
            // Once SpecialIdle is reached the chance drops to 0, so no later strike can begin
            // another loop.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("SpecialIdle"))
                saw.Creature.MeleeDamage.CritChance = 0f;
            if (source.clip != null && sounds.LastOrDefault() != source.clip.name)
                sounds.Add(source.clip.name);
        }

        Assert.Equal(5, loopStrikes);
        Assert.Equal(new[] { "saw_start", "saw_loop", "saw_release" }, sounds);
    }
}
