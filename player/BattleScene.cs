/*
 * Build assembles the battle scene in a fixed order. First ApplyOptions settles
 * GameController.Settings from the command line, then the unit, backdrop and effect assets are
 * registered. Next come the cameras, the HUD canvas with its subtrees, the level and the managers.
 * Last, a GameController object receives every scene object and prefab through named field writes,
 * before SceneObjects.Activate. The zombie spawner prefab is created once and handed to both the
 * controller and the barricade, so both refer to the same prefab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneObjects;

/// <summary>
/// The "Battle" scene: GameController with its serialized fields and placeholder prefabs, the
/// cameras, the HUD (units panel, bars, boost panel, menus) and the battle's objects. The options
/// choose the battle: `--mission N` (default 1), `--event` (the weekly event's mission), `--pvp [room]`.
/// The units panel's buttons are at "CanvasHUD/CanvasHudBattle/UnitsPanel/TYPE" (e.g. h_naked); the
/// shown menus at "CanvasHUD/Menus/MENU/BUTTON".
/// </summary>
public static class BattleScene
{
    /// <summary>
    /// Used by ApplyOptions when neither --mission nor --event gives an id.
    /// </summary>
    public const int DefaultMissionId = 1;

    public static void Build()
    {
        // Runs first, before any asset is registered or object created.
        ApplyOptions(Scenes.Options);

        UnitPrefabs.Register();
        // BackdropSetIds gives 1, 2 and 3, so the bundle holds assets "1", "2" and "3";
        // "banditsbase" is then added to that same returned bundle.
        AssetBundle backdrop = BackdropObjects.RegisterBundle(BackdropSetIds());
        backdrop.Add("banditsbase", BasePrefabs.BanditsBase());
        EffectObjects.Register();

        var cameras = SceneObjects.Create("Cameras");
        // The main camera gets its Camera from Create's component list, then is made orthographic
        // and given CameraController. The scroller and HUD cameras stay plain Cameras under the
        // same "Cameras" parent.
        var camera = SceneObjects.Create("Main Camera", cameras.transform, typeof(Camera));
        camera.tag = "MainCamera";
        var cameraComponent = camera.GetComponent<Camera>();
        cameraComponent.orthographic = true;
        var cameraController = camera.AddComponent<CameraController>();
        var cameraScroller = SceneObjects.Create("CameraScroller", cameras.transform, typeof(Camera));
        var cameraHUD = SceneObjects.Create("CameraHUD", cameras.transform, typeof(Camera));

        var canvas = SceneObjects.Create("CanvasHUD", null, typeof(RectTransform), typeof(Canvas));
        // A black RawImage with BattleFadeController, whose fadeDuration is 0.5.
        var fade = SceneObjects.Create("Fade", canvas.transform, typeof(RectTransform), typeof(RawImage));
        fade.GetComponent<RawImage>().color = Color.black;
        var fadeController = fade.AddComponent<BattleFadeController>();
        SerializedFields.Set(fadeController, "fadeDuration", 0.5f);
        // Created in this order under the canvas: Fade, CanvasHudBattle, BuffPanel and Menus.
        // FinalStrikeUI is added last, while the controller is wired.
        CanvasHudBattle canvasHudBattle = CreateCanvasHudBattle(canvas.transform);
        BuffPanel_v2 buffPanel = EffectObjects.CreateBuffPanel(canvas.transform);
        MenuManager menuManager = CreateMenuManager(canvas.transform);

        var level = SceneObjects.Create("Level");
        BackgroundManager backgroundManager = BackdropObjects.CreateBackgroundManager(level.transform);
        LeafManager leafManager = BackdropObjects.CreateLeafManager(level.transform);
        var effectsParent = SceneObjects.Create("Effects", level.transform);
        var bloodHolder = SceneObjects.Create("Blood", level.transform);
        var dropArea = SceneObjects.Create("DropArea", level.transform, typeof(DropAreaViewer));

        var managers = SceneObjects.Create("Managers");
        // Starts inactive; the controller still gets its TutorialManager component below.
        var tutorial = SceneObjects.Create("TutorialManager", managers.transform, typeof(TutorialManager));
        tutorial.SetActive(false);
        EffectObjects.CreateExtraCarsManager(managers.transform);

        ZombieSpawner zombieSpawnerPrefab = ZombieSpawnerPrefab();
        var go = SceneObjects.Create("GameController");
        var controller = go.AddComponent<GameController>();
        // Each Set writes one GameController field by its exact name. The values are objects
        // created above, components added to this GameController object or to the main camera, or
        // prefabs from the builder classes.
        Set(controller, "menuManager", menuManager);
        Set(controller, "mainCamera", cameraComponent);
        Set(controller, "canvasHUD", canvas.GetComponent<Canvas>());
        Set(controller, "cameraScroller", cameraScroller.GetComponent<Camera>());
        Set(controller, "cameraHUD", cameraHUD.GetComponent<Camera>());
        // ScrollBattle, and DebugManager below, are added to the GameController's own object
        // rather than to a child.
        Set(controller, "scroller", go.AddComponent<ScrollBattle>());
        Set(controller, "leafManager", leafManager);
        Set(controller, "cameraController", cameraController);
        Set(controller, "battleEffects", EffectObjects.CreateBattleEffects(level.transform));
        Set(controller, "explosions", EffectObjects.CreateExplosions(level.transform));
        Set(controller, "bulletPrefab", RangedObjects.BulletPrefab());
        Set(controller, "battleLoot", EffectObjects.CreateBattleLoot(go.transform));
        Set(controller, "busPrefab", BasePrefabs.Bus());
        Set(controller, "barricadeBehaviourPrefab", BasePrefabs.Barricade(zombieSpawnerPrefab));
        Set(controller, "tutorialManager", tutorial.GetComponent<TutorialManager>());
        Set(controller, "zombieSpawnerPrefab", zombieSpawnerPrefab);
        Set(controller, "backgroundManager", backgroundManager);
        Set(controller, "fadeController", fadeController);
        Set(controller, "debugManager", go.AddComponent<DebugManager>());
        Set(controller, "bloodHolder", bloodHolder.transform);
        // ScreenGlow here and DisplacementShader below go on the main camera object, next to
        // CameraController.
        Set(controller, "screenGlow", camera.AddComponent<ScreenGlow>());
        Set(controller, "effectsParent", effectsParent.transform);
        Set(controller, "buffPanel", buffPanel);
        Set(controller, "holderActionDrops", EffectObjects.ActionDrops());
        Set(controller, "zombiepediaCameraPrefab", Prefab<ZombiepediaCamera>("ZombiepediaCamera", typeof(Camera)));
        Set(controller, "newUnitBattleButtonPrefab", Prefab<NewUnitBattleButton>("NewUnitBattleButton", typeof(RectTransform), typeof(Button)));
        Set(controller, "crowsPlacePrefab", BackdropObjects.CrowsPlacePrefab());
        Set(controller, "aoeTemplatesPrefab", EffectObjects.AoeTemplatesPrefab());
        Set(controller, "missionObjectsManagerPrefab", MissionObjectsManagerPrefab());
        Set(controller, "canvasHudBattle", canvasHudBattle);
        Set(controller, "battleUnitPrefab", UnitPrefabs.BattleUnitPrefab());
        Set(controller, "displacementShader", camera.AddComponent<DisplacementShader>());
        // Both sprite holders are new, empty instances; no sprites are set on them here.
        Set(controller, "spriteHolderUnits", ScriptableObject.CreateInstance<SpriteHolder>());
        Set(controller, "spriteHolderBattleItems", ScriptableObject.CreateInstance<SpriteHolder>());
        Set(controller, "dropAreaViewer", dropArea.GetComponent<DropAreaViewer>());
        Set(controller, "pvpBattleGuiProt", PvpObjects.BattleGuiPrefab());
        Set(controller, "busPresenterPrefab", PvpObjects.BusPresenterPrefab());
        // Created under the canvas during the wiring, after every other canvas child.
        Set(controller, "finalStrikeUI", SceneObjects.Create("FinalStrikeUI", canvas.transform, typeof(RectTransform)).AddComponent<FinalStrikeUI>());

        SceneObjects.Activate();
    }

    /// <summary>
    /// A spawner with nothing serialized: GameController and the barricade instantiate it.
    /// </summary>
    public static ZombieSpawner ZombieSpawnerPrefab()
    {
        return Prefabs.Create("ZombieSpawner").AddComponent<ZombieSpawner>();
    }

    /// <summary>
    /// The command line chooses a battle that nothing in the game has set up (no mission set); a
    /// battle set up by the game (a restart, the event menu's play) keeps its settings.
    /// </summary>
    private static void ApplyOptions(PlayerOptions options)
    {
        // Example: "--mission 5 --pvp" sets Mode to PvP, loads mission 5 and takes user fight
        // settings. "--event" alone loads the weekly event's MissionID in Campaign mode, and no
        // options give Campaign with mission 1.
        GameController.GameControllerSettings settings = GameController.Settings;
        // The early return leaves Mode and PVPSettings untouched as well, not just the mission.
        if (settings.Mission != null)
            return;

        settings.Mode = options.PvP ? GameController.Mode.PvP : GameController.Mode.Campaign;
        // --mission wins over --event; --event is consulted only when no mission id was given.
        int missionId = options.Mission ?? (options.Event ? WeeklyEventManager.Instance.EventData.MissionID : DefaultMissionId);
        settings.Mission = MissionsStorage.Instance.GetMission(missionId);
        // The room option is checked before plain PvP, so when both are set the room fight
        // settings are used. With neither, PVPSettings is not assigned here.
        if (options.PvPRoom)
            settings.PVPSettings = PVPManager.Instance.CreateRoomFightSettings();
        else if (options.PvP)
            settings.PVPSettings = PVPManager.Instance.CreateUserFightSettings();
    }

    private static int[] BackdropSetIds()
    {
        // The fixed set ids whose backdrop resources RegisterBundle builds.
        return new[] { 1, 2, 3 };
    }

    private static CanvasHudBattle CreateCanvasHudBattle(Transform canvas)
    {
        var hud = SceneObjects.Create("CanvasHudBattle", canvas, typeof(RectTransform));
        var topLeft = SceneObjects.Create("TopLeftPanels", hud.transform, typeof(RectTransform));
        // Starts inactive. Its own RectTransform is passed as buttonsHolder, consistent with the
        // UnitsPanel/TYPE button path.
        var panel = SceneObjects.Create("UnitsPanel", hud.transform, typeof(RectTransform));
        panel.SetActive(false);
        var unitsPanel = panel.AddComponent<UnitsPanel>();
        Set(unitsPanel, "buttonPrefab", Prefab<Button>("UnitButton", typeof(RectTransform), typeof(Image)));
        Set(unitsPanel, "buttonsHolder", panel.GetComponent<RectTransform>());

        var canvasHudBattle = hud.AddComponent<CanvasHudBattle>();
        Set(canvasHudBattle, "unitsPanel", unitsPanel);
        Set(canvasHudBattle, "topLeftPanels", topLeft.GetComponent<RectTransform>());
        return canvasHudBattle;
    }

    private static MenuManager CreateMenuManager(Transform canvas)
    {
        var menus = SceneObjects.Create("Menus", canvas, typeof(RectTransform));
        // The whole Menus object starts inactive, bars and counter included.
        menus.SetActive(false);
        var menuManager = menus.AddComponent<MenuManager>();
        Set(menuManager, "waterBar", Bar("WaterBar", menus.transform));
        Set(menuManager, "rageBar", Bar("RageBar", menus.transform));
        Set(menuManager, "staminaBar", SceneObjects.Create("StaminaBar", menus.transform, typeof(RectTransform)).GetComponent<RectTransform>());
        Set(menuManager, "coinsBar", SceneObjects.Create("CoinsBar", menus.transform, typeof(RectTransform)).GetComponent<RectTransform>());
        Set(menuManager, "zombiesCounter", EventMenus.CreateZombiesCounter(menus.transform));
        // Menu prefabs in order: victory, defeat, the PvP end menu, then whatever
        // EventMenus.BattleMenus returns.
        var prefabs = new List<CommonMenu> { VictoryMenuPrefab(), DefeatMenuPrefab(), PvpObjects.EndMenuPrefab() };
        prefabs.AddRange(EventMenus.BattleMenus());
        Set(menuManager, "menuPrefabs", prefabs);
        return menuManager;
    }

    private static ResourceBar Bar(string name, Transform parent)
    {
        // A bar object with Fill (Image) and Amount (Text) children, wired into the ResourceBar.
        var bar = SceneObjects.Create(name, parent, typeof(RectTransform));
        var resourceBar = bar.AddComponent<ResourceBar>();
        Set(resourceBar, "fill", SceneObjects.Create("Fill", bar.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
        Set(resourceBar, "amount", SceneObjects.Create("Amount", bar.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
        return resourceBar;
    }

    private static VictoryMenu VictoryMenuPrefab()
    {
        var menu = Prefab<VictoryMenu>("VictoryMenu", typeof(RectTransform));
        // Each button child is created with an Image by UIChild and then given a Button; the text
        // fields get plain Text children.
        Set(menu, "buttonContinue", UIChild(menu, "ButtonContinue", typeof(Image)).AddComponent<Button>());
        Set(menu, "textStars", UIChild(menu, "Stars").AddComponent<Text>());
        Set(menu, "textReward", UIChild(menu, "Reward").AddComponent<Text>());
        return menu;
    }

    private static DefeatMenu DefeatMenuPrefab()
    {
        var menu = Prefab<DefeatMenu>("DefeatMenu", typeof(RectTransform));
        Set(menu, "buttonRetry", UIChild(menu, "ButtonRetry", typeof(Image)).AddComponent<Button>());
        Set(menu, "buttonExit", UIChild(menu, "ButtonExit", typeof(Image)).AddComponent<Button>());
        Set(menu, "textTitle", UIChild(menu, "Title").AddComponent<Text>());
        return menu;
    }

    private static MissionObjectsManager MissionObjectsManagerPrefab()
    {
        // The manager's object list holds a van from its own Van() call, a prefab separate from
        // the one in the extra-cars manager.
        var manager = Prefab<MissionObjectsManager>("MissionObjectsManager");
        var objects = ScriptableObject.CreateInstance<PrefabsHolder>();
        Set(objects, "prefabs", new List<GameObject> { EffectObjects.Van() });
        Set(manager, "objectPrefabs", objects);
        return manager;
    }

    /// <summary>
    /// Shorthand so the wiring above reads as Set(target, field, value).
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        SerializedFields.Set(target, field, value);
    }
}
