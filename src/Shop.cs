/*
 * Singleton holding the shop state kept in the server part: the bundle and value pack on show,
 * bundles bought, unopened boxes, the value pack rotation and the last purchase time. Purchases go
 * through StoreService.Purchase, and only when its callback reports payment is the reward resolved
 * and given. Bundle, box and category data are looked up by enum name. Offers on show are cleared
 * when the discounts manager reports no current discount or value pack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Billing;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;

/// <summary>
/// The shop's state: the offers on show, bundles bought, unopened boxes, and purchases through the
/// store. Products, bundles and box contents come from data/shop.json.
/// </summary>
public class Shop : ISaveable
{
    private static Shop instance = new Shop();
    public static Shop Instance { get { return instance; } }

    /// <summary>
    /// Raised after a paid bundle's reward has been given; the unit list is always empty here.
    /// </summary>
    public event Action<ShopBundleType, List<CreatureTemplate.CreatureType>> ShopBundleBought = (bundle, units) => { };

    private List<ShopBundleType> boughtBundles = new List<ShopBundleType>();
    private Dictionary<Box, int> unopenedPacks = new Dictionary<Box, int>();
    /// <summary>
    /// -1 means no value pack has been shown yet, so the first ActivateValuePack picks index 0.
    /// </summary>
    private int valuePackIndex = -1;

    private Shop()
    {
        // Both pack lists are read once, when the singleton is built, and give BuyPack its product
        // ids and reward texts.
        CoinPacksForCurrency = new ShopUtils.ShopPacks(ShopUtils.Data("PremPacks"));
        LegendaryBoxesForIAP = new ShopUtils.ShopPacks(ShopUtils.Data("LegendaryBoxes"));
        LastPurchaseDateTime = DateTime.MinValue;

        // An offer leaves the shop when its discount ends.
        DiscountsManager.Instance.DiscountChanged += OnDiscountChanged;
    }

    public ShopBundleType ActiveShopBundle { get; private set; }
    public ShopBundleType ActiveValuePack { get; private set; }
    public ShopUtils.ShopPacks CoinPacksForCurrency { get; private set; }
    public ShopUtils.ShopPacks LegendaryBoxesForIAP { get; private set; }
    public DateTime LastPurchaseDateTime { get; private set; }
    public bool IsViewedByShopButton { get; private set; }

    /// <summary>
    /// True while an offer started since the shop was last looked at.
    /// </summary>
    public bool HasNewContent { get; private set; }

    public bool HasUnopenedAssistantPacks
    {
        get { return unopenedPacks.Values.Any(count => count > 0); }
    }

    public static ShopBundleCategory GetShopBundleCategory(ShopBundleType bundle)
    {
        if (bundle == ShopBundleType.None)
            return ShopBundleCategory.None;
        // The bundle's "Category" text must equal a ShopBundleCategory name, or Enum.Parse throws.
        return (ShopBundleCategory)Enum.Parse(typeof(ShopBundleCategory), (string)BundleData(bundle)["Category"]);
    }

    private static JToken BundleData(ShopBundleType bundle)
    {
        return ShopUtils.Data("Bundles")[bundle.ToString()];
    }

    public void ActivateBundle(ShopBundleType bundle)
    {
        ActiveShopBundle = bundle;
        HasNewContent = true;
    }

    /// <summary>
    /// Shows the next value pack of the data's list, in turn.
    /// </summary>
    public void ActivateValuePack()
    {
        // Value packs are taken in enum declaration order; with ValuePack1 and ValuePack2 in the
        // category, the index goes from -1 to 0 (ValuePack1), then 1, then back to 0. If no bundle
        // has the category, the modulo by zero throws.
        var packs = Enum.GetValues(typeof(ShopBundleType)).Cast<ShopBundleType>()
            .Where(b => GetShopBundleCategory(b) == ShopBundleCategory.RandomValuePack).ToList();
        valuePackIndex = (valuePackIndex + 1) % packs.Count;
        ActiveValuePack = packs[valuePackIndex];
        HasNewContent = true;
    }

    public bool IsShopBundleBought(ShopBundleType bundle)
    {
        return boughtBundles.Contains(bundle);
    }

    public int GetUnopenedAssistantPacksCount(Box box)
    {
        int count;
        return unopenedPacks.TryGetValue(box, out count) ? count : 0;
    }

    public void AddAssistantPacks(Box box, int count)
    {
        // A box not yet in the table counts from 0.
        unopenedPacks[box] = GetUnopenedAssistantPacksCount(box) + count;
    }

    /// <summary>
    /// Opens one owned box: rolls its contents, gives them and returns them.
    /// </summary>
    public QuestReward OpenAssistantPack(Box box)
    {
        if (GetUnopenedAssistantPacksCount(box) == 0)
            throw new InvalidOperationException("No unopened " + box);

        // The count drops before the reward is rolled, so a failure in parsing or resolving still
        // uses up the box.
        unopenedPacks[box]--;
        var reward = QuestReward.Parse((string)ShopUtils.Data("PackRewards")[box.ToString()]);
        // LegBox rolls on its own seed; the other boxes share one.
        reward.Resolve(box == Box.LegBox ? DropManager.RandomSeed.LegBoxRewards : DropManager.RandomSeed.PackRewards, null);
        reward.Give();
        return reward;
    }

    public void MarkAsViewedByShopButton()
    {
        IsViewedByShopButton = true;
    }

    public void ShopContentViewed()
    {
        HasNewContent = false;
    }

    /// <summary>
    /// Buys a bundle through the store; on payment gives its reward and raises ShopBundleBought.
    /// </summary>
    public void BuyBundle(ShopBundleType bundle)
    {
        var data = BundleData(bundle);
        // The purchase finishes in the callback; an unpaid result leaves all state unchanged.
        StoreService.Instance.Purchase((string)data["Product"], paid =>
        {
            if (!paid)
                return;

            GiveBought(QuestReward.Parse((string)data["Reward"]));
            // A bought value pack leaves the shop and can come round again; other bundles are
            // recorded for IsShopBundleBought.
            if (GetShopBundleCategory(bundle) == ShopBundleCategory.RandomValuePack)
                ActiveValuePack = ShopBundleType.None;
            else
                boughtBundles.Add(bundle);

            // Bundles here give rewards only, no units.
            ShopBundleBought(bundle, new List<CreatureTemplate.CreatureType>());
        });
    }

    /// <summary>
    /// Buys one pack of a pack list through the store; on payment gives its reward.
    /// </summary>
    public void BuyPack(ShopUtils.ShopPacks packs, int index)
    {
        // index is kept by the callback, and the reward text is parsed again on payment.
        StoreService.Instance.Purchase(packs.GetProductId(index), paid =>
        {
            if (paid)
                GiveBought(packs.GetRewardByIndex(index));
        });
    }

    private void GiveBought(QuestReward reward)
    {
        // The time comes from the discounts manager's clock.
        LastPurchaseDateTime = DiscountsManager.Instance.Now;
        // Every bought reward rolls on the Common seed, unlike opened boxes.
        reward.Resolve(DropManager.RandomSeed.Common, null);
        reward.Give();
    }

    private void OnDiscountChanged()
    {
        // Only clears offers; new ones come through ActivateBundle or ActivateValuePack.
        if (DiscountsManager.Instance.CurrentDiscount == null)
            ActiveShopBundle = ShopBundleType.None;
        if (DiscountsManager.Instance.CurrentValuePack == null)
            ActiveValuePack = ShopBundleType.None;
    }

    public void CleanupBeforeOnLoad()
    {
        // The same defaults OnLoad uses for keys the save lacks.
        ActiveShopBundle = ShopBundleType.None;
        ActiveValuePack = ShopBundleType.None;
        boughtBundles = new List<ShopBundleType>();
        unopenedPacks = new Dictionary<Box, int>();
        valuePackIndex = -1;
        LastPurchaseDateTime = DateTime.MinValue;
        IsViewedByShopButton = false;
        HasNewContent = false;
    }

    public void OnLoad(ILoader loaderLocal, ILoader loaderServer)
    {
        // Bundles are saved by enum name; a name the enum lacks makes Enum.Parse throw.
        ActiveShopBundle = (ShopBundleType)Enum.Parse(typeof(ShopBundleType), loaderServer.LoadItem("Shop.ActiveShopBundle", "None"));
        ActiveValuePack = (ShopBundleType)Enum.Parse(typeof(ShopBundleType), loaderServer.LoadItem("Shop.ActiveValuePack", "None"));
        // The array's name strings convert back to enum values through Json.NET.
        boughtBundles = loaderServer.LoadItem("Shop.BoughtBundles", new JArray()).ToObject<List<ShopBundleType>>();
        unopenedPacks = loaderServer.LoadItem("Shop.UnopenedPacks", new JObject()).ToObject<Dictionary<Box, int>>();
        valuePackIndex = loaderServer.LoadItem("Shop.ValuePackIndex", -1);
        LastPurchaseDateTime = loaderServer.LoadItem("Shop.LastPurchaseDateTime", DateTime.MinValue);
        IsViewedByShopButton = loaderServer.LoadItem("Shop.IsViewedByShopButton", false);
        HasNewContent = loaderServer.LoadItem("Shop.HasNewContent", false);
    }

    public void OnSave(ISaver saverLocal, ISaver saverServer)
    {
        // Everything goes to the server part; the shop writes nothing locally.
        saverServer.SaveItem("Shop.ActiveShopBundle", ActiveShopBundle.ToString());
        saverServer.SaveItem("Shop.ActiveValuePack", ActiveValuePack.ToString());
        saverServer.SaveItem("Shop.BoughtBundles", new JArray(boughtBundles.Select(b => b.ToString())));
        saverServer.SaveItem("Shop.UnopenedPacks", JObject.FromObject(unopenedPacks));
        saverServer.SaveItem("Shop.ValuePackIndex", valuePackIndex);
        saverServer.SaveItem("Shop.LastPurchaseDateTime", LastPurchaseDateTime);
        saverServer.SaveItem("Shop.IsViewedByShopButton", IsViewedByShopButton);
        saverServer.SaveItem("Shop.HasNewContent", HasNewContent);
    }

    /// <summary>
    /// The names key the box contents in "PackRewards" and the saved unopened counts, so renaming
    /// one breaks both.
    /// </summary>
    public enum Box
    {
        Shop_Box1,
        Shop_Box2,
        LegBox
    }

    /// <summary>
    /// The names key the "Bundles" data and the saved state; None has no data and maps to category
    /// None.
    /// </summary>
    public enum ShopBundleType
    {
        None,
        Starter,
        Swat,
        Circus,
        Specops,
        Heist,
        CoinsBundle1,
        CoinsBundle2,
        PremBundle1,
        PremBundle2,
        ValuePack1,
        ValuePack2
    }

    /// <summary>
    /// The names must match the "Category" texts in the bundle data.
    /// </summary>
    public enum ShopBundleCategory
    {
        None,
        Unique,
        RandomCoinsBundle,
        RandomPremBundle,
        RandomValuePack
    }
}
