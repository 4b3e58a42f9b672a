/*
 * Builds the weekly event's menus and the battle zombies counter in code, with blank art. Each
 * builder makes a root with Prefab and adds children with UIChild, Label and Button. It then
 * passes each child to SerializedFields.Set under the field name that the game class reads.
 * MapMenus returns the event screen, its reward popup and its welcome screen, which MapScene
 * appends to its MenuManager's menu list. BattleMenus returns only the end-of-battle menu, and
 * both build new objects on every call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static SceneObjects;

/// <summary>
/// The weekly event's menus as prefabs with blank art, and the battle HUD's zombies counter, for the
/// scene builders that hold them.
/// </summary>
public static class EventMenus
{
    /// <summary>
    /// The event screen with its leaderboard, waiting indicator and Xmas progress head, the place
    /// reward popup and the welcome screen.
    /// </summary>
    public static CommonMenu[] MapMenus()
    {
        return new CommonMenu[] { EventMenu(), RewardMenu(), WelcomeScreen() };
    }

    /// <summary>
    /// Returns a one-element array that holds only the end-of-battle menu.
    /// </summary>
    public static CommonMenu[] BattleMenus()
    {
        return new CommonMenu[] { EndBattleMenu() };
    }

    /// <summary>
    /// A scene object under the HUD, hidden until GameController shows it in an event battle.
    /// </summary>
    public static ZombiesCounter CreateZombiesCounter(Transform hud)
    {
        // The counter root starts inactive. Its Count child carries the engine's Text with a
        // TextV2 added on top, and counterText receives that TextV2.
        var counter = SceneObjects.Create("ZombiesCounter", hud, typeof(RectTransform));
        counter.SetActive(false);
        var text = SceneObjects.Create("Count", counter.transform, typeof(RectTransform), typeof(Text)).AddComponent<TextV2>();
        var zombiesCounter = counter.AddComponent<ZombiesCounter>();
        SerializedFields.Set(zombiesCounter, "counterText", text);
        return zombiesCounter;
    }

    private static CommonMenu EventMenu()
    {
        // The menu root's Panel child becomes movablePart, and its Fade overlay starts inactive.
        var menu = Prefab<WeeklyEventMenu>("WeeklyEventMenu", typeof(RectTransform));
        var panel = UIChild(menu, "Panel", typeof(RectTransform));
        var fade = UIChild(menu, "Fade", typeof(RawImage));
        fade.SetActive(false);
        Set(menu, "movablePart", (RectTransform)panel.transform);
        Set(menu, "fadeImage", fade.GetComponent<RawImage>());
        // The Close button sits on the root, outside the panel, while the title, timer and Play
        // button sit inside the panel.
        Set(menu, "buttonClose", Button(menu, "Close"));
        Set(menu, "titleText", Label(panel, "Title"));
        Set(menu, "timerText", Label(panel, "Timer"));
        Set(menu, "buttonPlay", Button(panel, "Play"));

        // The leaderboard's controller is resolved by name through GameType. It gets two row
        // templates, the Rows layout group and a fixed row for the player.
        var list = UIChild(panel, "Leaderboard", typeof(RectTransform));
        var panels = list.AddComponent(GameType("WeeklyEventMenuPanelsController"));
        // Row("Row") is handed over as a template and is not parented, unlike the Me row below.
        Set(panels, "prefabPanel", Row("Row"));
        Set(panels, "prefabRewardPanel", RewardRow());
        Set(panels, "panelsGroup", UIChild(list, "Rows", typeof(VerticalLayoutGroup)).GetComponent<VerticalLayoutGroup>());
        var me = Row("Me");
        // Me is moved under the leaderboard object, beside Rows, so it is part of this menu rather
        // than a separate template.
        me.transform.SetParent(list.transform, false);
        Set(panels, "panelMe", me);

        // The waiting indicator gets a spinner Animator whose controller holds two clips named
        // Idle and Green, plus a FadeFg overlay that starts inactive.
        var waiting = UIChild(panel, "Waiting", typeof(RectTransform));
        var indicator = waiting.AddComponent(GameType("WeeklyEventWaitingIndicatorController"));
        var animator = UIChild(waiting, "Spinner", typeof(Image)).AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController(new[] { new AnimationClip("Idle", 1f), new AnimationClip("Green", 1f) });
        var fadeFg = UIChild(waiting, "FadeFg", typeof(RawImage));
        fadeFg.SetActive(false);
        Set(indicator, "animator", animator);
        Set(indicator, "fadeFg", fadeFg.GetComponent<RawImage>());

        // The Xmas head starts inactive and is set as the menu's xmasHead after its six fields are
        // filled.
        var xmas = UIChild(panel, "XmasHead", typeof(RectTransform));
        xmas.SetActive(false);
        var head = xmas.AddComponent<WeeklyEventMenuXmasHead>();
        Set(head, "titleText", Label(xmas, "Title"));
        Set(head, "personalGoalText", Label(xmas, "Goal"));
        Set(head, "barFiller", (RectTransform)UIChild(xmas, "BarFiller", typeof(Image)).transform);
        Set(head, "diagonalLines", UIChild(xmas, "Lines", typeof(Image)).GetComponent<Image>());
        Set(head, "boxCounter", Label(xmas, "Boxes"));
        Set(head, "icon", UIChild(xmas, "Icon", typeof(Image)).GetComponent<Image>());
        Set(menu, "xmasHead", head);
        return menu;
    }

    /// <summary>
    /// Builds a leaderboard row template. Each text child is named after its field, so positionText
    /// gets a child named positionText, and the MeMark image starts inactive.
    /// </summary>
    private static WeeklyEventPanel Row(string name)
    {
        var row = Prefab<WeeklyEventPanel>(name, typeof(RectTransform));
        foreach (string field in new[] { "positionText", "deckText", "nickText", "bestText", "totalText" })
            Set(row, field, Label(row, field));
        var mark = UIChild(row, "MeMark", typeof(Image));
        mark.SetActive(false);
        Set(row, "meMark", mark);
        return row;
    }

    /// <summary>
    /// Builds a reward-range row: a Positions label plus a RewardPanel child that SetRewardPanel
    /// fills.
    /// </summary>
    private static WeeklyEventRewardPanel RewardRow()
    {
        var row = Prefab<WeeklyEventRewardPanel>("RewardRow", typeof(RectTransform));
        Set(row, "positionsText", Label(row, "Positions"));
        var reward = UIChild(row, "Reward", typeof(RectTransform)).AddComponent<RewardPanel>();
        SetRewardPanel(reward);
        Set(row, "rewardPanel", reward);
        return row;
    }

    /// <summary>
    /// The reward panel here is built as its own template and reached through a PrefabInstance on
    /// RewardPanelPlace. RewardRow and EndBattleMenu instead add the panel in place as a child.
    /// </summary>
    private static CommonMenu RewardMenu()
    {
        var menu = Prefab<WeeklyEventRewardMenu>("WeeklyEventRewardMenu", typeof(RectTransform));
        var rewardPrefab = Prefab<RewardPanel>("RewardPanel", typeof(RectTransform));
        SetRewardPanel(rewardPrefab);
        var place = UIChild(menu, "RewardPanelPlace", typeof(RectTransform));
        var instance = place.AddComponent<PrefabInstance>();
        Set(instance, "prefab", rewardPrefab.gameObject);
        Set(menu, "rewardPanelInstance", instance);
        Set(menu, "rewardPanelPlace", (RectTransform)place.transform);
        Set(menu, "buttonOk", Button(menu, "Ok"));
        // Each of these five labels is named after the field it fills.
        foreach (string field in new[] { "killedZombiesText", "eventCompletedText", "congratulationsText", "yourRewardText", "buttonOkText" })
            Set(menu, field, Label(menu, field));
        var content = UIChild(menu, "Content", typeof(CanvasGroup));
        Set(menu, "mainContent", content.GetComponent<CanvasGroup>());
        Set(menu, "fade", UIChild(menu, "Fade", typeof(CanvasGroup)).GetComponent<CanvasGroup>());
        Set(menu, "star", UIChild(menu, "Star", typeof(Image)).GetComponent<Image>());
        Set(menu, "divIcon", (RectTransform)UIChild(menu, "DivIcon", typeof(Image)).transform);
        Set(menu, "divPanel", (RectTransform)UIChild(menu, "DivPanel", typeof(Image)).transform);
        return menu;
    }

    private static CommonMenu WelcomeScreen()
    {
        // The root carries its own CanvasGroup, which becomes canvasGroup.
        var menu = Prefab<WeeklyEventWelcomeScreen>("WeeklyEventWelcomeScreen", typeof(RectTransform), typeof(CanvasGroup));
        Set(menu, "canvasGroup", menu.GetComponent<CanvasGroup>());
        Set(menu, "fullscreenCloseButton", Button(menu, "Close"));
        Set(menu, "buttonOk", Button(menu, "Ok"));
        // GoToEvent and text2 start inactive, while the other buttons and labels here start
        // active.
        var goToEvent = Button(menu, "GoToEvent");
        goToEvent.gameObject.SetActive(false);
        Set(menu, "buttonGoToEvent", goToEvent);
        foreach (string field in new[] { "buttonOkText", "title", "eventInfo", "text1", "buttonGoToEventText" })
            Set(menu, field, Label(menu, field));
        var text2 = Label(menu, "text2");
        text2.gameObject.SetActive(false);
        Set(menu, "text2", text2);
        return menu;
    }

    /// <summary>
    /// Builds a Killed label, an in-place RewardPanel child and an Ok button.
    /// </summary>
    private static CommonMenu EndBattleMenu()
    {
        var menu = Prefab<WeeklyEventEndBattleMenu>("WeeklyEventEndBattleMenu", typeof(RectTransform));
        Set(menu, "killedText", Label(menu, "Killed"));
        var reward = UIChild(menu, "Reward", typeof(RectTransform)).AddComponent<RewardPanel>();
        SetRewardPanel(reward);
        Set(menu, "rewardPanel", reward);
        Set(menu, "buttonOk", Button(menu, "Ok"));
        return menu;
    }

    /// <summary>
    /// Gives a RewardPanel an Icon image and Title and Contents labels; RewardRow, RewardMenu's
    /// template and EndBattleMenu all use it.
    /// </summary>
    private static void SetRewardPanel(RewardPanel panel)
    {
        Set(panel, "icon", UIChild(panel, "Icon", typeof(Image)).GetComponent<Image>());
        Set(panel, "title", Label(panel, "Title"));
        Set(panel, "contents", Label(panel, "Contents"));
    }

    /// <summary>
    /// A game class that is internal to the game's assembly.
    /// </summary>
    private static Type GameType(string name)
    {
        // The true argument makes a missing name throw instead of returning null, so a wrong name
        // fails while the menu is built. A plain name matches only a type that has no namespace.
        return typeof(Game).Assembly.GetType(name, true);
    }

    /// <summary>
    /// The Label and Button overloads take a Component or a GameObject, so callers can pass menus,
    /// rows or child objects directly.
    /// </summary>
    private static TextV2 Label(Component parent, string name)
    {
        return Label(parent.gameObject, name);
    }

    private static TextV2 Label(GameObject parent, string name)
    {
        // The child gets the engine's Text, and the TextV2 then added to it is what gets returned.
        return UIChild(parent, name, typeof(Text)).AddComponent<TextV2>();
    }

    private static Button Button(Component parent, string name)
    {
        return Button(parent.gameObject, name);
    }

    private static Button Button(GameObject parent, string name)
    {
        // Returns the Button component of a new child that also carries an Image.
        return UIChild(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>();
    }

    /// <summary>
    /// Field names are plain strings, so the compiler does not check them against the target's
    /// fields.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        SerializedFields.Set(target, field, value);
    }
}
