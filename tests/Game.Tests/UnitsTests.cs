/*
 * Plays melee units in a quiet campaign battle and checks their core rules through positions,
 * clips, health and registered fake humans. QuietBattle stops the waves and removes right-team
 * units, so only the units a test spawns act. Enemy registers a FakeTarget on a chosen team and
 * lane that counts the hits it takes. Damage goes in through AttackManager.DoAttack, and time
 * passes through InputLines.RunFrames or BattleRun.RunUntil. The last two tests check HealthPoints
 * and UnitMath directly, with no battle.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using CreatureType = CreatureTemplate.CreatureType;

/// <summary>
/// The unit core in a battle built as the player builds it: melee zombies and humans walk, find
/// their enemies by team, play their clips, strike, take hits and die.
/// </summary>
public class UnitsTests
{
    /// <summary>
    /// A campaign battle with its waves stopped and the field cleared of zombies.
    /// </summary>
    private static GameController QuietBattle()
    {
        GameController battle = BattleRun.Start("--mission", "1");
        battle.ZombieSpawner.Stop();
        // ToList takes the list of right-team units before any of them is destroyed.
        foreach (var unit in battle.UnitRegister.GetUnits(UnitTeam.Right).OfType<CommonUnitBehaviour>().ToList())
            unit.Destroy();
        InputLines.RunFrames(Engine.RealStep);
        return battle;
    }

    private static FakeTarget Enemy(GameController battle, UnitTeam team, float x, float z)
    {
        // Registered as a Human, so it can be a zombie's target; z picks its lane.
        var target = new FakeTarget { Team = team, Type = UnitType.Human, XYZ = new Vector3(x, 0, z) };
        battle.UnitRegister.RegisterUnit(target);
        return target;
    }

    [Fact]
    public void ZombieWalksToTheNearestHumanAndStrikesItWithItsMeleeDamage()
    {
        GameController battle = QuietBattle();
        FakeTarget near = Enemy(battle, UnitTeam.Left, 60, 40);
        FakeTarget far = Enemy(battle, UnitTeam.Left, -100, 40);
        CommonUnitBehaviour zombie = battle.ZombieSpawner.SpawnUnit(CreatureType.z_naked, 150, 40);
        zombie.Creature.Agility = 100;
        zombie.Creature.Aggression = 100;

        // The zombie at 150 strikes the near target at 60 and never the far one at -100. It
        // strikes from between 60 and 110, at least 40 from where it spawned. The damage is its
        // MeleeDamage value, and its Target is the near one.
        Assert.True(BattleRun.RunUntil(() => near.Hits > 0, 20));
        Assert.InRange(zombie.XYZ.x, 60, 150 - 40);
        Assert.Equal(zombie.Creature.MeleeDamage.Value, near.LastDamage);
        Assert.Equal(0, far.Hits);
        Assert.Equal(near, zombie.Target);
    }

    [Fact]
    public void AgilityDecidesWhetherAZombieWalksOnOutsideItsOwnBase()
    {
        GameController battle = QuietBattle();
        Enemy(battle, UnitTeam.Left, -100, 40);
        CommonUnitBehaviour resting = battle.ZombieSpawner.SpawnUnit(CreatureType.z_tutorial, 150, 40);
        CommonUnitBehaviour leaving = battle.ZombieSpawner.SpawnUnit(CreatureType.z_tutorial, 241, 20);

        // Both tutorial zombies have 0 agility and 0 aggression. After 8 s the one at 241, 20 has
        // walked between 44 and 54 units left.
        Assert.IsType<TutorialZombieBehaviour>(resting);
        Assert.Equal(0, resting.Creature.Agility);
        Assert.Equal(0, resting.Creature.Aggression);
        InputLines.RunFrames(8);

        // Agility 0 never walks on the road, but a zombie inside its own base walks out of it.
        Assert.Equal(150, resting.XYZ.x, 3);
        Assert.True(resting.BattleUnit.IsPlayingClip(ClipData.HashIdle));
        Assert.InRange(leaving.XYZ.x, 241 - 44 - 10, 241 - 44);
    }

    [Fact]
    public void HitsLoseTheResistedShareAndCriticalsCountTwice()
    {
        GameController battle = QuietBattle();
        CommonUnitBehaviour zombie = battle.ZombieSpawner.SpawnUnit(CreatureType.z_cop, 150, 40);
        var resists = zombie.Creature.Template.Resists;
        // The resist is set on the template, so the finally removes the entry even if an assertion
        // fails.
        resists[DamageType.Range] = 0.5f;
        try
        {
            // With a 0.5 ranged resist, 10 ranged costs 5. A critical 10 ranged is doubled to 20
            // and halved to 10, making 15. A critical 10 melee has no resist and costs 20, making
            // 35.
            int hp = zombie.Creature.HealthPoints.Current;
            AttackManager.DoAttack(null, zombie, 10, DamageType.Range, 1);
            Assert.Equal(hp - 5, zombie.Creature.HealthPoints.Current);
            AttackManager.DoAttack(null, zombie, 10, DamageType.Range, 1, o => o[AttackOption.Critical] = true);
            Assert.Equal(hp - 15, zombie.Creature.HealthPoints.Current);
            AttackManager.DoAttack(null, zombie, 10, DamageType.Melee, 1, o => o[AttackOption.Critical] = true);
            Assert.Equal(hp - 35, zombie.Creature.HealthPoints.Current);
        }
        finally
        {
            resists.Remove(DamageType.Range);
        }
    }

    [Fact]
    public void ALethalHitKillsOnceThenTheDeathClipPlaysAndTheBodyGoes()
    {
        GameController battle = QuietBattle();
        CommonUnitBehaviour zombie = battle.ZombieSpawner.SpawnUnit(CreatureType.z_naked, 150, 40);
        int killed = 0, died = 0;
        System.Action<CommonUnitBehaviour> onKilled = u => killed += u == zombie ? 1 : 0;
        Events.Instance.UnitKilled += onKilled;
        battle.UnitRegister.UnitDied += u => died += (object)u == zombie ? 1 : 0;
        try
        {
            // Only the first lethal hit reports a kill; the second returns false on the dead unit.
            Assert.True(AttackManager.DoAttack(null, zombie, 1000, DamageType.Melee, 1));
            Assert.False(AttackManager.DoAttack(null, zombie, 1000, DamageType.Melee, 1));

            // At death the unit leaves the right team's list and plays its death clip with an x
            // scale of -1, and UnitKilled fires once. UnitDied waits until the body is destroyed.
            Assert.True(zombie.IsDead);
            Assert.Equal(1, killed);
            Assert.DoesNotContain(zombie, battle.UnitRegister.GetUnits(UnitTeam.Right));
            Assert.True(zombie.BattleUnit.IsPlayingClip(ClipData.HashDeath));
            Assert.Equal(-1f, zombie.BattleUnit.SpriteScale.x);
            Assert.Equal(0, died);

            // zombie == null uses Unity's equality, which is true once the object is destroyed.
            Assert.True(BattleRun.RunUntil(() => zombie == null, 2));
            Assert.Equal(1, died);
        }
        finally
        {
            Events.Instance.UnitKilled -= onKilled;
        }
    }

    [Fact]
    public void ClipsEndAfterTheirLengthAndCallBackAtTheirEvents()
    {
        GameController battle = QuietBattle();
        CommonUnitBehaviour zombie = battle.ZombieSpawner.SpawnUnit(CreatureType.z_alienCop, 150, 40);
        // Coroutines are stopped so that only the clips played here run.
        zombie.StopAllCoroutines();
        BattleUnit unit = zombie.BattleUnit;
        int special = unit.GetClip("Special");
        int events = 0;

        // An unknown clip name gives 0.
        Assert.Equal(0, unit.GetClip("NoSuchClip"));
        // Special calls back at its events: once by 0.5 s with the clip still playing, and three
        // times by 1.25 s, when it has ended.
        unit.PlayClip(special, () => events++);
        InputLines.RunFrames(0.5f);
        Assert.Equal(1, events);
        Assert.False(unit.IsClipEnded);
        InputLines.RunFrames(0.75f);
        Assert.Equal(3, events);
        Assert.True(unit.IsClipEnded);

        // After ClearEventDelegate, a replay of Special calls nothing, so the count stays 3.
        unit.ClearEventDelegate(special);
        unit.PlayClip(special);
        InputLines.RunFrames(1.3f);
        Assert.Equal(3, events);
    }

    [Fact]
    public void HumanFindsAZombieWalksToItAndKillsIt()
    {
        GameController battle = QuietBattle();
        CommonUnitBehaviour human = HumanSpawner.Instance.SpawnUnit(CreatureType.h_farmer, 0, 40);
        CommonUnitBehaviour zombie = battle.ZombieSpawner.SpawnUnit(CreatureType.z_girl, 150, 40);
        // With the zombie at agility 0, the farmer must walk more than 50 to reach it; zombie ==
        // null also counts a body already destroyed.
        zombie.Creature.Agility = 0;
        float startX = human.XYZ.x;

        Assert.IsType<HumanBehaviour>(human);
        Assert.Equal(UnitType.Human, human.Type);
        Assert.True(BattleRun.RunUntil(() => zombie == null || zombie.IsDead, 30));
        Assert.True(human.XYZ.x > startX + 50);
        Assert.False(human.IsDead);
    }

    [Fact]
    public void BaseAttackerGoesPastZombiesForTheBarricade()
    {
        GameController battle = QuietBattle();
        CommonUnitBehaviour human = HumanSpawner.Instance.SpawnUnit(CreatureType.h_builder, 100, 40);
        int barricadeHp = battle.ZombieBase.HealthPoints.Current;

        // The base attacker goes past zombies to hit the barricade and ends between x 157 and 197.
        Assert.True(human.Creature.Template.IsBaseAttacker);
        Assert.True(BattleRun.RunUntil(() => battle.ZombieBase.HealthPoints.Current < barricadeHp, 20));
        Assert.InRange(human.XYZ.x, 197 - 40, 197);
    }

    [Fact]
    public void AHitFromBehindTurnsTheUnitUntilTheDealerDies()
    {
        GameController battle = QuietBattle();
        CommonUnitBehaviour zombie = battle.ZombieSpawner.SpawnUnit(CreatureType.z_naked, 150, 40);
        FakeTarget behind = Enemy(battle, UnitTeam.Left, 180, 40);
        InputLines.RunFrames(0.1f);
        // With the target behind it at 180, the zombie first moves left. A hit from that target
        // turns it right within 3 s, and it turns left again once the dealer is marked dead.
        Assert.Equal(-1, zombie.Targeter.MoveDirectionX);

        AttackManager.DoAttack(behind, zombie, 1, DamageType.Melee, -1);
        Assert.True(BattleRun.RunUntil(() => zombie.Targeter.MoveDirectionX == 1, 3));
        behind.IsDead = true;
        Assert.True(BattleRun.RunUntil(() => zombie.Targeter.MoveDirectionX == -1, 5));
    }

    [Fact]
    public void AResurrectedUnitRisesUnhurtThenFights()
    {
        GameController battle = QuietBattle();
        CommonUnitBehaviour zombie = battle.ZombieSpawner.SpawnUnit(CreatureType.z_naked, 150, 40, -1, Colors.DefaultUnitColor,
            CommonUnitBehaviour.ResurrectType.Normal, 1);
        int hp = zombie.Creature.HealthPoints.Current;

        // Resurrected with counter 1, the zombie starts in its spawn clip. During that clip a hit
        // returns false and takes no health; 0.7 s later a hit of 5 costs 5.
        Assert.Equal(1, zombie.ResurrectCounter);
        Assert.True(zombie.BattleUnit.IsPlayingClip(ClipData.HashSpawn));
        Assert.False(AttackManager.DoAttack(null, zombie, 5, DamageType.Melee, 1));
        Assert.Equal(hp, zombie.Creature.HealthPoints.Current);

        InputLines.RunFrames(0.7f);
        AttackManager.DoAttack(null, zombie, 5, DamageType.Melee, 1);
        Assert.Equal(hp - 5, zombie.Creature.HealthPoints.Current);

        // Glenn comes back from his corpse with half his health.
        CommonUnitBehaviour glenn = HumanSpawner.Instance.SpawnUnit(CreatureType.h_glenn2, 0, 40, 1, Colors.DefaultUnitColor,
            CommonUnitBehaviour.ResurrectType.Normal, 1);
        // Max − Max / 2 rounds the halving in the unit's favour: a Max of 101 gives 101 − 50 = 51.
        Assert.Equal(glenn.Creature.HealthPoints.Max - glenn.Creature.HealthPoints.Max / 2, glenn.Creature.HealthPoints.Current);
    }

    [Fact]
    public void HumanStandsUnderTheFreezeDebuffAndLeavesTheBusWayAfterAWin()
    {
        QuietBattle();
        var human = (CommonHumanBehaviour)HumanSpawner.Instance.SpawnUnit(CreatureType.h_farmer, 0, 80);
        // Frozen, the farmer keeps its x and idles for 2 s.
        human.SetFreezeDebuff(true);
        float x = human.XYZ.x;
        InputLines.RunFrames(2);
        Assert.Equal(x, human.XYZ.x, 3);
        Assert.True(human.BattleUnit.IsPlayingClip(ClipData.HashIdle));

        human.SetFreezeDebuff(false);
        // Unfrozen and sent off the bus way, it ends at z 50 or less, from 80, with the move done
        // and no longer in progress.
        human.MoveAwayFromBusWay();
        Assert.True(BattleRun.RunUntil(() => human.DidMoveAwayFromBusWay, 5));
        Assert.True(human.XYZ.z <= 50);
        Assert.False(human.IsMovingAwayFromBusWay);
    }

    [Fact]
    public void ShieldTakesDamageFirstUnlessTheHitGoesPastIt()
    {
        // With 100 health and a 30-point shield, a hit of 40 empties the shield and takes 10 from
        // health, 100 to 90.
        var hp = new HealthPoints(100, 30);
        hp.RestoreFullShield();
        hp.Subtract(40);
        Assert.Equal(0, hp.ShieldCurrent);
        Assert.Equal(90, hp.Current);

        hp.RestoreFullShield();
        // Passing true sends 20 past the full shield, so health goes from 90 to 70 and the shield
        // stays at 30. A hit of 500 stops health at 0.
        hp.Subtract(20, true);
        Assert.Equal(30, hp.ShieldCurrent);
        Assert.Equal(70, hp.Current);
        hp.Subtract(500);
        Assert.Equal(0, hp.Current);
    }

    [Fact]
    public void SegmentsThatOnlyTouchOverlapByZeroAndApartByMinusTheGap()
    {
        // [0,20] and [10,30] overlap by 10. [0,10] and [10,30] only touch and give 0, and a gap of
        // 0.5 gives a negative size.
        Assert.Equal(10, UnitMath.GetIntersectionSizeOf2Segments(0, 20, 10, 30));
        Assert.Equal(0, UnitMath.GetIntersectionSizeOf2Segments(0, 10, 10, 30));
        Assert.True(UnitMath.GetIntersectionSizeOf2Segments(0, 10, 10.5f, 30) < 0);
    }
}
