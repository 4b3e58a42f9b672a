/*
 * Runs one battle scene: Awake fixes the timing, asset loaders and shared managers, then builds
 * either campaign teams (the human bus against a barricade or bandit truck) or PvP teams (three
 * zombie spawners filled from both decks), chosen by the static Settings filled in before the
 * scene loads. A battle ends when a base's BaseDestroyed handler, a Cephalopoda death or the PvP
 * judge's empty-team event sets BattleState and calls RaiseBattleEnded. That runs OnBattleEnded
 * and then the BattleEnded subscribers. Campaign outcome coroutines wait on flags set by explosion
 * and loot callbacks before opening menus. IsBattlePaused and BattleSpeed both drive
 * Time.timeScale. Instance is set in Awake and cleared in OnDestroy.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Other battle code reaches the teams, managers and prefabs through the static Instance, which
/// points to whichever controller ran Awake last until its OnDestroy clears it.
/// </summary>
public class GameController : SceneController
{
    /// <summary>
    /// InProgress is set at the end of Awake. OnLeftBaseDestroyed, OnRightBaseDestroyed and
    /// OnUnitDied change it only while it is still InProgress, so the first of them to fire decides
    /// the winner.
    /// </summary>
    public enum BattleStateEnum
    {
        InProgress, LeftTeamWon, RightTeamWon
    }

    /// <summary>
    /// Awake and OnBattleEnded branch on Campaign versus any other value, while Start branches on
    /// PvP versus any other value.
    /// </summary>
    public enum Mode
    {
        None, Campaign, PvP
    }

    /// <summary>
    /// Each event starts with an empty handler, so the class raises them directly with no null
    /// check. BattleSpeedChanged receives the speed after it has been capped.
    /// </summary>
    public event Action<float> BattleSpeedChanged = _ => { };

    /// <summary>
    /// Raised by RaiseBattleEnded only after OnBattleEnded has run, so subscribers already see the
    /// final BattleState and stopped spawners.
    /// </summary>
    public event Action BattleEnded = () => { };

    /// <summary>
    /// Raised on every set of IsBattlePaused, even when the value does not change.
    /// </summary>
    public event Action BattlePausedChanged = () => { };

    /// <summary>
    /// Raised at the end of each FixedUpdate, after the morale, noise and buff managers have
    /// stepped, so subscribers see the new Tick.
    /// </summary>
    public event Action FixedUpdateEvent = () => { };

    /// <summary>
    /// Raised at most once per controller, by the first ExitFromBattle call, before the beforeFade
    /// callback and the fade.
    /// </summary>
    public event Action ExitProcessBegin = () => { };

    /// <summary>
    /// Caps both the stored BattleSpeed and the timeScale restored on unpause; setting a speed of
    /// 250 stores 100.
    /// </summary>
    public const float MaxBattleSpeed = 100f;

    /// <summary>
    /// StackedEffects spreads its entries along z from 200 to 200 plus this size.
    /// </summary>
    private const float StackEffectsZoneSize = 10;
    private const int StackEffectsCapacity = 1000;

    /// <summary>
    /// The barricade is instantiated here for campaign missions that are not the bandit-truck
    /// mission.
    /// </summary>
    public static readonly Vector3 BarricadePosition = new Vector3(241, 0, 0);

    /// <summary>
    /// Start and InitLeafManager read Mission in both modes, so Mission has to be set even when
    /// Mode is PvP, alongside PVPSettings.
    /// </summary>
    public class GameControllerSettings
    {
        public Mode Mode { get; set; }
        public MissionInfo Mission { get; set; }
        public PVPBattleSettings PVPSettings { get; set; }
    }

    /// <summary>
    /// Scene references assigned in the inspector; most are exposed read-only through the
    /// properties below.
    /// </summary>
    [SerializeField] private Camera cameraScroller;
    [SerializeField] private Camera cameraHUD;
    [SerializeField] private ScrollBattle scroller;
    [SerializeField] private LeafManager leafManager;
    [SerializeField] private CameraController cameraController;
    [SerializeField] private BattleEffects battleEffects;
    [SerializeField] private Bullet bulletPrefab;
    [SerializeField] private Explosions explosions;
    [SerializeField] private BattleLoot battleLoot;
    [SerializeField] private BattleBus busPrefab;
    [SerializeField] private BarricadeBehaviour barricadeBehaviourPrefab;
    [SerializeField] private TutorialManager tutorialManager;
    [SerializeField] private ZombieSpawner zombieSpawnerPrefab;
    [SerializeField] private BackgroundManager backgroundManager;
    [SerializeField] private BattleFadeController fadeController;
    [SerializeField] private DebugManager debugManager;
    [SerializeField] private Transform bloodHolder;
    [SerializeField] private ScreenGlow screenGlow;
    [SerializeField] private Transform effectsParent;
    [SerializeField] private BuffPanel_v2 buffPanel;
    [SerializeField] private PrefabsHolder holderActionDrops;
    [SerializeField] private GeneratorBehaviour generatorPrefab;
    [SerializeField] private TurretBehaviour turretPrefab;

    /// <summary>
    /// These prefabs are instantiated either lazily by the matching properties or once in Awake.
    /// </summary>
    [SerializeField] private ZombiepediaCamera zombiepediaCameraPrefab;
    [SerializeField] private NewUnitBattleButton newUnitBattleButtonPrefab;
    [SerializeField] private SittingCrowsPlace crowsPlacePrefab;
    [SerializeField] private AoeStorage_Templates aoeTemplatesPrefab;
    [SerializeField] private MissionObjectsManager missionObjectsManagerPrefab;

    [SerializeField] private CanvasHudBattle canvasHudBattle;
    [SerializeField] private BattleUnit battleUnitPrefab;
    [SerializeField] private DisplacementShader displacementShader;
    [SerializeField] private PVPBattleGui pvpBattleGuiProt;

    [SerializeField] private SpriteHolder spriteHolderUnits;
    [SerializeField] private SpriteHolder spriteHolderBattleItems;
    [SerializeField] private DropAreaViewer dropAreaViewer;

    [SerializeField] private BusPresenter busPresenterPrefab;
    [SerializeField] private FinalStrikeUI finalStrikeUI;

    /// <summary>
    /// Static, so it outlives scene reloads. PvP room battles call NextBattle on these settings and
    /// reload the scene, and the next Awake reads the updated values.
    /// </summary>
    private static GameControllerSettings settings = new GameControllerSettings();

    /// <summary>
    /// Kept apart from Time.timeScale, so a pause (timeScale 0) does not lose the chosen speed.
    /// </summary>
    private float battleSpeed = 1;
    /// <summary>
    /// Set in Start from Time.fixedTime; BattleDuration counts from here.
    /// </summary>
    private float battleStartTime;

    /// <summary>
    /// These flags are set by the explosion and loot callbacks and polled once per FixedUpdate by
    /// the end-of-battle coroutines. Each new controller starts with them false.
    /// </summary>
    private bool leftBaseExplosionsFinished;
    private bool rightBaseExplosionsFinished;
    private bool victoryLootPresenterFinished;

    /// <summary>
    /// Created in Awake as a top-level object named "Decals".
    /// </summary>
    private Transform decalsRoot;

    private ZombiepediaCamera zombiepediaCameraInstance;
    private NewUnitBattleButton newUnitBattleButtonInstance;
    private AoeStorage_Templates aoeTemplates;

    /// <summary>
    /// Created on the first read of StackedEffects.
    /// </summary>
    private OffsetsStack timeOrderEffectsParent;

    public static GameController Instance { get; private set; }

    /// <summary>
    /// Returns the same shared object every time, so callers change its properties in place.
    /// </summary>
    public static GameControllerSettings Settings
    {
        get { return settings; }
    }

    public Camera CameraScroller
    {
        get { return cameraScroller; }
    }

    public Camera CameraHUD
    {
        get { return cameraHUD; }
    }

    public ScrollBattle Scroller
    {
        get { return scroller; }
    }

    public LeafManager LeafManager
    {
        get { return leafManager; }
    }

    public CameraController CameraController
    {
        get { return cameraController; }
    }

    public BattleEffects BattleEffects
    {
        get { return battleEffects; }
    }

    public Bullet Bullet
    {
        get { return bulletPrefab; }
    }

    public Explosions Explosions
    {
        get { return explosions; }
    }

    public BattleLoot BattleLoot
    {
        get { return battleLoot; }
    }
    public FinalStrikeUI FinalStrikeUI => this.finalStrikeUI;

    /// <summary>
    /// Created in Awake only for campaign event missions; it stays null otherwise.
    /// </summary>
    public QuestReward EventGotItemsCounter { get; set; }

    public BattleStateEnum BattleState { get; private set; }

    public TeamContent LeftTeam { get; private set; }
    /// <summary>
    /// The cast of a null Base gives null. In PvP, LeftTeam has no base, so this returns null
    /// there.
    /// </summary>
    public BusBehaviour HumanBase { get { return (BusBehaviour) LeftTeam.Base; } }
    public BattleBus BattleBus { get; private set; }

    public TeamContent RightTeam { get; private set; }
    /// <summary>
    /// Explicit cast. RightTeam.Spawner must be a ZombieSpawner, or derive from one, whenever this
    /// is read, or the cast throws.
    /// </summary>
    public ZombieSpawner ZombieSpawner { get { return (ZombieSpawner) RightTeam.Spawner; } }
    public CommonBaseBehaviour ZombieBase { get { return RightTeam.Base; } }

    public TeamContent NeutralTeam { get; private set; }

    /// <summary>
    /// Measured in fixed time. Before Start sets battleStartTime, it returns the whole elapsed
    /// fixedTime.
    /// </summary>
    public float BattleDuration
    {
        get { return Time.fixedTime - battleStartTime; }
    }

    /// <summary>
    /// Reset to 0 at the end of Awake and incremented first thing in FixedUpdate, so the first
    /// fixed step sees 1.
    /// </summary>
    public int Tick { get; private set; }

    public bool WasFinalWave { get; private set; }

    /// <summary>
    /// Created in Awake before CorpseManager and the teams, because those take it or subscribe to
    /// its UnitDied event. OnDestroy sets it to null.
    /// </summary>
    public UnitRegister UnitRegister { get; private set; }

    /// <summary>
    /// This manager and NoiseManager, CooldownManager, VictoryLootPresenter, PushManager,
    /// PoisonManager and BuffActionsManager are created only in the campaign branch of Awake. They
    /// stay null in PvP, which is why FixedUpdate and OnDestroy check them.
    /// </summary>
    public MoraleV2Manager MoraleV2Manager { get; private set; }

    public NoiseManager NoiseManager { get; private set; }

    public CooldownManager CooldownManager { get; private set; }

    public VictoryLootPresenter VictoryLootPresenter { get; private set; }

    public CorpseManager CorpseManager { get; private set; }

    public PushManager PushManager { get; private set; }

    public PoisonManager PoisonManager { get; private set; }

    /// <summary>
    /// All four loaders are created in Awake and disposed in OnDestroy. The first two share the
    /// "battleunits" bundle name and the last two share "backgroundmanager".
    /// </summary>
    public AssetBundleLoader<CreatureTemplate.CreatureType, UnitDataScriptableObject> AssetBundleLoaderUnitData { get; private set; }
    public AssetBundleLoader<string, BanditTruckScriptableObject> AssetBundleLoaderBanditTruck { get; private set; }
    public AssetBundleLoader<string, SetBattleResourcesScriptable> AssetBundleLoaderSetBattleResources { get; set; }
    public AssetBundleLoader<string, BanditsBaseScriptable> AssetBundleLoaderBanditsBase { get; set; }

    public Transform DecalsRoot
    {
        get { return decalsRoot; }
    }

    public BattleFadeController FadeController
    {
        get { return fadeController; }
    }

    public DebugManager DebugManager
    {
        get { return debugManager; }
    }

    public BuffActionsManager BuffActionsManager { get; private set; }

    public Transform BloodHolder
    {
        get { return bloodHolder; }
    }

    public ScreenGlow ScreenGlow
    {
        get { return screenGlow; }
    }

    public Transform EffectsParent
    {
        get { return effectsParent; }
    }

    public PrefabsHolder HolderActionDrops
    {
        get { return holderActionDrops; }
    }

    public GeneratorBehaviour GeneratorPrefab
    {
        get { return generatorPrefab; }
    }

    public TurretBehaviour TurretPrefab
    {
        get { return turretPrefab; }
    }

    public FireManager FireManager { get; private set; }

    public MissionObjectsManager MissionObjectsManager { get; private set; }

    public FreezeManager FreezeManager { get; private set; }

    /// <summary>
    /// Created on first read and parented beside the HUD camera, keeping its world position.
    /// Unity's == null is also true for a destroyed object, so a destroyed instance is rebuilt on
    /// the next read.
    /// </summary>
    public ZombiepediaCamera ZombiepediaCamera
    {
        get
        {
            if (zombiepediaCameraInstance == null)
            {
                zombiepediaCameraInstance = Instantiate(zombiepediaCameraPrefab);
                zombiepediaCameraInstance.transform.SetParent(CameraHUD.transform.parent, true);
            }

            return zombiepediaCameraInstance;
        }
    }

    /// <summary>
    /// Created on first read under the HUD canvas without keeping its world position, so its prefab
    /// layout applies. It is then shifted right by the left safe-area inset: anchored x 20 with an
    /// inset of 44 becomes 64. It is only activated once it is in position.
    /// </summary>
    public NewUnitBattleButton NewUnitBattleButton
    {
        get
        {
            if (newUnitBattleButtonInstance == null)
            {
                newUnitBattleButtonInstance = Instantiate(newUnitBattleButtonPrefab);
                newUnitBattleButtonInstance.transform.SetParent(CanvasHUD.transform, false);

                int safeAreaOffset = ScreenUtils.GetSafeAreaInsetForHUD(ScreenUtils.Edge.Left);
                var rect = (RectTransform) newUnitBattleButtonInstance.transform;
                rect.SetAnchoredPosX(rect.anchoredPosition.x + safeAreaOffset);

                newUnitBattleButtonInstance.gameObject.SetActive(true);
            }

            return newUnitBattleButtonInstance;
        }
    }

    public CanvasHudBattle CanvasHudBattle
    {
        get { return canvasHudBattle; }
    }

    public TutorialManager TutorialManager
    {
        get { return tutorialManager; }
    }

    public BattleUnit BattleUnitPrefab
    {
        get { return battleUnitPrefab; }
    }

    public BackgroundManager BackgroundManager
    {
        get { return backgroundManager; }
    }

    public SpriteHolder SpriteHolderUnits
    {
        get { return spriteHolderUnits; }
    }

    public SpriteHolder SpriteHolderBattleItems
    {
        get { return spriteHolderBattleItems; }
    }

    public PVPBattleJudge PVPJudge { get; private set; }

    public PVPBattleGui PVPBattleGui { get; private set; }

    public PVPInBattleItemsController PVPItemsController { get; private set; }

    public FireZonesTracker FireZonesTracker { get; set; }

    public ScreenColorOverlay MainCameraOverlay { get; private set; }

    /// <summary>
    /// Built on first read under EffectsParent. It holds up to StackEffectsCapacity entries spaced
    /// between z 200 and z 210.
    /// </summary>
    public OffsetsStack StackedEffects
    {
        get
        {
            if (this.timeOrderEffectsParent == null)
            {
                GameObject holder = new GameObject("TimeOrderEffectsParent");
                holder.transform.SetParent(this.EffectsParent, false);
                this.timeOrderEffectsParent = holder.AddComponent<OffsetsStack>();

                Vector3 start = new Vector3(0, 0, 200);
                Vector3 end = start + new Vector3(0, 0, StackEffectsZoneSize);
                this.timeOrderEffectsParent.Init(StackEffectsCapacity, start, end);
            }

            return this.timeOrderEffectsParent;
        }
    }

    /// <summary>
    /// Built on first read and loaded with the FireZonesTracker that exists at that moment. A
    /// tracker assigned later through the public setter does not reach templates that are already
    /// loaded.
    /// </summary>
    public AoeStorage_Templates AoeTemplates
    {
        get
        {
            if (this.aoeTemplates == null)
            {
                this.aoeTemplates = Instantiate(this.aoeTemplatesPrefab);
                this.aoeTemplates.transform.SetParent(this.GetManagersParent(), false);
                this.aoeTemplates.Load(this.FireZonesTracker);
            }
            return this.aoeTemplates;
        }
    }

    /// <summary>
    /// The tutorial manager's parent doubles as the container for runtime managers, so
    /// tutorialManager must be assigned and parented in the scene.
    /// </summary>
    private Transform GetManagersParent()
    {
        return this.tutorialManager.transform.parent;
    }

    /// <summary>
    /// The Inited check makes repeated calls harmless; the component is only enabled on the first
    /// initialisation.
    /// </summary>
    public void InitDisplacementShader()
    {
        if (!this.displacementShader.Inited)
        {
            this.displacementShader.Init();
            this.displacementShader.enabled = true;
        }
    }

    /// <summary>
    /// Set once by ExitFromBattle and never cleared in this class, so later exit requests on the
    /// same controller do nothing.
    /// </summary>
    public bool ExitProcessStarted { get; private set; }


    #region Battle flow control

    /// <summary>
    /// Read back from Time.timeScale, so any code that sets timeScale to 0 also reads as paused.
    /// Pausing lets the device sleep by its system setting; resuming keeps the screen awake and
    /// restores the capped BattleSpeed.
    /// </summary>
    public bool IsBattlePaused
    {
        get { return Time.timeScale == 0; }
        set
        {
            if (value)
            {
                Time.timeScale = 0;
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                SoundManager.Instance.PauseBattleSounds();
            }
            else
            {
                Time.timeScale = Math.Min(MaxBattleSpeed, BattleSpeed);
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                SoundManager.Instance.ResumeBattleSounds();
            }

            BattlePausedChanged();
        }
    }

    /// <summary>
    /// Zero is rejected, and the value is capped at MaxBattleSpeed. A value equal to the current
    /// speed returns early with no event. While paused, the speed is only stored: setting 3 keeps
    /// timeScale at 0 and fires the event with 3, and unpausing then sets timeScale to 3.
    /// </summary>
    public float BattleSpeed
    {
        get { return battleSpeed; }
        set
        {
            if (value == 0)
            {
                throw new InvalidOperationException(
                    "Do not set BattleSpeed to 0. Use IsBattlePaused instead.");
            }

            value = Math.Min(MaxBattleSpeed, value);
            if (value == battleSpeed) return;

            battleSpeed = value;
            if (!IsBattlePaused)
                Time.timeScale = value;

            BattleSpeedChanged(value);
        }
    }

    public const float RoadMinZ = 0;
    public const float RoadMaxZ = 92;
    /// <summary>
    /// Half the span, which equals the road's midpoint (46) while RoadMinZ is 0.
    /// </summary>
    public const float RoadMiddleZ = (RoadMaxZ - RoadMinZ) / 2;

    #endregion

    /// <summary>
    /// The order of steps matters. Instance, UnitRegister and the loaders must exist before team
    /// setup, because InitBarricade subscribes through GameController.Instance.UnitRegister and
    /// InitBanditsTruck loads through AssetBundleLoaderBanditTruck.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        MenuManager.gameObject.SetActive(true);
        FpsManager.Instance.PushHighFps(GetType().Name);

        Instance = this;

        // With a fixed step of 1/60 s and a maximumDeltaTime of 0.05 s, one slow frame runs at
        // most three fixed steps (0.05 × 60 = 3).
        Time.fixedDeltaTime = 1f / 60;
        Time.maximumDeltaTime = 0.05f;
        // RestartBattle pauses (timeScale 0) before it reloads the scene, so the new controller
        // has to reset the scale here.
        Time.timeScale = 1;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        MainCameraOverlay = MainCamera.GetComponent<ScreenColorOverlay>();

        // Applied now and again on every screen resize; OnDestroy removes the subscription.
        this.ApplyBattleCameraZoom();
        Game.Instance.ScreenResizing += this.ApplyBattleCameraZoom;

        AssetBundleLoaderUnitData = new AssetBundleLoaderUnitsData("battleunits");
        AssetBundleLoaderBanditTruck = new AssetBundleLoader<string, BanditTruckScriptableObject>("battleunits");
        this.AssetBundleLoaderSetBattleResources = new AssetBundleLoader<string, SetBattleResourcesScriptable>("backgroundmanager");
        this.AssetBundleLoaderBanditsBase = new AssetBundleLoader<string, BanditsBaseScriptable>("backgroundmanager");

        XRayManager.Instance.InitForBattle();
        UnitsManager.Instance.ClaimAndViewUnitsSelectedForBattle();

        decalsRoot = new GameObject("Decals").transform;
        UnitRegister = new UnitRegister();
        CorpseManager = new CorpseManager(UnitRegister);

        backgroundManager.Init(Settings.Mission);

        fadeController.gameObject.SetActive(true);

        SoundManager.Instance.ResetBattleSounds();

        // Needs backgroundManager to be initialised for the mission first, which the line above
        // does.
        scroller.Init(false, this.backgroundManager, this.MainCamera);

        this.FireManager = new FireManager();
        this.FireZonesTracker = new FireZonesTracker();
        this.FreezeManager = new FreezeManager();

        if (Settings.Mode == Mode.Campaign)
        {
            Analytics.Instance.BeginEventLevelAchieved(Settings.Mission.Id);

            // Must run before ShowWithBill, NoiseManager and the spawn start below, because they
            // all read LeftTeam, RightTeam or ZombieSpawner.
            InitCampaignTeams();

            this.tutorialManager.gameObject.SetActive(true);

            LeftTeam.BattleBus.ShowWithBill(LeftTeam.WaterManager);

            // Event missions swap the stamina bar for the zombies counter and start a fresh item
            // counter.
            if (Settings.Mission.IsEvent)
            {
                this.MenuManager.StaminaBar.gameObject.SetActive(false);
                this.MenuManager.ZombiesCounter.gameObject.SetActive(true);
                EventGotItemsCounter = new QuestReward();
            }

            NoiseManager = new NoiseManager(UnitRegister, ZombieSpawner);

            // New cooldowns begin with this many seconds already elapsed.
            float cooldownSkipSeconds = BattleParams.Instance.StartingCooldownSkipSeconds;
            CooldownManager = new CooldownManager(UnitsManager.Instance.UnitsSelectedForBattle, cooldownSkipSeconds);
            PushManager = new PushManager();
            PoisonManager = new PoisonManager(UnitRegister);
            MoraleV2Manager = new MoraleV2Manager(UnitRegister);

            VictoryLootPresenter = new VictoryLootPresenter();

            BuffActionsManager = new BuffActionsManager(buffPanel);

            // The mission's objects are spawned under a fresh root object named
            // "MissionObjectsHolder".
            this.MissionObjectsManager = Instantiate(missionObjectsManagerPrefab, this.GetManagersParent(), false);
            GameObject missionObjectsParent = new GameObject("MissionObjectsHolder");
            this.MissionObjectsManager.SpawnObjects(Settings.Mission, missionObjectsParent.transform, false);

            // Inside this branch the mode is Campaign, so only the tutorial check decides whether
            // spawning starts here.
            if (!TutorialManager.IsTutorialMission && Settings.Mode != Mode.PvP)
            {
                ZombieSpawner.BeginSpawn();
            }

            MissionsStorage.Instance.LastPlayedMissionId = Settings.Mission.Id;

            this.CanvasHudBattle.UnitsPanel.gameObject.SetActive(true);
            this.CanvasHudBattle.UnitsPanel.Init(LeftTeam.WaterManager, this.dropAreaViewer, this.CooldownManager);
        }
        else
        {
            // The items controller gets true when the current enemy's user id is not yet in
            // UsersWithDroppedItems.
            PVPItemsController = new PVPInBattleItemsController(
                Settings.PVPSettings.CurrentLeague,
                !PVPManager.Instance.UsersWithDroppedItems.Contains(Settings.PVPSettings.CurrentEnemy.UserId));

            PVPBattleGui = Instantiate(pvpBattleGuiProt, canvasHudBattle.transform);
            PVPBattleGui.ShowBattleStart
            (
                Leaderboards.LeaderboardService.Instance.PlayerAlias,
                Settings.PVPSettings.CurrentEnemy.Nick,
                Settings.PVPSettings.CurrentBattleNumber,
                Settings.PVPSettings.WonBattles.Count,
                Settings.PVPSettings.InstaPromoteWins,
                Settings.PVPSettings.CurrentEnemy.AlreadyDefeated
            );

            // Spawns both decks and creates the judge, whose empty-team event is the only way a
            // PvP battle ends.
            InitPVPTeams();

            FadeController.SetFadeDuration(0.4f);

            InitPVPBuses
            (
                Settings.PVPSettings.CurrentEnemy.BusPaint,
                Settings.PVPSettings.CurrentEnemy.EquippedParts,
                Settings.PVPSettings.CurrentEnemy.UserId
            );

            SoundManager.Instance.TryGetSoundManager<SoundsBattle>();

            // The buff panel is hidden in PvP. The top-left panels move to the last sibling, so
            // the canvas draws them above the other HUD children.
            buffPanel.gameObject.SetActive(false);

            this.CanvasHudBattle.TopLeftPanels.transform.SetAsLastSibling();
        }

        UnitReplics.Instance.Init();
        // Set last, so the battle only counts as in progress once all of setup has finished.
        this.BattleState = BattleStateEnum.InProgress;
        Tick = 0;
    }
    /// <summary>
    /// The orthographic size is half the visible height in world units. With a screen 1080 pixels
    /// high and a zoom of 2, it is 1080 / 4 = 270, so each world unit covers 2 pixels.
    /// </summary>
    private void ApplyBattleCameraZoom()
    {
        float zoom = ScreenUtils.GetZoomForBattleCamera();

        this.MainCamera.orthographicSize = Screen.height / (2f * zoom);
    }

    /// <summary>
    /// Builds a b_bill unit for the right team, adds EventBillBehaviour to it at runtime, and
    /// places it at a fixed point at normal sprite scale.
    /// </summary>
    private void InitEventBanditBill()
    {
        BattleUnit unit = Instantiate(battleUnitPrefab);
        unit.Init(CreatureTemplate.CreatureType.b_bill, Colors.DefaultUnitColor);

        EventBillBehaviour billObject = unit.gameObject.AddComponent<EventBillBehaviour>(); 
        billObject.InitHuman(UnitTeam.Right, CreatureTemplate.CreatureType.b_bill, unit);

        unit.transform.position = new Vector3(234f, 0, 250);
        unit.SpriteScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// Each side is a ZombieSpawner with no base, water manager or bus, so the base-destroyed
    /// handlers are never wired in PvP. Each TeamContent is created before its spawner is
    /// initialised. PVPManager maps every deck entry's Position to a world point for its side
    /// before the unit is spawned.
    /// </summary>
    private void InitPVPTeams()
    {
        PVPJudge = new PVPBattleJudge();
        PVPJudge.TeamBecomeEmpty += PVPOnTeamBecomeEmpty;

        ZombieSpawner leftSpawner = Instantiate(zombieSpawnerPrefab);
        leftSpawner.gameObject.name = "leftTeamSpawner";
        LeftTeam = new TeamContent(UnitTeam.Left, leftSpawner, null, null, null);
        leftSpawner.InitZombieSpawner(UnitTeam.Left, null);

        ZombieSpawner rightSpawner = Instantiate(zombieSpawnerPrefab);
        rightSpawner.gameObject.name = "rightTeamSpawner";
        RightTeam = new TeamContent(UnitTeam.Right, rightSpawner, null, null, null);
        rightSpawner.InitZombieSpawner(UnitTeam.Right, null);

        ZombieSpawner neutralSpawner = Instantiate(zombieSpawnerPrefab);
        neutralSpawner.gameObject.name = "neutralTeamSpawner";
        NeutralTeam = new TeamContent(UnitTeam.Neutral, neutralSpawner, null, null, null);
        neutralSpawner.InitZombieSpawner(UnitTeam.Neutral, null);

        List<PVPUnit> playerDeck = Settings.PVPSettings.CurrentPlayerDeck;
        for (int i = 0; i < playerDeck.Count; ++i)
        {
            Vector3 pos = PVPManager.Instance.GetUnitPosition(playerDeck[i].Position, UnitTeam.Left);
            leftSpawner.SpawnUnit(playerDeck[i].CreatureType, pos.x, pos.z);
        }

        List<PVPUnit> enemyDeck = Settings.PVPSettings.CurrentEnemy.Deck;
        for (int i = 0; i < enemyDeck.Count; ++i)
        {
            Vector3 pos = PVPManager.Instance.GetUnitPosition(enemyDeck[i].Position, UnitTeam.Right);
            rightSpawner.SpawnUnit(enemyDeck[i].CreatureType, pos.x, pos.z);
        }
    }

    /// <summary>
    /// An empty right team means a left win, and an empty left team means a right win. Any other
    /// team leaves BattleState as it is, but the end is still raised.
    /// </summary>
    private void PVPOnTeamBecomeEmpty(UnitTeam emptyTeam)
    {
        if (emptyTeam == UnitTeam.Right)
        {
            BattleState = BattleStateEnum.LeftTeamWon;
        }
        if (emptyTeam == UnitTeam.Left)
        {
            BattleState = BattleStateEnum.RightTeamWon;
        }

        RaiseBattleEnded();
    }

    /// <summary>
    /// The player's presenter sits at x -300 and the enemy's at x 300. The three random arguments
    /// come from a generator seeded with the hash of the third parameter, which the caller fills
    /// with the enemy's UserId, so the same hash always gives the same values. Those values fall in
    /// the ranges 0–2499, 0–19 and 2–54.
    /// </summary>
    private void InitPVPBuses(
        PaintManager.Paint enemyPaint,
        List<OwnedPart> enemyParts,
        string enemyName
    )
    {
        BusPresenter ownPresenter = BusPresenter.Create(busPresenterPrefab);
        ownPresenter.transform.position = new Vector3(-300, 141, 145);

        System.Random rnd = new System.Random(enemyName.GetHashCode());
        BusPresenter enemyPresenter = BusPresenter.Create(
            busPresenterPrefab,
            7f,
            enemyPaint,
            enemyParts,
            rnd.Next(2500),
            rnd.Next(20),
            rnd.Next(2, 55)
            );

        enemyPresenter.transform.position = new Vector3(300, 141, 145);
    }

    /// <summary>
    /// The bus fills the BattleBus property as well as the local. The left TeamContent exists
    /// before the spawner and base are initialised. The right side gets either the bandit truck or
    /// the barricade, and each of them assigns RightTeam. The neutral side gets only a spawner.
    /// </summary>
    private void InitCampaignTeams()
    {
        const UnitTeam leftTeamSide = UnitTeam.Left;
        BattleBus busBehaviour = BattleBus = Instantiate(busPrefab);
        busBehaviour.Init(this.busPresenterPrefab);
        busBehaviour.CarSlowsFinished += this.BusCarSlowsFinished;
        HumanSpawner leftSpawner = busBehaviour.Spawner;
        BusBehaviour leftBase = busBehaviour.BusBehaviour;
        // The water rate is per second, e.g. 30 per 10 s gives 3.
        WaterManager waterManager = new WaterManager(BattleParams.Instance.WaterGainSpeedPer10Seconds / 10f);
        waterManager.SetActive(true);
        LeftTeam = new TeamContent(leftTeamSide, leftSpawner, leftBase, waterManager, busBehaviour);
        leftSpawner.InitHumanSpawner(leftTeamSide, busBehaviour, waterManager);
        leftBase.Init(leftTeamSide);

        // These subscriptions drive the defeat path: the base ends the battle, and the explosions
        // flag releases CoZombiesWonScenario.
        leftBase.BaseDestroyed += OnLeftBaseDestroyed;
        leftBase.ExplosionsFinished += OnLeftBaseExplosionsFinished;

        const UnitTeam rightTeamSide = UnitTeam.Right;
        if (IsBanditsTruckMission())
            InitBanditsTruck(rightTeamSide);
        else
            InitBarricade(rightTeamSide);

        if (Settings.Mission.IsEvent && Settings.Mission.WithBarricade)
            InitEventBanditBill();

        const UnitTeam neutralTeamSide = UnitTeam.Neutral;
        ZombieSpawner neutralSpawner = Instantiate(zombieSpawnerPrefab);
        neutralSpawner.gameObject.name = "NeutralSpawner";
        NeutralTeam = new TeamContent(neutralTeamSide, neutralSpawner, null, null, null);
        neutralSpawner.InitZombieSpawner(neutralTeamSide, null);
    }

    /// <summary>
    /// Red barrels are spawned only in non-production builds, and only when the local save enables
    /// them.
    /// </summary>
    private void BusCarSlowsFinished()
    {
        if (!Game.IsProduction && global::Settings.Instance.LocalSave.EnableRedBarrel)
            this.StartCoroutine(this.StartSpawnBarrel());
    }

    /// <summary>
    /// Builds a jittered grid over the right half of the drop area and drops six barrels on random
    /// points, removing each used point. For example, if MinX is 0, MaxX is 162, MinZ is 0 and MaxZ
    /// is 50, then x starts at 81, lengthX is 81/27 = 3 and lengthZ is 50/17 → 2. That gives the
    /// start point plus 6 grid points. Dividing by 27 and 17 while stepping at most 27 and 17 keeps
    /// every point inside the span.
    /// </summary>
    private IEnumerator StartSpawnBarrel()
    {
        yield return new WaitForSeconds(0.5f);
        List<Vector3> positionsList = new List<Vector3>();

        float minX = (this.dropAreaViewer.MinX + this.dropAreaViewer.MaxX) / 2;
        float maxX = this.dropAreaViewer.MaxX;
        float minZ = this.dropAreaViewer.MinZ;
        float maxZ = this.dropAreaViewer.MaxZ;

        const float spawnMinDelay = 0f;
        const float spawnMaxDelay = 0.3f;

        const int barrelsCount = 6;

        int lengthX = (int)(Mathf.Abs(maxX - minX) / 27);
        int lengthZ = (int)(Mathf.Abs(maxZ - minZ) / 17);

        float posX = minX;
        float posZ = minZ;

        positionsList.Add(new Vector3(posX, 0, posZ));

        for (int i = 0; i < lengthZ; i++)
        {
            for (int j = 0; j < lengthX; j++)
            {
                positionsList.Add(new Vector3(posX, 0, posZ));
                posX += 26 + Random.Range(-1f, 1f);
            }

            posX = minX;
            posZ += 16 + Random.Range(-1f, 1f);
        }

        for (int i = 0; i < barrelsCount; i++)
        {
            // WaitForSeconds uses scaled time, so the 0 to 0.3 s gaps shrink at higher battle
            // speeds.
            yield return new WaitForSeconds(Random.Range(spawnMinDelay, spawnMaxDelay));

            int posIndex = Random.Range(0, positionsList.Count);

            GameObject go = HumanSpawner.Instance.SpawnAction(CreatureTemplate.CreatureType.item_red_barrel, positionsList[posIndex], true);
            BarrelBehaviour barrel = go.GetComponent<BarrelBehaviour>();
            if (barrel != null)
                barrel.IsBuffObject = true;
            positionsList.RemoveAt(posIndex);
        }
    }

    private bool IsBanditsTruckMission()
    {
        return Settings.Mission.Id == BattleParams.Instance.BanditTruckMissionId;
    }

    /// <summary>
    /// Unless the caller passes its own callbacks, the barricade reports to the right-base
    /// handlers. It also subscribes OnUnitDied to the unit register, which lets a Cephalopoda death
    /// end the battle.
    /// </summary>
    private void InitBarricade(UnitTeam team, Action onBaseDestroyed = null, Action onExplosionsFinished = null)
    {
        BarricadeBehaviour barricadeBehaviour = Instantiate(barricadeBehaviourPrefab, BarricadePosition, Quaternion.identity);
        ZombieSpawner barricadeZombieSpawner = barricadeBehaviour.ZombieSpawner;
        RightTeam = new TeamContent(team, barricadeZombieSpawner, barricadeBehaviour, null, null);
        barricadeZombieSpawner.InitZombieSpawner(team, barricadeBehaviour.transform, true);

        barricadeBehaviour.InitBarricade(team);
        barricadeBehaviour.BaseDestroyed += onBaseDestroyed ?? OnRightBaseDestroyed;
        barricadeBehaviour.ExplosionsFinished += onExplosionsFinished ?? OnRightBaseExplosionsFinished;
        GameController.Instance.UnitRegister.UnitDied += OnUnitDied;
    }

    /// <summary>
    /// A Cephalopoda death counts as a left win. It also sets the right-base explosions flag, so
    /// CoHumansWonScenario does not wait for barricade explosions that never start.
    /// </summary>
    private void OnUnitDied(ICommonBehaviour beh)
    {
        if (BattleState != BattleStateEnum.InProgress)
            return;

        if (beh is CephalopodaBehaviour)
        {
            BattleState = BattleStateEnum.LeftTeamWon;
            OnRightBaseExplosionsFinished();
            this.RaiseBattleEnded();
        }
    }

    /// <summary>
    /// Loads the "bandittruck" asset through the battleunits loader. The mission's HP is cast to
    /// int before the truck is initialised, so 1500.9 becomes 1500.
    /// </summary>
    private void InitBanditsTruck(UnitTeam team)
    {
        BanditTruckScriptableObject bundle = this.AssetBundleLoaderBanditTruck.LoadBundle("bandittruck");
        BanditTruckController banditTruckController = Instantiate(bundle.Controller);
        BanditSpawner banditSpawner = banditTruckController.Spawner;
        RightTeam = new TeamContent(team, banditSpawner, banditTruckController.Behaviour, null, null);
        banditSpawner.InitBanditSpawner(team, banditTruckController);

        int hp = (int)Settings.Mission.HP;
        banditTruckController.Behaviour.InitTruck(team, hp);
        banditTruckController.Behaviour.BaseDestroyed += OnRightBaseDestroyed;
        banditTruckController.Behaviour.ExplosionsFinished += OnRightBaseExplosionsFinished;
    }

    /// <summary>
    /// Runs after every Awake. Here the battle clock starts, and the HUD bars are either hidden
    /// (PvP) or bound to the left team's water manager.
    /// </summary>
    private void Start()
    {
        InitLeafManager();

        battleStartTime = Time.fixedTime;
        Events.Instance.RaiseBattleStart(Settings.Mission.Id);

        if (Settings.Mode == Mode.PvP)
        {
            this.MenuManager.WaterBar.gameObject.SetActive(false);
            this.MenuManager.RageBar.gameObject.SetActive(false);
            this.MenuManager.CoinsBar.gameObject.SetActive(false);
        }
        else
        {
            // The Christmas track plays only for event missions when the weekly event manager
            // reports that it is Christmas time; otherwise the normal battle track plays.
            AudioPlayer.MusicTrack track = Settings.Mission.IsEvent && WeeklyEventManager.Instance.ItsTimeToXmas()
                ? AudioPlayer.MusicTrack.Christmas
                : AudioPlayer.MusicTrack.BattlePveNormal;
            AudioPlayer.Instance.PlayMusic(track);

            this.MenuManager.WaterBar.Init(LeftTeam.WaterManager.Water);
            this.MenuManager.RageBar.Init(LeftTeam.WaterManager.Rage);
        }

        SittingCrowsPlace.TrySpawn(this.crowsPlacePrefab);
    }

    /// <summary>
    /// Resets timeScale so the next scene does not inherit a pause or a fast speed. CorpseManager
    /// and the four loaders are disposed without a null check, so Awake must have created them.
    /// </summary>
    protected override void OnDestroy()
    {
        Time.timeScale = 1;

        if (BuffActionsManager != null)
        {
            BuffActionsManager.Dispose();
            BuffActionsManager = null;
        }

        if (LeftTeam.WaterManager != null)
        {
            LeftTeam.WaterManager.Dispose();
        }
        if (RightTeam.WaterManager != null)
        {
            RightTeam.WaterManager.Dispose();
        }

        if (MoraleV2Manager != null)
        {
            MoraleV2Manager.Dispose();
            MoraleV2Manager = null;
        }

        if (NoiseManager != null)
        {
            NoiseManager.Dispose();
            NoiseManager = null;
        }

        CorpseManager.Dispose();
        CorpseManager = null;

        PushManager = null;

        if (PoisonManager != null)
        {
            PoisonManager.Dispose();
            PoisonManager = null;
        }

        this.AssetBundleLoaderUnitData.Dispose();
        this.AssetBundleLoaderBanditTruck.Dispose();
        this.AssetBundleLoaderSetBattleResources.Dispose();
        this.AssetBundleLoaderBanditsBase.Dispose();

        UnitRegister = null;

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.UnLoad(SoundManager.SoundBundle.SoundsBattle);
        }

        WeeklyEventManager.BarricadeLevels.ResetLevel();
        if (PVPJudge != null)
        {
            PVPJudge.Dispose();
        }

        if (PVPItemsController != null)
        {
            PVPItemsController.Dispose();
        }
        
        Game.Instance.ScreenResizing -= this.ApplyBattleCameraZoom;

        // Cleared before base.OnDestroy. The FPS pop uses the same type-name key as the push in
        // Awake.
        Instance = null;

        base.OnDestroy();

        FpsManager.Instance.PopFps(GetType().Name);

        Debug.Log("GameController.OnDestroy done");
    }

    /// <summary>
    /// The steps run in a fixed order: tick, morale (given the tick), noise, buffs, and then the
    /// subscribers' event.
    /// </summary>
    private void FixedUpdate()
    {
        Tick++;

        if (MoraleV2Manager != null)
            MoraleV2Manager.Update(Tick);

        if (NoiseManager != null)
            NoiseManager.FixedUpdate(Time.fixedDeltaTime);

        if (BuffActionsManager != null) 
            BuffActionsManager.FixedUpdate(Time.fixedDeltaTime);

        FixedUpdateEvent();
    }

    /// <summary>
    /// Leaves are enabled only for missions in set 1.
    /// </summary>
    private void InitLeafManager()
    {
        if (Settings.Mission.SetId == 1)
        {
            leafManager.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Checked against InProgress, so a base destroyed after the outcome is decided changes
    /// nothing.
    /// </summary>
    private void OnLeftBaseDestroyed()
    {
        if (BattleState != BattleStateEnum.InProgress)
            return;

        BattleState = BattleStateEnum.RightTeamWon;
        RaiseBattleEnded();
    }

    private void OnRightBaseDestroyed()
    {
        if (BattleState != BattleStateEnum.InProgress)
            return;

        BattleState = BattleStateEnum.LeftTeamWon;
        RaiseBattleEnded();
    }

    /// <summary>
    /// The internal handling runs before the public event, so subscribers see stopped spawners and
    /// any recorded mission win.
    /// </summary>
    private void RaiseBattleEnded()
    {
        OnBattleEnded();
        BattleEnded();
    }

    /// <summary>
    /// Only units that are CommonHumanBehaviour move; other units in the list are skipped.
    /// </summary>
    private void MoveHumansAwayFromBusWay(IEnumerable<ICommonBehaviour> units)
    {
        foreach (ICommonBehaviour unit in units)
        {
            var human = unit as CommonHumanBehaviour;
            if (human != null)
            {
                human.MoveAwayFromBusWay();
            }
        }
    }

    /// <summary>
    /// In the final mission, the cutscene enumerator is stepped by hand so its yields run inside
    /// this coroutine. In other missions, the loot handler is subscribed before PresentLoot, so a
    /// Finished raised right away still sets the flag. The bus moves only after both the explosions
    /// and the loot finish. The victory menu then waits a further 0.4 s of fixed time.
    /// </summary>
    private IEnumerator CoHumansWonScenario()
    {
        var missionStorage = MissionsStorage.Instance;

        if (missionStorage.IsFinalMission(Settings.Mission))
        {
            var finalCutSceneObj = new GameObject("finalCutScene");
            var cutSceneComponent = finalCutSceneObj.AddComponent<FinalCutScene>();
            var cutScene = cutSceneComponent.CoStartScene();
            while (cutScene.MoveNext())
                yield return cutScene.Current;
        }
        else
        {
            MoveHumansAwayFromBusWay(UnitRegister.LeftUnits);

            VictoryLootPresenter.Finished += () => victoryLootPresenterFinished = true;
            VictoryLootPresenter.PresentLoot(this.RightTeam.Base.transform.position);

            while (!rightBaseExplosionsFinished)
                yield return WaitFor.FixedUpdate;

            while (!victoryLootPresenterFinished)
                yield return WaitFor.FixedUpdate;

            HumanBase.BeginVictoryMove();
        }

        float timeSt = Time.fixedTime;
        while ((Time.fixedTime - timeSt) < 0.4f)
            yield return WaitFor.FixedUpdate;

        MenuManager.Instance.Show<VictoryMenu>(m => m.Init());
    }

    /// <summary>
    /// The defeat menu waits until the bus's explosions have finished. Event missions show the
    /// weekly event menu instead of DefeatMenu.
    /// </summary>
    private IEnumerator CoZombiesWonScenario()
    {
        if (ConfigAndDateLoader.Instance.IsDatePaused)
            NTP.Instance.RequestDate();

        while (!leftBaseExplosionsFinished)
            yield return WaitFor.FixedUpdate;

        if (Settings.Mission.IsEvent)
            MenuManager.Instance.Show<WeeklyEventEndBattleMenu>();
        else
            MenuManager.Instance.Show<DefeatMenu>(m => m.Init(isMissionFailureMenu: true));
    }

    private void OnLeftBaseExplosionsFinished()
    {
        leftBaseExplosionsFinished = true;
    }

    private void OnRightBaseExplosionsFinished()
    {
        rightBaseExplosionsFinished = true;
    }

    /// <summary>
    /// Spawners stop and sounds fade on both paths. A campaign win computes the reward, derives
    /// stars from the bus's HP and records the win before the victory scenario starts. PvP never
    /// reads LeftTeam.Base, which is null there.
    /// </summary>
    private void OnBattleEnded()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        Debug.Log("battle ended, time: " + BattleDuration + ", ticks: " + Tick);
        LeftTeam.Spawner.Stop();
        RightTeam.Spawner.Stop();
        SoundManager.Instance.FadeBattleSounds();
        
        var defeatedCurrentEnemy = BattleState == BattleStateEnum.LeftTeamWon;

        if (Settings.Mode == Mode.Campaign)
        {
            if (defeatedCurrentEnemy)
            {
                BattleLoot.CalcActualMissionReward(Settings.Mission);

                int stars = MissionsStorage.Instance.GetStarCountForBusHP(
                    LeftTeam.Base.HealthPoints, Settings.Mission
                );
                MissionsStorage.Instance.AddMissionWin(
                    Settings.Mission.Id, stars, LeftTeam.Base.HealthPoints.CurrentInPercent);

                StartCoroutine(CoHumansWonScenario());
            }
            else
            {
                StartCoroutine(CoZombiesWonScenario());
            }
        }
        else
        {
            if (Settings.PVPSettings.CurrentMode == PVPBattleSettings.BattleMode.User)
            {
                // A single user fight is logged with 1 for a win and 0 for a loss.
                Analytics.Instance.LogEventPVPBattle(
                    Settings.PVPSettings,
                    defeatedCurrentEnemy ? 1 : 0
                );

                this.PVPBattleGui.ShowBattleResult(this.BattleState, () =>
                {
                    this.PVPBattleGui.gameObject.SetActive(false);
                    MenuManager.Instance.Show<EndPVPBattleMenu>(m =>
                        m.UserFightInit(this.BattleState, Settings.PVPSettings.CurrentLeague));
                });
            }

            if (Settings.PVPSettings.CurrentMode == PVPBattleSettings.BattleMode.Room)
            {
                // The enemy index is compared with the last position in Enemies: with 3 enemies,
                // battle number 2 finishes the room. Earlier battles advance the static settings
                // and reload the scene.
                if (Settings.PVPSettings.CurrentBattleNumber ==
                    Settings.PVPSettings.Enemies.Count - 1)
                {
                    Settings.PVPSettings.FinishLastBattle(defeatedCurrentEnemy);

                    Analytics.Instance.LogEventPVPBattle(
                        Settings.PVPSettings,
                        Settings.PVPSettings.WonBattles.Count
                    );

                    this.PVPBattleGui.ShowBattleResult(this.BattleState, () =>
                    {
                        this.PVPBattleGui.gameObject.SetActive(false);
                        MenuManager.Instance.Show<EndPVPBattleMenu>(m =>
                            m.RoomFightInit(
                                Settings.PVPSettings.PrevDefeatedUserIds,
                                Settings.PVPSettings.NewDefeatedUserIds,
                                this.BattleState == BattleStateEnum.LeftTeamWon,
                                Settings.PVPSettings.CurrentLeague
                            ));
                    });
                }
                else
                {
                    this.PVPBattleGui.ShowBattleResult(this.BattleState, () =>
                    {
                        this.FadeController.ShowFinalFade(() =>
                        {
                            Settings.PVPSettings.NextBattle(defeatedCurrentEnemy);
                            SceneSwitcher.Instance.ReloadScene();
                        });
                    });
                }
            }
        }
    }

    #region API

    /// <summary>
    /// Speed goes back to 1 and the battle is paused before the active scene reloads; the new
    /// controller's Awake sets timeScale to 1 again.
    /// </summary>
    public void RestartBattle()
    {
        BattleSpeed = 1;
        IsBattlePaused = true;
        SceneSwitcher.Instance.LoadScene(SceneManager.GetActiveScene().name, null, true);
    }

    public TeamContent GetTeam(UnitTeam team)
    {
        switch (team)
        {
            case UnitTeam.Left:
                return LeftTeam;
            case UnitTeam.Right:
            case UnitTeam.Bandit:
                return RightTeam;
            case UnitTeam.Neutral:
                return NeutralTeam;
            default:
                // Only Left, Right (Bandit is the right team) and Neutral are valid; any other value
                // throws.
                throw new UnityException();
        }
    }

    /// <summary>
    /// Only Left and Right have an opposing team; Neutral, Bandit and every other value throw.
    /// </summary>
    public TeamContent GetOtherTeam(UnitTeam team)
    {
        switch (team)
        {
            case UnitTeam.Left:
                return RightTeam;
            case UnitTeam.Right:
                return LeftTeam;
            default:
                throw new UnityException();
        }
    }

    /// <summary>
    /// Returns false while the battle is in progress, and for any team other than Left or Right.
    /// </summary>
    public bool IsTeamWon(UnitTeam team)
    {
        if (team == UnitTeam.Left)
            return BattleState == BattleStateEnum.LeftTeamWon;
        if (team == UnitTeam.Right)
            return BattleState == BattleStateEnum.RightTeamWon;
        return false;
    }

    /// <summary>
    /// The first call wins and later calls return at once. beforeFade runs after ExitProcessBegin
    /// and before the fade. Music is stopped here only when there is no fade.
    /// </summary>
    public void ExitFromBattle(bool restart, bool showFade, Action beforeFade = null)
    {
        if (ExitProcessStarted)
            return;

        ExitProcessStarted = true;
        ExitProcessBegin();

        beforeFade?.Invoke();

        if (showFade)
        {
            FadeController.ShowFinalFade(() => CompleteExitFromBattle(restart));
        }
        else
        {
            AudioPlayer.Instance.StopMusic();
            CompleteExitFromBattle(restart);
        }
    }

    /// <summary>
    /// Restart takes priority over everything else. The ad scene loads only after a left-team win
    /// when the ad manager allows it; in every other case the map loads.
    /// </summary>
    private void CompleteExitFromBattle(bool restart)
    {
        if (restart)
        {
            RestartBattle();
        }
        else if (BattleState == BattleStateEnum.LeftTeamWon && AdBreakManager.Instance.CanShowAd)
        {
            SceneSwitcher.Instance.LoadScene("AdBreak", null, false);
        }
        else
        {
            SceneSwitcher.Instance.LoadScene("Map", null, true);
        }
    }

    /// <summary>
    /// Its values are fixed once it is constructed. The campaign left team fills all five; the
    /// campaign right team has only a spawner and a base; the PvP teams and the neutral team have
    /// only a spawner.
    /// </summary>
    public class TeamContent
    {
        public TeamContent(
            UnitTeam team, Spawner spawner, CommonBaseBehaviour @base,
            WaterManager waterManager, BattleBus battleBus)
        {
            this.Team = team;
            this.Spawner = spawner;
            this.Base = @base;
            this.WaterManager = waterManager;
            this.BattleBus = battleBus;
        }

        public UnitTeam Team { get; private set; }
        public Spawner Spawner { get; private set; }
        public CommonBaseBehaviour Base { get; private set; }
        public WaterManager WaterManager { get; private set; }
        public BattleBus BattleBus { get; private set; }
    }

    /// <summary>
    /// The flag is set before the leaves spawn, whether or not InitLeafManager enabled the leaf
    /// manager.
    /// </summary>
    public void InitFinalWave()
    {
        WasFinalWave = true;
        LeafManager.SpawnForFinalWave();
    }

    #endregion
}
