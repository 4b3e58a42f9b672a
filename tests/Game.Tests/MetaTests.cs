/*
 * Drives the meta game from the Map scene within the test process. Each test starts the scene with
 * empty in-memory saves and pins the discount clock. It then presents menus or debug panels,
 * clicks their paths, and asserts on managers, UI text and captured log lines. Saves, money and
 * the clock live in singletons and local settings. StartMap must therefore run before any menu or
 * manager call, and Dispose must put the global switches back. A save round trip is OnSave into a
 * MemorySave followed by Load, which runs cleanup before OnLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SaveGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MetaTests : IDisposable
{
    /// <summary>
    /// Holds every message Unity logs while this test instance lives, captured by OnLog; asserts
    /// search it for analytics, warning and parse-failure text.
    /// </summary>
    private readonly List<string> log = new List<string>();

    /// <summary>
    /// These local settings outlive a single test, so tests that depend on a field set it
    /// themselves first, as the debug panel tests do.
    /// </summary>
    private static Settings.LocalSaveData Local => Settings.Instance.LocalSave;

    /// <summary>
    /// xUnit builds a new instance for each test, so subscribing here limits the list to the
    /// current test's messages.
    /// </summary>
    public MetaTests() => Application.logMessageReceived += OnLog;

    public void Dispose()
    {
        // Undoes the global switches StartMap turns on, so the next test starts from production
        // settings.
        Application.logMessageReceived -= OnLog;
        Local.IsDebugDiscounts = false;
        Game.IsProduction = true;
    }

    private void OnLog(string condition, string stackTrace, LogType type) => log.Add(condition);

    // A save kept in memory; empty, it is what a new player loads.
    private class MemorySave : ISaver, ILoader
    {
        /// <summary>
        /// Values are kept as the objects passed in. A later load with a different T throws an
        /// invalid cast rather than returning the default.
        /// </summary>
        private readonly Dictionary<string, object> items = new Dictionary<string, object>();

        /// <summary>
        /// Overwrites any earlier value under the same key, so a second OnSave replaces the first
        /// rather than merging with it.
        /// </summary>
        public void SaveItem<T>(string key, T value) => items[key] = value;

        public T LoadItem<T>(string key, T defaultValue) => LoadItem(key, out T value, defaultValue) ? value : defaultValue;

        public bool LoadItem<T>(string key, out T value, T defaultValue)
        {
            // A key counts as found only if it was saved into this instance. An empty MemorySave
            // therefore answers every load with its default, as a new profile would.
            bool found = items.TryGetValue(key, out object saved);
            value = found ? (T)saved : defaultValue;
            return found;
        }
    }

    private static void Load(ISaveable saveable, MemorySave save)
    {
        // Cleanup always comes before OnLoad. The value-pack test reloads the manager from an
        // empty save and expects no pack left active.
        saveable.CleanupBeforeOnLoad();
        saveable.OnLoad(save, save);
    }

    // The Map scene for a new player, with the discount clock under the test's control.
    private static DateTime StartMap()
    {
        Scenes.Start(PlayerOptions.Parse(new[] { "Map" }));
        // Each of the five singletons gets its own empty MemorySave, so nothing saved by one can
        // be read by another.
        foreach (ISaveable saveable in new ISaveable[] { MoneyManager.Instance, RankStorage.Instance, ItemStorage.Instance, Shop.Instance, DiscountsManager.Instance })
            Load(saveable, new MemorySave());
        // Drops purchases recorded earlier, so the store answers unpaid until a test calls
        // PayForTest.
        AppStore.ClearPurchases();

        // With production off and debug discounts on, the discount manager's clock follows
        // DebugDiscountsTime. Tests move time only by changing that field.
        Game.IsProduction = false;
        var now = new DateTime(2024, 3, 1, 12, 0, 0);
        Local.IsDebugDiscounts = true;
        Local.DebugDiscountsTime = now;
        // Runs frames so the scene finishes start-up under the pinned clock; the returned value is
        // each test's reference time.
        InputLines.RunFrames(0.1f);
        return now;
    }

    private static AssistantPackShopMenu PresentShop(AssistantPackShopMenu.OpenState state, QuestReward attempted = null)
    {
        // Frames run after Init so layout and scrolling settle before the asserts read them.
        var menu = MenuManager.Instance.Present<AssistantPackShopMenu>(m => m.Init(state, false, attempted));
        InputLines.RunFrames(0.1f);
        return menu;
    }

    private static int Money(InGameCurrencies currency) => MoneyManager.Instance.CurrencyAmount(currency);

    /// <summary>
    /// Path below CanvasHUD/Menus to the shop's scroll content. Offer and case buttons are appended
    /// to it, with (Clone) for instantiated prefabs.
    /// </summary>
    private const string Content = "AssistantPackShopMenu/Scroll/Content/";

    private static void Click(string path)
    {
        // Paths are rooted at the menus canvas. Frames follow every click so handlers and menu
        // transitions finish before the next step.
        InputLines.Click("CanvasHUD/Menus/" + path);
        InputLines.RunFrames(0.1f);
    }

    [Fact]
    public void ShopOpensAtTheShopButtonShowsThePromoAndLogsItsFirstViewOnce()
    {
        StartMap();
        // A new player's active bundle is Starter, which is why the starter offer prefab is
        // expected below.
        Assert.Equal(Shop.ShopBundleType.Starter, Shop.Instance.ActiveShopBundle);

        var menu = PresentShop(AssistantPackShopMenu.OpenState.ShopButton);
        Assert.True(menu.IsContentVisible);
        Assert.NotNull(GameObject.Find("CanvasHUD/Menus/" + Content + "ContentHolder(Clone)/Offer_starterPack(Clone)"));
        Assert.True(DiscountsManager.Instance.CurrentDiscount.IsWatched);
        // Exactly one watch_offer line for Starter means opening the shop logged the view once.
        Assert.Single(log, l => l.Contains("Analytics: watch_offer bundle=Starter"));
        // In Unity's ScrollRect, a vertical normalized position of 0 is the bottom of the content.
        Assert.Equal(0f, SerializedFields.Get<ScrollRect>(menu, "scrollRect").verticalNormalizedPosition);
        Assert.True(Shop.Instance.IsViewedByShopButton);

        Click("AssistantPackShopMenu/Close");
        // Reopening from the seller entry adds no second watch_offer line, because the discount is
        // already marked watched.
        PresentShop(AssistantPackShopMenu.OpenState.Seller);
        Assert.Single(log, l => l.Contains("Analytics: watch_offer"));
    }

    [Fact]
    public void AnOwnedBoxOpensAndAMissingOneWarnsOrScrollsToTheBoxes()
    {
        StartMap();
        // One LegBox is granted so its open button has a box to open.
        Shop.Instance.AddAssistantPacks(Shop.Box.LegBox, 1);
        PresentShop(AssistantPackShopMenu.OpenState.Items);

        Click(Content + "OpenCases(Clone)/OpenLegBox");
        Assert.True(MenuManager.Instance.IsShown<AssistantPackOpenMenu>());
        // Opening consumes the box and leaves the Prem balance at 5.
        Assert.Equal(0, Shop.Instance.GetUnopenedAssistantPacksCount(Shop.Box.LegBox));
        Assert.Equal(5, Money(InGameCurrencies.Prem));
        Click("AssistantPackOpenMenu/Ok");

        // No Shop_Box1 was granted, so its button logs the warning instead of opening a menu.
        Click(Content + "OpenCases(Clone)/OpenShop_Box1");
        Assert.Contains("WarningMessageManager: You have no boxes of this kind", log);
    }

    [Fact]
    public void TheStoreAnswersUnpaidAndAPaidOfferCollapses()
    {
        var now = StartMap();
        var manager = DiscountsManager.Instance;
        // 250 XP raises the rank. The save round trip then lets ProcessValuePack start a pack, as
        // the value-pack test shows.
        RankStorage.Instance.AddXP(250);
        var save = new MemorySave();
        manager.OnSave(save, save);
        Load(manager, save);
        manager.ProcessValuePack();
        var menu = PresentShop(AssistantPackShopMenu.OpenState.PromoContent);
        const string buy = Content + "ContentHolder(Clone)/Offer_starterPack(Clone)/Buy";
        const string valuePack = Content + "ContentHolder(Clone)/Offer_valuePack(Clone)";

        // No PayForTest has run, so the store answers unpaid: nothing is bought, no purchase date
        // is set, no IAP is counted, and the offers stay visible.
        Click(buy);
        Assert.False(Shop.Instance.IsShopBundleBought(Shop.ShopBundleType.Starter));
        Assert.Equal(DateTime.MinValue, Shop.Instance.LastPurchaseDateTime);
        Assert.Equal(0, Billing.StoreService.Instance.BoughtIAPCount);
        Assert.True(menu.IsContentVisible);

        // A bought value pack hides its own offer only, and a later pack shows again.
        AppStore.PayForTest("valuepack_1");
        Click(valuePack + "/Buy");
        // A full second of frames lets the store's purchase flow finish before the next click.
        InputLines.RunFrames(1f);
        AppStore.PayForTest("bundle_starter");
        Click(buy);
        InputLines.RunFrames(1f);
        Assert.True(Shop.Instance.IsShopBundleBought(Shop.ShopBundleType.Starter));
        Assert.Equal(2000, Money(InGameCurrencies.Coins));
        // Once Starter is bought the promo content is hidden, and the purchase flow does not leave
        // the menu locked.
        Assert.False(menu.IsContentVisible);
        Assert.False(menu.IsLocked);

        Click("AssistantPackShopMenu/Close");
        // Two days later ProcessValuePack starts the next pack, and the shop shows its offer
        // again.
        Local.DebugDiscountsTime = now + TimeSpan.FromDays(2);
        manager.ProcessValuePack();
        Assert.NotNull(manager.CurrentValuePack);
        PresentShop(AssistantPackShopMenu.OpenState.ValuePack);
        Assert.True(GameObject.Find("CanvasHUD/Menus/" + valuePack).activeInHierarchy);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(300, 1)]
    [InlineData(5000, 2)]
    public void AFailedSpendHighlightsThePackThatCoversIt(int need, int highlighted)
    {
        // cards[1] is the 500 Prem pack. A need of 0 highlights card 0, 300 fits under 500 and
        // highlights card 1, and 5000 highlights card 2.
        StartMap();
        var menu = PresentShop(AssistantPackShopMenu.OpenState.Coins, QuestReward.Parse("Prem " + need));
        InputLines.RunFrames(0.5f);

        var cards = SerializedFields.Get<List<QuestRewardCard>>(menu, "currencyPanels");
        Assert.Equal("Prem 500", cards[1].Amount.text);
        // Exactly one of the three cards jumps: the one at index highlighted.
        Assert.Equal(new[] { highlighted }, Enumerable.Range(0, 3).Where(i => cards[i].IsJumping));
    }

    [Fact]
    public void DiscountsRunStartSequenceThenWeightedRandomThenANewIterationAndSurviveASave()
    {
        var now = StartMap();
        var manager = DiscountsManager.Instance;
        // The first discount halves prices: 1000 becomes 500, shown as -50%.
        Assert.Equal(500, manager.CurrentDiscount.ApplyToPrice(1000));
        Assert.Equal("-50%", manager.DiscountPercentText);
        var save = new MemorySave();
        manager.OnSave(save, save);
        Load(manager, save);
        // After the save round trip the first sequence element, Starter with ID 1, is still
        // current and ends two hours after the pinned clock.
        Assert.Equal("ShopBundle Bundle: Starter", manager.CurrentDiscount.Element.ToString());
        Assert.Equal(now + TimeSpan.FromHours(2), manager.CurrentDiscount.ExpectedEnd);
        Assert.Equal(new[] { 1 }, manager.ShowedDiscountsIds_All);

        // Expiry: the cooldown counts from the scheduled end.
        Local.DebugDiscountsTime = now + TimeSpan.FromHours(2.5);
        manager.ProcessDiscounts();
        Assert.Null(manager.CurrentDiscount);
        // The discount was scheduled to end at +2h and was processed at +2.5h, yet the cooldown
        // ends at +3h.
        Assert.Equal(now + TimeSpan.FromHours(3), manager.CooldownCompleteDate);

        // Random items rotate by weight, each once per iteration, each after the last one's cooldown.
        var available = manager.SequenceRandom.Discounts.Where(d => d.IsAvailable).Select(d => d.ID).ToList();
        // Each step sets the clock to the earliest moment the previous discount allows and records
        // the newest ID of the iteration. Picks are random, so only the sorted IDs are compared.
        var shown = new List<int>();
        var time = now + TimeSpan.FromHours(3);
        foreach (var id in available)
        {
            Local.DebugDiscountsTime = time;
            manager.ProcessDiscounts();
            shown.Add(manager.ShowedDiscountsIds_CurrentIteration.Last());
            // The next step's time is this discount's scheduled end plus its own completion
            // cooldown.
            time = manager.CurrentDiscount.ExpectedEnd + manager.CurrentDiscount.OnCompleteCooldown;
        }
        Assert.Equal(available, shown.OrderBy(id => id));

        // All shown: the iteration starts again.
        Local.DebugDiscountsTime = time;
        manager.ProcessDiscounts();
        Assert.NotNull(manager.CurrentDiscount);
        // The new iteration holds only its first pick, while the all-time list keeps ID 1 and
        // every random ID.
        Assert.Single(manager.ShowedDiscountsIds_CurrentIteration);
        Assert.Equal(new[] { 1 }.Concat(available), manager.ShowedDiscountsIds_All.OrderBy(id => id));
    }

    [Fact]
    public void ValuePacksWaitForTheRankAndSkipOneAfterAPurchase()
    {
        var now = StartMap();
        var manager = DiscountsManager.Instance;
        // A fresh save has no value-pack cooldown date at all.
        Assert.Null(manager.ValuePacksCooldownCompleteDate);

        // Ranking up in the same session leaves the cooldown null: no pack until the save reloads.
        RankStorage.Instance.AddXP(250);
        // 250 XP takes a new player to level 3.
        Assert.Equal(3, RankStorage.Instance.PlayerLevel);
        manager.ProcessValuePack();
        Assert.Null(manager.CurrentValuePack);

        // After the save round trip the pack becomes ValuePack1, started at the pinned clock.
        var save = new MemorySave();
        manager.OnSave(save, save);
        Load(manager, save);
        manager.ProcessValuePack();
        Assert.Equal(Shop.ShopBundleType.ValuePack1, Shop.Instance.ActiveValuePack);
        Assert.Equal(now, manager.LastValuePackDiscountStarted);

        // Another profile's save with no pack leaves none active.
        Load(manager, new MemorySave());
        Assert.Null(manager.CurrentValuePack);
        // Reloading the earlier save and processing again puts the pack back before the purchase
        // step.
        Load(manager, save);
        manager.ProcessValuePack();

        // A purchase after the pack started skips the next pack and starts its cooldown.
        Local.DebugDiscountsTime = now + TimeSpan.FromHours(1);
        // coins_1 is paid so BuyPack completes; buying coin pack 0 leaves 500 coins.
        AppStore.PayForTest("coins_1");
        Shop.Instance.BuyPack(ShopUtils.CoinPacksInfo, 0);
        Assert.Equal(500, Money(InGameCurrencies.Coins));
        var later = now + TimeSpan.FromDays(2);
        Local.DebugDiscountsTime = later;
        manager.ProcessValuePack();
        Assert.Null(manager.CurrentValuePack);
        // MaxValue marks the next pack as skipped, and the cooldown runs 12 hours from the moment
        // it was processed.
        Assert.Equal(DateTime.MaxValue, manager.LastValuePackDiscountStarted);
        Assert.Equal(later + TimeSpan.FromHours(12), manager.ValuePacksCooldownCompleteDate);
    }

    private static GameObject ShowPanel(string name)
    {
        // Debug panels sit directly under CanvasHUD, not under Menus. The panel is looked up after
        // frames have run.
        InputLines.Show(name);
        InputLines.RunFrames(0.1f);
        return GameObject.Find("CanvasHUD/" + name);
    }

    /// <summary>
    /// Transform.Find accepts a child name or a slash path below the panel.
    /// </summary>
    private static string Text(GameObject panel, string child) => panel.transform.Find(child).GetComponent<Text>().text;

    private static void ClickIn(GameObject panel, string child)
    {
        // Builds the click path from the panel's name, so the panel must be the one ShowPanel
        // found under CanvasHUD.
        InputLines.Click("CanvasHUD/" + panel.name + "/" + child);
        InputLines.RunFrames(0.1f);
    }

    [Fact]
    public void DebugCurrencyAddsRemovesNeverBelowZeroAndCyclesTheCurrency()
    {
        StartMap();
        // Gems does not parse as a currency here: the panel logs a parse failure and falls back to
        // Coins.
        Local.LastDebugCurrencySelected = "Gems";
        var panel = ShowPanel("DebugMenuCurrency");
        Assert.Contains(log, l => l.StartsWith("Failed to parse currency"));
        Assert.Equal("Coins", Text(panel, "Currency"));

        // Starting from 0, Remove must not go negative, and AddMany plus Add then total 1001.
        ClickIn(panel, "Remove");
        ClickIn(panel, "AddMany");
        ClickIn(panel, "Add");
        Assert.Equal("1001", Text(panel, "Count"));

        // Two switches from Coins reach Spins, and a third wraps back to Coins, which is also
        // stored as the last selection.
        ClickIn(panel, "Switch");
        ClickIn(panel, "Switch");
        Assert.Equal("Spins", Text(panel, "Currency"));
        ClickIn(panel, "Switch");
        Assert.Equal("Coins", Local.LastDebugCurrencySelected);
    }

    [Fact]
    public void DebugDiscountsMoveTheClockProcessSkipAndPrint()
    {
        var now = StartMap();
        var panel = ShowPanel("DebugMenuDiscounts");
        // Two hours remain on the starting discount at the pinned clock.
        Assert.Equal("Remaining current: 02:00:00", Text(panel, "TimeLeft"));

        // Add3600 moves the debug clock one hour. Skip then Process end the discount, leaving one
        // hour of cooldown.
        ClickIn(panel, "Add3600");
        Assert.Equal(now + TimeSpan.FromHours(1), DiscountsManager.Instance.Now);
        ClickIn(panel, "Skip");
        ClickIn(panel, "Process");
        Assert.Null(DiscountsManager.Instance.CurrentDiscount);
        Assert.Equal("Remaining cooldown: 01:00:00", Text(panel, "TimeLeft"));

        // Print fills the scroll log; one line lists the random sequence with entry 2, Swat,
        // marked [+].
        ClickIn(panel, "Print");
        var lines = panel.transform.Find("Scroll/Log").GetComponentsInChildren<Text>().Select(t => t.text).ToList();
        Assert.Contains(lines, l => l.Contains("Random sequence") && l.Contains("[+] 2 ShopBundle Bundle: Swat"));

        // Closing the panel turns debug discounts off again.
        ClickIn(panel, "Close");
        Assert.False(Local.IsDebugDiscounts);
    }

    [Fact]
    public void DebugLocalTimeShiftsTheClockAndZoneAndTurnsDebugTimeOnAndOff()
    {
        StartMap();
        // All three local-time settings are reset first because they persist in local settings.
        Local.DebugLocalTimeOffset = TimeSpan.Zero;
        Local.DebugTimeZoneOffset = TimeSpan.Zero;
        Local.DebugLocalTimeActive = false;
        var panel = ShowPanel("DebugMenuLocalTime");

        // 60 minutes minus one gives 59. Two offset steps from 0 read -2.0, so each step moves the
        // zone one hour.
        ClickIn(panel, "addHour");
        ClickIn(panel, "removeMin");
        ClickIn(panel, "removeOffset");
        ClickIn(panel, "removeOffset");
        Assert.Equal(TimeSpan.FromMinutes(59), Local.DebugLocalTimeOffset);
        Assert.Equal("-2.0", Text(panel, "labelOffset"));

        // The first press enables debug time; the second ends with a quit request.
        ClickIn(panel, "buttonActivate");
        Assert.True(TimeManager.IsDebugActive);
        Assert.Equal("ENABLED", Text(panel, "labelActive"));
        ClickIn(panel, "buttonActivate");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void DebugRewardsKeepTheirListAndOpenARowAsChests()
    {
        StartMap();
        // An empty stored list makes the panel build its 16 default rows.
        Local.DebugMenuRewardsList = "";
        var panel = ShowPanel("DebugMenuRewards");
        var rows = panel.GetComponentsInChildren<DebugMenuRewardsPanel>();
        Assert.Equal(16, rows.Length);
        Assert.Equal("RandomItems 1 CommonItem RareItem", rows[13].GetComponentInChildren<InputField>().text);

        // Row 0 is edited and applied with Plus. After two seconds the rewards are granted
        // directly and no chest is left on the panel.
        rows[0].GetComponentInChildren<InputField>().text = "Coins 30; XP 5";
        ClickIn(panel, "Scroll/Content/Row(Clone)/Plus");
        InputLines.RunFrames(2f);
        Assert.Equal(5, RankStorage.Instance.XP);
        Assert.Equal(30, Money(InGameCurrencies.Coins));
        Assert.Empty(panel.GetComponentsInChildren<ChestPlace>());
        // Rows are stored as one '#'-separated string, with the edited row first.
        Assert.StartsWith("Coins 30; XP 5#Stamina 2#", Local.DebugMenuRewardsList);

        // Minus removes the first row, leaving 15 entries with Stamina 2 first. Empty pieces from
        // the separators are not counted.
        ClickIn(panel, "Scroll/Content/Row(Clone)/Minus");
        ClickIn(panel, "Close");
        Assert.Equal(15, Local.DebugMenuRewardsList.Split('#').Count(s => s.Length > 0));
        Assert.StartsWith("Stamina 2#", Local.DebugMenuRewardsList);
    }

    [Fact]
    public void DebugUpgradeUnitsSumsTheBonusAndUpgradesRows()
    {
        StartMap();
        var panel = ShowPanel("DebugMenuUpgradeUnits");
        // Bonus2 and Bonus3 sum to 5, and a second Bonus0 sets the total back to 0.
        ClickIn(panel, "Bonus0");
        ClickIn(panel, "Bonus2");
        ClickIn(panel, "Bonus3");
        Assert.Equal("Bonus: 5", Text(panel, "Bonus"));
        ClickIn(panel, "Bonus0");
        Assert.Equal("Bonus: 0", Text(panel, "Bonus"));

        // UpgradeAll raises the first unit row's shown level by one.
        var row = panel.GetComponentsInChildren<DebugMenuUnitsPanel>().First();
        string before = row.transform.Find("Level").GetComponent<Text>().text;
        ClickIn(panel, "UpgradeAll");
        Assert.Equal(int.Parse(before) + 1, int.Parse(row.transform.Find("Level").GetComponent<Text>().text));
    }

    [Fact]
    public void DebugUpgradeItemRowRaisesTheItemLevelUpToItsMaximum()
    {
        StartMap();
        var panel = ShowPanel("DebugMenuUpgradeUnits");
        var row = panel.GetComponentsInChildren<DebugMenuUnitsPanel>().Single(r => Text(r.gameObject, "Name") == "item_turret");
        // Invoking onClick directly skips input and frames. Four presses still leave the turret at
        // level 3, its maximum.
        for (int i = 0; i < 4; i++)
            row.transform.Find("Upgrade").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(3, BattleItemUpgradeManager.Instance.GetCurrentLevel(CreatureTemplate.CreatureType.item_turret));
        Assert.Equal("3", Text(row.gameObject, "Level"));
    }

    [Fact]
    public void WideMenuSlidesUpWithItsFadeAndItsCloseButtonClosesIt()
    {
        StartMap();
        // The panel starts one screen height below its place with the fade shown; half a second of
        // frames brings it to y 0, compared to one decimal place.
        InputLines.Show("WideMenu");
        var panel = GameObject.Find("CanvasHUD/Menus/WideMenu/Panel").transform;
        Assert.Equal(-Screen.height, panel.localPosition.y, 1);
        Assert.True(GameObject.Find("CanvasHUD/Menus/WideMenu/Fade").activeSelf);
        InputLines.RunFrames(0.5f);
        Assert.Equal(0f, panel.localPosition.y, 1);

        // Close hides the menu at once. The panel goes inactive only after its frames and is left
        // at y 0.
        Click("WideMenu/Close");
        Assert.False(MenuManager.Instance.IsShown<WideMenu>());
        InputLines.RunFrames(0.5f);
        Assert.False(panel.gameObject.activeInHierarchy);
        Assert.Equal(0f, panel.localPosition.y, 1);

        // Closed mid-slide, it still rests at its place on the next show.
        InputLines.Show("WideMenu");
        // Closing right after Show, before any frames run, interrupts the slide.
        Click("WideMenu/Close");
        InputLines.RunFrames(0.5f);
        InputLines.Show("WideMenu");
        InputLines.RunFrames(0.5f);
        Assert.Equal(0f, panel.localPosition.y, 1);
    }
}
