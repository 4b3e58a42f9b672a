/*
 * Drives the Battle scene as a player would: BattleRun starts mission 1 and steps frames,
 * InputLines clicks units-panel buttons found by path, and each test asserts on the controller,
 * its managers and the menus. It covers start-up, hiring by water and cooldown, the energy drink,
 * defeat and victory, speed and pause, team lookup, exit and deck parsing.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using CreatureType = CreatureTemplate.CreatureType;

public class BattleTests
{
    /// <summary>
    /// Each unit button sits under this path and is named after its creature type.
    /// </summary>
    private const string PanelPath = "CanvasHUD/CanvasHudBattle/UnitsPanel/";

    [Fact]
    public void CampaignBattleStartsWithTeamsManagersAndSpawning()
    {
        GameController battle = BattleRun.Start("--mission", "1");

        Assert.Equal(GameController.BattleStateEnum.InProgress, battle.BattleState);
        Assert.Equal(1f / 60, Time.fixedDeltaTime, 5);
        Assert.Equal(0.05f, Time.maximumDeltaTime, 5);
        Assert.Equal(new Vector3(241, 0, 0), battle.ZombieBase.transform.position);
        Assert.NotNull(battle.HumanBase);
        Assert.NotNull(battle.LeftTeam.WaterManager);
        Assert.NotNull(GameObject.Find("NeutralSpawner"));
        Assert.Equal(new Vector3(400, 0, 40), GameObject.Find("MissionObjectsHolder/van").transform.position);
        Assert.Equal(1, MissionsStorage.Instance.LastPlayedMissionId);
        Assert.NotNull(GameObject.Find(PanelPath + "h_naked"));

        // The start wave waits on the road; the main wave brings more.
        int startWave = battle.UnitRegister.GetUnits(UnitTeam.Right).Count(u => u.Type == UnitType.Zombie);
        // Three zombies wait at the start, and within ten seconds of frame time the right side
        // must count more.
        Assert.Equal(3, startWave);
        Assert.True(BattleRun.RunUntil(() => battle.UnitRegister.GetUnits(UnitTeam.Right).Count(u => u.Type == UnitType.Zombie) > startWave, 10));
    }

    [Fact]
    public void UnitButtonHiresForWaterAndCooldownAndRefusesOtherwise()
    {
        GameController battle = BattleRun.Start("--mission", "1");
        WaterManager.Resource water = battle.LeftTeam.WaterManager.Water;

        // Water starts empty: the click is refused.
        InputLines.Click(PanelPath + "h_naked");
        Assert.DoesNotContain(battle.UnitRegister.LeftUnits, u => u.CreatureType == CreatureType.h_naked);

        // The test waits for 12 water; a hire then costs exactly 10, as the drop from before
        // shows.
        Assert.True(BattleRun.RunUntil(() => water.Current >= 12, 10));
        float before = water.Current;
        InputLines.Click(PanelPath + "h_naked");
        Assert.Single(battle.UnitRegister.LeftUnits, u => u.CreatureType == CreatureType.h_naked);
        Assert.Equal(before - 10, water.Current, 3);
        Assert.False(battle.CooldownManager.IsReady(CreatureType.h_naked));

        // The cooldown runs: a second click is refused although there is water.
        battle.LeftTeam.WaterManager.AddWater(50);
        // Half a second after the hire, with 50 water added, the click is still refused by the
        // cooldown. Once IsReady turns true within five seconds, a second hire goes through.
        InputLines.RunFrames(0.5f);
        InputLines.Click(PanelPath + "h_naked");
        Assert.Single(battle.UnitRegister.LeftUnits, u => u.CreatureType == CreatureType.h_naked);
        Assert.True(BattleRun.RunUntil(() => battle.CooldownManager.IsReady(CreatureType.h_naked), 5));
        InputLines.Click(PanelPath + "h_naked");
        Assert.Equal(2, battle.UnitRegister.LeftUnits.Count(u => u.CreatureType == CreatureType.h_naked));
    }

    [Fact]
    public void EnergyDrinkShortensTheHireCooldown()
    {
        GameController battle = BattleRun.Start("--mission", "1");
        // One energy drink is put in storage and then used by clicking its BuffPanel button right
        // after a hire.
        BuffManager.Instance.AddBuffToStorage(BuffManager.Type.EnergyDrink, 1);
        battle.LeftTeam.WaterManager.AddWater(50);
        Assert.True(BattleRun.RunUntil(() => battle.CooldownManager.IsReady(CreatureType.h_naked), 2));
        InputLines.Click(PanelPath + "h_naked");
        InputLines.Click("CanvasHUD/BuffPanel/EnergyDrink");
        Assert.False(battle.CooldownManager.IsReady(CreatureType.h_naked));
        float cooldown = UnitsManager.Instance.GetCreature(CreatureType.h_naked).Cooldown;
        // The cooldown must now end within 60% of the creature's cooldown; for a 10 s cooldown
        // that is within 6 s.
        Assert.True(BattleRun.RunUntil(() => battle.CooldownManager.IsReady(CreatureType.h_naked), cooldown * 0.6f));
    }

    [Fact]
    public void BattleWithoutInputEndsInDefeatAndIgnoresLaterDecisiveEvents()
    {
        GameController battle = BattleRun.Start("--mission", "1");
        int ended = 0;
        battle.BattleEnded += () => ended++;

        // Up to 600 s of frame time with no input must end at the defeat menu.
        Assert.True(BattleRun.RunUntil(() => MenuManager.Instance.IsShown<DefeatMenu>(), 600));
        Assert.Equal(GameController.BattleStateEnum.RightTeamWon, battle.BattleState);
        Assert.True(battle.IsTeamWon(UnitTeam.Right));

        var dealer = new FakeTarget { Team = UnitTeam.Left };
        // A lethal hit on the zombie base by a left-team dealer after the defeat leaves the state
        // as it is, and BattleEnded stays at one call.
        AttackManager.DoAttack(dealer, battle.ZombieBase, 1000000, DamageType.Melee, 1);
        InputLines.RunFrames(1);
        Assert.Equal(GameController.BattleStateEnum.RightTeamWon, battle.BattleState);
        Assert.Equal(1, ended);
    }

    [Fact]
    public void DeployingHumansWinsTheMissionAndSavesIt()
    {
        GameController battle = BattleRun.Start("--mission", "1", "--seed", "1");
        int wins = 0;
        MissionsStorage.Instance.MissionWon += (id, stars, oldRecord, newRecord) => wins++;

        bool won = BattleRun.RunUntil(() =>
        {
            // The h_naked button is clicked on every step while the battle runs; refused clicks
            // hire nobody, so hires follow water and cooldown.
            if (battle.BattleState == GameController.BattleStateEnum.InProgress)
                InputLines.Click(PanelPath + "h_naked");
            return MenuManager.Instance.IsShown<VictoryMenu>();
        }, 600);

        Assert.True(won);
        Assert.Equal(GameController.BattleStateEnum.LeftTeamWon, battle.BattleState);
        Assert.Equal(1, wins);
        Assert.Equal(MissionsStorage.MissionResult.Win, MissionsStorage.Instance.LastMissionResult);
        Assert.True(MissionsStorage.Instance.GetMissionData(1, false).Stars > 0);
    }

    [Fact]
    public void SpeedAndPauseFollowTheirRules()
    {
        GameController battle = BattleRun.Start("--mission", "1");

        // Speed 0 is rejected, 250 is clamped to MaxBattleSpeed, and the time scale then reads
        // 100.
        Assert.Throws<InvalidOperationException>(() => battle.BattleSpeed = 0);
        battle.BattleSpeed = 250;
        Assert.Equal(GameController.MaxBattleSpeed, battle.BattleSpeed);
        Assert.Equal(100, Time.timeScale);

        battle.IsBattlePaused = true;
        // Setting a speed while paused does not unpause, and the time scale takes the speed of 2
        // when the pause ends.
        battle.BattleSpeed = 2;
        Assert.True(battle.IsBattlePaused);
        battle.IsBattlePaused = false;
        Assert.Equal(2, Time.timeScale);
    }

    [Fact]
    public void TeamLookupThrowsForTeamsWithoutContent()
    {
        GameController battle = BattleRun.Start("--mission", "1");

        // Bandit resolves to the right team. None and Neutral have no team and throw
        // UnityException, while IsTeamWon just answers false for Neutral.
        Assert.Same(battle.RightTeam, battle.GetTeam(UnitTeam.Bandit));
        Assert.Same(battle.LeftTeam, battle.GetOtherTeam(UnitTeam.Right));
        Assert.Throws<UnityException>(() => battle.GetTeam(UnitTeam.None));
        Assert.Throws<UnityException>(() => battle.GetOtherTeam(UnitTeam.Neutral));
        Assert.False(battle.IsTeamWon(UnitTeam.Neutral));
    }

    [Fact]
    public void ExitRunsOnceAndTearsTheBattleDown()
    {
        GameController battle = BattleRun.Start("--mission", "1");
        int exits = 0;
        battle.ExitProcessBegin += () => exits++;
        // A speed of 3 makes it visible that Time.timeScale is reset to 1 after the exit.
        battle.BattleSpeed = 3;

        battle.ExitFromBattle(false, true);
        // The second call, with other arguments, is ignored.
        battle.ExitFromBattle(true, false);
        Assert.Equal(1, exits);

        // Allows up to five seconds for the Map scene to load, after which the battle's controller
        // instance is gone.
        Assert.True(BattleRun.RunUntil(() => SceneManager.GetActiveScene().name == "Map", 5));
        Assert.Null(GameController.Instance);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void DeckStringsParseIntoWeightedItems()
    {
        // "name:count" gives a weight and a bare name counts 1. The empty string gives an empty
        // deck, event decks are split on "|", and an unknown name throws ArgumentException.
        var deck = Spawner.ParseDeckFromString("z_naked:3, z_girl");
        Assert.Equal(new[] { CreatureType.z_naked, CreatureType.z_girl }, deck.Select(i => i.CreatureType).ToArray());
        Assert.Equal(new[] { 3, 1 }, deck.Select(i => i.Count).ToArray());
        Assert.Empty(Spawner.ParseDeckFromString(""));
        Assert.Equal(3, Spawner.ParseDeckForEventMission("z_naked|z_cop:2|z_girl").Count);
        Assert.Throws<ArgumentException>(() => Spawner.ParseDeckFromString("z_nobody"));
    }
}
