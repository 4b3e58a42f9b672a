/*
 * Checks the weekly event against a chosen clock. StartMap boots the Map scene, sets the date and
 * replays the event data's date-loaded handler. The theory steps through the event cycle in
 * minutes from CycleStart. Other tests drive the barricade levels, a battle's kills, the
 * leaderboard menu, the welcome screen and the holiday bar through clicks and frames, and the last
 * two check small value types. Most tests end with NTP.Instance.RequestDate().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ServicesEventTests
{
    /// <summary>
    /// Minute zero for the theory's offsets; the rows expect it to fall in an Active phase of
    /// mission 190.
    /// </summary>
    private static readonly DateTime CycleStart = new DateTime(2025, 3, 7, 1, 0, 0);

    private static void StartMap(DateTime date)
    {
        // The scene starts before SetDate, and the handler is replayed after it so the data reads
        // the date just set.
        Scenes.Start(PlayerOptions.Parse(new[] { "Map" }));
        ConfigAndDateLoader.Instance.SetDate(date);
        LoadDate(WeeklyEventManager.Instance.EventData);
    }

    /// <summary>
    /// Stands for the loader's Loaded event, which is raised once per run.
    /// </summary>
    private static void LoadDate(WeeklyEventData data)
    {
        // Reflection reaches the non-public instance handler; if no such method exists, GetMethod
        // returns null and the Invoke call throws.
        typeof(WeeklyEventData).GetMethod("OnDateLoaded", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(data, null);
    }

    /// <summary>
    /// Production rows show a seven-day cycle. It is Active up to 4679 minutes (3 days 6 hours less
    /// one), RewardWaiting at 4680 and Inactive by 3 days 7.5 hours. It is in Preparation at day 6,
    /// and at day 7 the next cycle starts with mission 191. The other rows show a 120-minute cycle
    /// with its changes at 105, 106, 110 and 120.
    /// </summary>
    [Theory]
    [InlineData(true, 0, WeeklyEventData.EventStates.Active, 190)]
    [InlineData(true, 3 * 24 * 60 + 6 * 60 - 1, WeeklyEventData.EventStates.Active, 190)]
    [InlineData(true, 3 * 24 * 60 + 6 * 60, WeeklyEventData.EventStates.RewardWaiting, 190)]
    [InlineData(true, 3 * 24 * 60 + 7 * 60 + 30, WeeklyEventData.EventStates.Inactive, 190)]
    [InlineData(true, 6 * 24 * 60, WeeklyEventData.EventStates.Preparation, 190)]
    [InlineData(true, 7 * 24 * 60, WeeklyEventData.EventStates.Active, 191)]
    [InlineData(false, 104, WeeklyEventData.EventStates.Active, 190)]
    [InlineData(false, 105, WeeklyEventData.EventStates.RewardWaiting, 190)]
    [InlineData(false, 106, WeeklyEventData.EventStates.Inactive, 190)]
    [InlineData(false, 110, WeeklyEventData.EventStates.Preparation, 190)]
    [InlineData(false, 120, WeeklyEventData.EventStates.Active, 191)]
    public void TheEventStateFollowsTheCycle(bool production, int minutes, WeeklyEventData.EventStates state, int mission)
    {
        StartMap(CycleStart.AddMinutes(minutes));
        // IsProduction is set only while the data is built and goes back to true right after, so
        // the cycle chosen at construction holds for the rest of the test.
        Game.IsProduction = production;
        var data = new WeeklyEventData(new Dictionary<string, object> { { "KillsToComplete", 1 }, { "StartCost", 1 }, { "FreeAttempts", 1 } });
        Game.IsProduction = true;
        var changes = new List<WeeklyEventData.EventStates>();
        // Assert.Single below needs the load to raise exactly one state change.
        data.EventStateChanged += changes.Add;

        LoadDate(data);
        data.Dispose();
        NTP.Instance.RequestDate();

        Assert.Equal(state, Assert.Single(changes));
        Assert.Equal(mission, data.MissionID);
        // Mission 190 pairs with CornFarm and 191 with WallMart.
        Assert.Equal(mission == 190 ? WeeklyEventManager.EventTypes.CornFarm : WeeklyEventManager.EventTypes.WallMart, data.EventType);
    }

    [Fact]
    public void BarricadeLevelsPayOnlyLevelsNotPassedThisEvent()
    {
        StartMap(CycleStart);
        var levels = WeeklyEventManager.BarricadeLevels;
        var upped = new List<int>();
        levels.BarricadeLevelUpped += upped.Add;
        levels.ResetLevel();
        // An event id of -1 marks no level as passed in the current event, so the first level
        // pays.
        WeeklyEventManager.Instance.BarricadeLevelsPassedEventId = -1;

        // Level 1 pays 20 coins with a 100-point barricade; level 2 pays coins and XP and sends
        // the listed wave.
        Assert.Equal("Coins 20", levels.GetReward());
        Assert.Equal(100, levels.GetBarricadeHP());
        levels.NextLevel();
        Assert.Equal("Coins 30; XP 10", levels.GetReward());
        Assert.Equal("z_naked:4, z_girl:3, z_cop:2", levels.GetWave());
        // Back at level 1 the reward is null, because level 1 was already passed in this event.
        levels.ResetLevel();
        Assert.Null(levels.GetReward());
        levels.NextLevel();
        // BarricadeLevelsPassed stays at 1 after level 1 is passed a second time.
        Assert.Equal(1, WeeklyEventManager.Instance.BarricadeLevelsPassed);
        levels.NextLevel();
        levels.NextLevel();
        levels.NextLevel();
        // At level 5 the barricade has 200 points and an 8 bill cooldown and pays nothing. The
        // upped list shows the event raised with the new level on each NextLevel, including the
        // repeat of level 2.
        Assert.Equal(200, levels.GetBarricadeHP());
        Assert.Equal(8, levels.GetBillCooldown());
        Assert.Null(levels.GetReward());
        Assert.Equal(new[] { 2, 2, 3, 4, 5 }, upped);
        levels.ResetLevel();
        NTP.Instance.RequestDate();
    }

    [Fact]
    public void AnEventBattlesKillsPayThePersonalThresholdsPassedFromTheStartTotal()
    {
        // The map starts seven days before CycleStart. A score of 3 is posted for the current
        // event and the top is requested, so Me.Total holds the starting total.
        StartMap(CycleStart.AddDays(-7));
        WeeklyEventManager manager = WeeklyEventManager.Instance;
        GameServer.PostEventScore(manager.EventData.CurrentEventId, "device", "Me", new[] { "h_cop" }, 3, json => { });
        manager.RequestTop();
        int start = manager.Me.Total.Value;

        GameController battle = BattleRun.Start("--event", "--seed", "3");
        // Clicks the h_naked button on each check until 25 kills, then waits for the battle to
        // leave InProgress, for up to 600 s.
        BattleRun.RunUntil(() =>
        {
            if (MenuManager.Instance.ZombiesCounter.ZombiesKilled < 25)
                InputLines.Click("CanvasHUD/CanvasHudBattle/UnitsPanel/h_naked");
            return battle.BattleState != GameController.BattleStateEnum.InProgress;
        }, 600);
        int kills = MenuManager.Instance.ZombiesCounter.ZombiesKilled;
        QuestReward prepared = PersonalWeeklyEventRewardsMgr.Instance.PreparedReward;

        // Thresholds above the start total and up to start + kills are the ones this battle
        // passed; rewards of exactly one coin are left out.
        var passed = PersonalWeeklyEventRewardsMgr.Instance.Rewards[WeeklyEventManager.EventTypes.WallMart]
            .Where(r => r.Key > start && r.Key <= start + kills && r.Value.Currencies[InGameCurrencies.Coins] != 1).ToList();
        Assert.InRange(kills, 1, 1000);
        Assert.Equal(passed.Sum(r => r.Value.Currencies[InGameCurrencies.Coins] + r.Value.XP), prepared == null ? 0 : prepared.Currencies[InGameCurrencies.Coins] + prepared.XP);
        Assert.Null(PersonalWeeklyEventRewardsMgr.Instance.PreparedReward);
        // The player's total grows by exactly the battle's kills.
        Assert.Equal(start + kills, manager.Me.Total);
        NTP.Instance.RequestDate();
    }

    [Fact]
    public void TheEventMenuListsTheTopAndHandsOutAWaitingPlaceReward()
    {
        // Four days after CycleStart, with a posted score of 1000, the player is first in the top
        // and a place reward waits.
        StartMap(CycleStart.AddDays(4));
        WeeklyEventManager.Instance.CleanupBeforeOnLoad();
        GameServer.PostEventScore(WeeklyEventManager.Instance.EventData.CurrentEventId, "device", "Me", new[] { "h_cop" }, 1000, json => { });
        int coins = MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Coins);

        InputLines.Show("WeeklyEventMenu");
        InputLines.RunFrames(2.5f);
        Assert.Equal(1, WeeklyEventManager.Instance.CurrentPlayerTopPosition);
        Assert.True(WeeklyEventManager.Instance.NeedShowRewardMenu);
        // Row index 1 of the leaderboard holds the player's nickname.
        Assert.Equal("Me", GameObject.Find("WeeklyEventMenu/Panel/Leaderboard/Rows").transform.GetChild(1).Find("nickText").GetComponent<TextV2>().text);
        InputLines.Click("WeeklyEventRewardMenu/Ok");

        // Clicking Ok paid the waiting 1000 coins and cleared NeedShowRewardMenu.
        Assert.Equal(coins + 1000, MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Coins));
        Assert.False(WeeklyEventManager.Instance.NeedShowRewardMenu);
        NTP.Instance.RequestDate();
    }

    [Fact]
    public void TheWelcomeScreenShowsTheComingLayoutBeforeTheEvent()
    {
        // Six days and an hour in is Preparation, as in the theory, so the welcome screen shows
        // GoToEvent and text2 but no Ok, and records presentation version 8.
        StartMap(CycleStart.AddDays(6).AddHours(1));
        Assert.Equal(WeeklyEventData.EventStates.Preparation, WeeklyEventManager.Instance.EventData.EventState);

        InputLines.Show("WeeklyEventWelcomeScreen");

        Assert.Null(GameObject.Find("WeeklyEventWelcomeScreen/Ok"));
        Assert.NotNull(GameObject.Find("WeeklyEventWelcomeScreen/GoToEvent"));
        Assert.NotNull(GameObject.Find("WeeklyEventWelcomeScreen/text2"));
        Assert.Equal(8, WeeklyEventManager.Instance.LastScreenPresentationVersion);
        NTP.Instance.RequestDate();
    }

    [Fact]
    public void TheXmasBarFillsFromTheRememberedTotalAndPaysEachStagePassed()
    {
        StartMap(new DateTime(2026, 12, 23));
        // With RememberedTotal 0 and a posted total of 30 for event 27, the bar fills from 0 and
        // passes the first stage.
        WeeklyEventManager.Instance.RememberedTotal = 0;
        GameServer.PostEventScore(27, "device", "Me", new[] { "h_cop" }, 30, json => { });
        int coins = MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Coins);
        int prem = MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem);

        // Closed after paying the first stage, it goes on from there when shown again.
        InputLines.Show("WeeklyEventMenu");
        InputLines.RunFrames(1.5f);
        Reopen(4f);

        var bar = GameObject.Find("WeeklyEventMenu/Panel/XmasHead/BarFiller");
        // The bar sits between stages at 10 and 50: 320 × (30 − 10) / (50 − 10) = 160. The first
        // stage paid 30 coins.
        Assert.Equal(320f * (30 - 10) / (50 - 10), bar.transform.localPosition.x);
        Assert.Equal(coins + 30, MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Coins));
        Assert.Equal(30, WeeklyEventManager.Instance.RememberedTotal);

        // A total that comes in during a fill counts next time; past the last stage, or from a
        // remembered total on a paid threshold, no stage pays twice.
        GameServer.PostEventScore(27, "device", "Me", new[] { "h_cop" }, 72, json => { });
        Reopen(1f);
        Reopen(6f);
        WeeklyEventManager.Instance.RememberedTotal = 100;
        Reopen(1f);
        Assert.Equal(prem + 10, MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem));
        WeeklyEventManager.Instance.RememberedTotal = 10;
        Reopen(8f);
        Assert.Equal(coins + 30, MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Coins));
        Assert.Equal(prem + 20, MoneyManager.Instance.CurrencyAmount(InGameCurrencies.Prem));
        Assert.Equal(102, WeeklyEventManager.Instance.RememberedTotal);
        NTP.Instance.RequestDate();
    }

    private static void Reopen(float seconds)
    {
        // Closes the menu with its button, waits a second, shows it again and runs the given
        // seconds so the bar can fill.
        InputLines.Click("CanvasHUD/Menus/WeeklyEventMenu/Close");
        InputLines.RunFrames(1f);
        InputLines.Show("WeeklyEventMenu");
        InputLines.RunFrames(seconds);
    }

    [Fact]
    public void RewardRangesIncludeBothEndsAndNeedTwoNumbers()
    {
        // Both ends count: 4 and 10 are in range and 11 is not. A single number, or three parts,
        // throws FormatException.
        var range = WeeklyEventReward.Range.Parse("4-10");

        Assert.True(range.IsValueInRange(4) && range.IsValueInRange(10));
        Assert.False(range.IsValueInRange(11));
        Assert.Throws<FormatException>(() => WeeklyEventReward.Range.Parse("5"));
        Assert.Throws<FormatException>(() => WeeklyEventReward.Range.Parse("1-2-3"));
    }

    [Fact]
    public void GotItemsCounterCountsEachItem()
    {
        var counter = new WeeklyEventGotItemsCounter();
        var item = new CollectableItem();
        // The same item added twice counts 2, and a separately made item is counted apart with 1.
        counter.AddLoot(item);
        counter.AddLoot(item);
        counter.AddLoot(new CollectableItem());

        Assert.Equal(new[] { 2, 1 }, counter.GetItems().Values);
    }
}
