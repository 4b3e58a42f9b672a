/*
 * Builds the Map scene in code. It creates a main camera with an inactive black camera under it,
 * and a 1024 by 768 HUD canvas. It adds a MapController wired to that canvas, the MapUI child and
 * the black camera, and a MenuManager given four map menus followed by EventMenus.MapMenus. Build
 * also refills the panels table with five debug panel templates keyed by class, and calls
 * SceneObjects.Activate last. ShowPanel, which InputLines.Show calls for classes that are not
 * CommonMenu, copies a registered template under MapController.Instance's CanvasHUD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneObjects;

/// <summary>
/// The "Map" scene: the camera, the HUD canvas with the MapController and the MenuManager holding the
/// shop, box, wide and PvP menus, and the debug panels that `show` opens over the map.
/// </summary>
public static class MapScene
{
    /// <summary>
    /// Maps each debug panel class to its template. Build clears and refills it and ShowPanel only
    /// reads it, so it stays empty until Build has run.
    /// </summary>
    private static readonly Dictionary<Type, GameObject> panels = new Dictionary<Type, GameObject>();

    public static void Build()
    {
        // The camera is tagged MainCamera. BlackCamera is its child, starts inactive and is handed
        // to MapController below.
        var camera = SceneObjects.Create("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        var blackCamera = SceneObjects.Create("BlackCamera", camera.transform, typeof(Camera));
        blackCamera.SetActive(false);

        var canvas = SceneObjects.Create("CanvasHUD", null, typeof(RectTransform), typeof(Canvas));
        // The HUD canvas is 1024 by 768, and the shop scroll below uses the same 1024 width.
        Rect(canvas, 1024, 768);
        var mapUI = SceneObjects.Create("MapUI", canvas.transform, typeof(RectTransform));

        // MapController gets three fields: the HUD's Canvas component, the MapUI GameObject itself
        // rather than a component, and the black Camera.
        var map = SceneObjects.Create("Map", null, typeof(MapController));
        SerializedFields.Set(map.GetComponent<MapController>(), "canvasHUD", canvas.GetComponent<Canvas>());
        SerializedFields.Set(map.GetComponent<MapController>(), "mapUI", mapUI);
        SerializedFields.Set(map.GetComponent<MapController>(), "blackCamera", blackCamera.GetComponent<Camera>());

        var menus = SceneObjects.Create("Menus", canvas.transform, typeof(RectTransform));
        // FlyingMoney lives under Menus with one blank icon per currency, and MenuManager receives
        // it.
        var flyingMoney = SceneObjects.Create("FlyingMoney", menus.transform, typeof(FlyingMoney)).GetComponent<FlyingMoney>();
        SerializedFields.Set(flyingMoney, "currencyIcons", MoneyIcons());
        var menuManager = menus.AddComponent<MenuManager>();
        SerializedFields.Set(menuManager, "flyingMoney", flyingMoney);
        // menuPrefabs ends up with seven menus: the four built here, then the event screen, its
        // reward popup and its welcome screen, in that order.
        SerializedFields.Set(menuManager, "menuPrefabs", new CommonMenu[]
        {
            ShopMenu(), OpenMenu(), WideMenuPrefab(), PvpMenu()
        }.Concat(EventMenus.MapMenus()).ToArray());

        // Clearing first drops templates from an earlier Build, so ShowPanel serves only those of
        // the latest one.
        panels.Clear();
        Register(CurrencyPanel());
        Register(DiscountsPanel());
        Register(LocalTimePanel());
        Register(RewardsPanel());
        Register(UpgradeUnitsPanel());

        // Runs after every object, menu and panel has been created and wired.
        SceneObjects.Activate();
    }

    /// <summary>
    /// Opens the scene's debug panel of that class over the map; false when the scene has none.
    /// </summary>
    public static bool ShowPanel(Type panelType)
    {
        GameObject prefab;
        // Returns false when no MapController instance exists or the class was never registered;
        // InputLines.Show then logs that it is not in this scene.
        if (MapController.Instance == null || !panels.TryGetValue(panelType, out prefab))
            return false;

        // Each call makes a new copy under the HUD canvas, so showing the same panel twice leaves
        // two copies.
        var panel = UnityEngine.Object.Instantiate(prefab, MapController.Instance.CanvasHUD.transform, false);
        // Renaming the copy to the class name, such as DebugMenuCurrency, gives click paths a
        // fixed name to find it by.
        panel.name = panelType.Name;
        return true;
    }

    private static void Register(Component panel)
    {
        // Keys by the panel's runtime class, so a second panel of the same class replaces the
        // first.
        panels[panel.GetType()] = panel.gameObject;
    }

    public static List<Sprite> MoneyIcons()
    {
        // Makes one blank sprite per MoneyManager.AllCurrencies entry, in that order, each named
        // after its currency.
        return MoneyManager.AllCurrencies.Select(c => Sprite.Blank(c.ToString(), 0.5f, 0.5f)).ToList();
    }

    private static CommonMenu ShopMenu()
    {
        // The shop root's CanvasGroup becomes canvasGroup. Its Scroll is 1024 by 700 and scrolls a
        // Content layout group that is 3000 high.
        var menu = Prefab<AssistantPackShopMenu>("AssistantPackShopMenu", typeof(CanvasGroup));
        var scroll = UIChild(menu, "Scroll", typeof(ScrollRect));
        Rect(scroll, 1024, 700);
        var content = UIChild(scroll, "Content", typeof(VerticalLayoutGroup));
        Rect(content, 1024, 3000);
        // The Content is set as the ScrollRect's content, and its layout group also becomes
        // scrollGroup.
        scroll.GetComponent<ScrollRect>().content = (RectTransform)content.transform;

        var fade = UIChild(menu, "CraftRewardFade", typeof(RawImage));
        Set(menu, "caption", Label(menu, "Caption", ""));
        Set(menu, "panelPrefab", CardPrefab());
        // Fills three numbered sprite lists: two box images, three gold images and two valuepack
        // images.
        Set(menu, "imagesBoxes", Sprites("box", 2));
        Set(menu, "goldImages", Sprites("gold", 3));
        Set(menu, "valuePackImages", Sprites("valuepack", 2));
        Set(menu, "contentList", ContentList());
        Set(menu, "scrollRect", scroll.GetComponent<ScrollRect>());
        Set(menu, "scrollGroup", content.GetComponent<VerticalLayoutGroup>());
        Set(menu, "contentHideBeforeStart", 0.2f);
        Set(menu, "contentHideTimeHide", 0.3f);
        Set(menu, "prefabShopMenuSection", SectionPrefab());
        // The content holder template is a RectMask2DManual root with a CanvasGroup, a vertical
        // layout and a layout element, passed as its RectTransform.
        Set(menu, "prefabContentHolder", (RectTransform)Prefab<RectMask2DManual>("ContentHolder",
            typeof(RectTransform), typeof(CanvasGroup), typeof(VerticalLayoutGroup), typeof(LayoutElement)).transform);
        Set(menu, "prefabTraderContent", TraderPrefab());
        Set(menu, "prefabOpenCasesSection", OpenCasesPrefab());
        Set(menu, "craftRewardFade", fade.GetComponent<RawImage>());
        Set(menu, "fullscreenCloseButton", Button(menu, "Close"));
        Set(menu, "canvasGroup", menu.GetComponent<CanvasGroup>());
        return menu;
    }

    /// <summary>
    /// Builds a card template with an Image, an empty Amount label and a Buy button.
    /// </summary>
    private static QuestRewardCard CardPrefab()
    {
        var card = Prefab<QuestRewardCard>("Card", typeof(RectTransform));
        Set(card, "image", UIChild(card, "Image", typeof(Image)).GetComponent<Image>());
        Set(card, "amount", Label(card, "Amount", ""));
        Set(card, "buyButton", Button(card, "Buy"));
        return card;
    }

    private static ShopMenuSection SectionPrefab()
    {
        var section = Prefab<ShopMenuSection>("Section", typeof(RectTransform));
        Set(section, "title", Label(section, "Title", ""));
        Set(section, "groupPanels", UIChild(section, "Panels", typeof(VerticalLayoutGroup)).GetComponent<VerticalLayoutGroup>());
        return section;
    }

    /// <summary>
    /// Builds a trader template whose SellMenu child starts inactive and is wired beside the Sell
    /// button.
    /// </summary>
    private static TraderContent TraderPrefab()
    {
        var trader = Prefab<TraderContent>("Trader", typeof(RectTransform));
        var sellMenu = UIChild(trader, "SellMenu", typeof(RectTransform));
        sellMenu.SetActive(false);
        Set(trader, "sellMenu", sellMenu);
        Set(trader, "openSellMenuButton", Button(trader, "Sell"));
        return trader;
    }

    private static OpenCasesSection OpenCasesPrefab()
    {
        var section = Prefab<OpenCasesSection>("OpenCases", typeof(RectTransform));
        // Adds one slot per Shop.Box value, in enum order. A value X gets an OpenX button, an
        // ImageX image and a CountX label reading 0.
        var slots = new List<OpenCasesSection.BoxSlot>();
        foreach (Shop.Box box in Enum.GetValues(typeof(Shop.Box)))
        {
            slots.Add(new OpenCasesSection.BoxSlot
            {
                Box = box,
                OpenButton = Button(section, "Open" + box),
                Image = UIChild(section, "Image" + box, typeof(Image)).GetComponent<Image>(),
                Count = Label(section, "Count" + box, "0")
            });
        }
        Set(section, "slots", slots);
        return section;
    }

    /// <summary>
    /// Builds one offer template per AssistantPackShopContent.ContentType except none, named Offer_
    /// plus the value. Each template stores the same type that its list entry records.
    /// </summary>
    private static List<AssistantPackShopContent.ShopContent_relation> ContentList()
    {
        var list = new List<AssistantPackShopContent.ShopContent_relation>();
        foreach (AssistantPackShopContent.ContentType type in Enum.GetValues(typeof(AssistantPackShopContent.ContentType)))
        {
            if (type == AssistantPackShopContent.ContentType.none)
                continue;

            var content = Prefab<AssistantPackShopContent>("Offer_" + type, typeof(RectTransform));
            Set(content, "contentType", type);
            Set(content, "discountText", Label(content, "Discount", ""));
            Set(content, "timeLeftText", Label(content, "TimeLeft", ""));
            Set(content, "buyButton", Button(content, "Buy"));
            list.Add(new AssistantPackShopContent.ShopContent_relation { ContentType = type, Content = content });
        }
        return list;
    }

    private static CommonMenu OpenMenu()
    {
        var menu = Prefab<AssistantPackOpenMenu>("AssistantPackOpenMenu", typeof(RectTransform));
        Set(menu, "title", Label(menu, "Title", ""));
        Set(menu, "contents", Label(menu, "Contents", ""));
        Set(menu, "buttonOk", Button(menu, "Ok"));
        return menu;
    }

    /// <summary>
    /// Builds a Panel as movablePart, a Fade overlay that starts inactive, and a Close button.
    /// </summary>
    private static CommonMenu WideMenuPrefab()
    {
        var menu = Prefab<WideMenu>("WideMenu", typeof(RectTransform));
        Set(menu, "movablePart", (RectTransform)UIChild(menu, "Panel", typeof(RectTransform)).transform);
        var fade = UIChild(menu, "Fade", typeof(RawImage));
        fade.SetActive(false);
        Set(menu, "fadeImage", fade.GetComponent<RawImage>());
        Set(menu, "buttonClose", Button(menu, "Close"));
        return menu;
    }

    /// <summary>
    /// The PvP menu gets only its Close button here.
    /// </summary>
    private static CommonMenu PvpMenu()
    {
        var menu = Prefab<PVPMenu>("PVPMenu", typeof(RectTransform));
        Set(menu, "buttonClose", Button(menu, "Close"));
        return menu;
    }

    /// <summary>
    /// Builds a currency debug panel with four buttons, two empty labels and an icon image.
    /// </summary>
    private static Component CurrencyPanel()
    {
        var panel = Prefab<DebugMenuCurrency>("DebugMenuCurrency", typeof(RectTransform));
        Set(panel, "currencyRemove", Button(panel, "Remove"));
        Set(panel, "currencyAdd", Button(panel, "Add"));
        Set(panel, "currencyAddMany", Button(panel, "AddMany"));
        Set(panel, "currencySwitch", Button(panel, "Switch"));
        Set(panel, "currencySwitchLabel", Label(panel, "Currency", ""));
        Set(panel, "currencyCount", Label(panel, "Count", ""));
        Set(panel, "currencyImage", UIChild(panel, "Icon", typeof(Image)).GetComponent<Image>());
        return panel;
    }

    /// <summary>
    /// The Log child serves as both the scroll's content and the panel's logZone.
    /// </summary>
    private static Component DiscountsPanel()
    {
        var panel = Prefab<DebugMenuDiscounts>("DebugMenuDiscounts", typeof(RectTransform));
        var scroll = UIChild(panel, "Scroll", typeof(ScrollRect));
        var logZone = UIChild(scroll, "Log", typeof(RectTransform));
        scroll.GetComponent<ScrollRect>().content = (RectTransform)logZone.transform;
        Set(panel, "time", Label(panel, "Time", ""));
        Set(panel, "timeleft", Label(panel, "TimeLeft", ""));
        Set(panel, "discount", Label(panel, "Discount", "Discount:"));
        Set(panel, "logZone", (RectTransform)logZone.transform);
        Set(panel, "scroll", scroll.GetComponent<ScrollRect>());
        Set(panel, "close", Button(panel, "Close"));
        Set(panel, "process", Button(panel, "Process"));
        // Makes one button per string, named Add plus the string, with a Label child showing it;
        // for example Add60 is labelled 60. The list keeps that order.
        Set(panel, "timeControllButtons", new[] { "60", "3600", "86400" }.Select(s => Button(panel, "Add" + s, s)).ToList());
        // Creates a Font named logs for logsFont.
        Set(panel, "logsFont", new Font("logs"));
        Set(panel, "printCurrent", Button(panel, "Print"));
        Set(panel, "btnSkip", Button(panel, "Skip"));
        return panel;
    }

    /// <summary>
    /// Every label and button child here is named after the field it fills.
    /// </summary>
    private static Component LocalTimePanel()
    {
        var panel = Prefab<DebugMenuLocalTime>("DebugMenuLocalTime", typeof(RectTransform));
        foreach (var label in new[] { "labelActive", "labelTimeNtp", "labelTimeLocal", "labelOffset" })
            Set(panel, label, Label(panel, label, ""));
        foreach (var button in new[] { "addHour", "removeHour", "addOffset", "removeOffset", "buttonActivate", "addMin", "removeMin" })
            Set(panel, button, Button(panel, button));
        return panel;
    }

    private static Component RewardsPanel()
    {
        var panel = Prefab<DebugMenuRewards>("DebugMenuRewards", typeof(RectTransform));
        var scroll = UIChild(panel, "Scroll", typeof(ScrollRect));
        var content = UIChild(scroll, "Content", typeof(VerticalLayoutGroup));
        scroll.GetComponent<ScrollRect>().content = (RectTransform)content.transform;

        // The row's chest is a bare object from Prefabs.Create with a RectTransform, Image and
        // Button added one by one, plus an empty Label child. ChestPlace takes its Button as
        // chestPrefab, and the row takes ChestPlace as chestPlacePrefab.
        var row = Prefab<DebugMenuRewardsPanel>("Row", typeof(RectTransform));
        Set(row, "input", UIChild(row, "Input", typeof(Image), typeof(InputField)).GetComponent<InputField>());
        Set(row, "buttonPlus", Button(row, "Plus"));
        Set(row, "buttonMinus", Button(row, "Minus"));
        var chestPlace = Prefab<ChestPlace>("ChestPlace", typeof(RectTransform));
        var chest = Prefabs.Create("Chest");
        chest.AddComponent<RectTransform>();
        chest.AddComponent<Image>();
        var chestButton = chest.AddComponent<Button>();
        Label(chestButton, "Label", "");
        Set(chestPlace, "chestPrefab", chestButton);
        Set(row, "chestPlacePrefab", chestPlace);

        // The panel gets the row template, the Content's RectTransform as content, and a
        // NoManualOpen toggle as toggleHidding.
        Set(panel, "panelPrefab", row);
        Set(panel, "content", (RectTransform)content.transform);
        Set(panel, "buttonAdd", Button(panel, "Add"));
        Set(panel, "buttonClose", Button(panel, "Close"));
        Set(panel, "scroll", scroll.GetComponent<ScrollRect>());
        Set(panel, "toggleHidding", UIChild(panel, "NoManualOpen", typeof(Toggle)).GetComponent<Toggle>());
        return panel;
    }

    private static Component UpgradeUnitsPanel()
    {
        var panel = Prefab<DebugMenuUpgradeUnits>("DebugMenuUpgradeUnits", typeof(RectTransform));
        var scroll = UIChild(panel, "Scroll", typeof(ScrollRect));
        var content = UIChild(scroll, "Content", typeof(VerticalLayoutGroup));
        scroll.GetComponent<ScrollRect>().content = (RectTransform)content.transform;

        var row = Prefab<DebugMenuUnitsPanel>("Row", typeof(RectTransform));
        Set(row, "unitImage", UIChild(row, "Image", typeof(Image)).GetComponent<Image>());
        Set(row, "unitName", Label(row, "Name", ""));
        Set(row, "unitLvl", Label(row, "Level", ""));
        Set(row, "upgradeButton", Button(row, "Upgrade"));
        Set(row, "resetButton", Button(row, "Reset"));
        // Each holder gets one blank sprite per CreatureTemplate.CreatureType name with the
        // prefix, in enum order: h_ names go to unitsHolder and item_ names go to itemsHolder.
        Set(row, "unitsHolder", Holder(Enum.GetNames(typeof(CreatureTemplate.CreatureType)).Where(n => n.StartsWith("h_"))));
        Set(row, "itemsHolder", Holder(Enum.GetNames(typeof(CreatureTemplate.CreatureType)).Where(n => n.StartsWith("item_"))));

        Set(panel, "panelPrefab", row);
        Set(panel, "scroll", scroll.GetComponent<ScrollRect>());
        Set(panel, "bonus", Label(panel, "Bonus", ""));
        Set(panel, "buttonClose", Button(panel, "Close"));
        // button0 and buttinAdd1 to buttinAdd3 receive children named Bonus0 to Bonus3.
        Set(panel, "button0", Button(panel, "Bonus0"));
        Set(panel, "buttinAdd1", Button(panel, "Bonus1"));
        Set(panel, "buttinAdd2", Button(panel, "Bonus2"));
        Set(panel, "buttinAdd3", Button(panel, "Bonus3"));
        Set(panel, "upgradeAll", Button(panel, "UpgradeAll"));
        return panel;
    }

    private static SpriteHolder Holder(IEnumerable<string> names)
    {
        // Creates a SpriteHolder instance whose sprites list holds one blank sprite per name.
        var holder = ScriptableObject.CreateInstance<SpriteHolder>();
        SerializedFields.Set(holder, "sprites", names.Select(n => Sprite.Blank(n, 1f, 1f)).ToList());
        return holder;
    }

    private static List<Sprite> Sprites(string name, int count)
    {
        // The range starts at 1, so Sprites("box", 2) yields box1 and box2.
        return Enumerable.Range(1, count).Select(i => Sprite.Blank(name + i, 1f, 1f)).ToList();
    }

    /// <summary>
    /// Sets the text on the engine's Text before adding TextV2, and returns the TextV2.
    /// </summary>
    private static TextV2 Label(Component parent, string name, string text)
    {
        var label = UIChild(parent, name, typeof(Text));
        label.GetComponent<Text>().text = text;
        return label.AddComponent<TextV2>();
    }

    /// <summary>
    /// With a label, the button gets a Label child reading it; without one it carries only its
    /// Image and Button.
    /// </summary>
    private static Button Button(Component parent, string name, string label = null)
    {
        var button = UIChild(parent, name, typeof(Image), typeof(Button));
        if (label != null)
            Label(button.transform, "Label", label);
        return button.GetComponent<Button>();
    }

    /// <summary>
    /// Sets only sizeDelta. go must carry a RectTransform, or the cast throws.
    /// </summary>
    private static void Rect(GameObject go, float width, float height)
    {
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
    }

    /// <summary>
    /// Unlike EventMenus' Set, this takes only Components, which is why Holder calls
    /// SerializedFields.Set directly for its SpriteHolder.
    /// </summary>
    private static void Set(Component target, string field, object value)
    {
        SerializedFields.Set(target, field, value);
    }
}
