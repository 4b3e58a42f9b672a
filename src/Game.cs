using System;
using Leaderboards;
using SaveGame;
using UnityEngine;

/// <summary>
/// The bootstrap object of the first scene: lives for the whole run, carries the game-wide events,
/// and starts the game's services once per run.
/// </summary>
public class Game : MonoBehaviour
{
    public event Action Updated = () => { };

    public event Action ScreenResizing = () => { };

    public event Action ApplicationResumed = () => { };

    [SerializeField] private FlyingRewardAnimator flyingRewardAnimator;

    private static bool servicesStarted;

    private int screenWidth;
    private int screenHeight;

    public static Game Instance { get; private set; }

    /// <summary>
    /// False in development builds, which shorten the weekly event and allow the debug switches.
    /// </summary>
    public static bool IsProduction { get; set; } = true;

    public FlyingRewardAnimator FlyingRewardAnimator
    {
        get { return flyingRewardAnimator; }
    }

    public LightsStorage LightsStorage { get; private set; }

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        LightsStorage = new LightsStorage();
        Updated += ConfigAndDateLoader.Instance.Update;

        if (!servicesStarted)
        {
            servicesStarted = true;
            StartServices();
        }
    }

    /// <summary>
    /// Loads the save, signs in, and asks for the web config and the date; the services that wait
    /// for them subscribe first.
    /// </summary>
    private void StartServices()
    {
        ISaveable[] saveables =
        {
            Settings.Instance, MoneyManager.Instance, RankStorage.Instance, MissionsStorage.Instance, UnitsManager.Instance,
            UnitUpgradeManager.Instance, BattleItemUpgradeManager.Instance, ItemStorage.Instance, CarPartsManager.Instance,
            PaintManager.Instance, Shop.Instance, DiscountsManager.Instance, DropManager.Instance, AchievementService.Instance,
            WeeklyEventManager.Instance,
        };
        foreach (ISaveable saveable in saveables)
            SaveGameService.Instance.Register(saveable);

        SyncManager.Instance.Init();
        AchievementService.Instance.Init();
        AdManager.Instance.Init();
        SpecialQuestManager.Instance.Init();
        DiscountsManager.Instance.Init();
        WeeklyEventManager.Instance.Init();

        // The web config's readers that nothing else makes before it arrives.
        CommonReader[] readers = { WeeklyEventBarricadeLevelsDataReader.Instance, PersonalWeeklyEventRewardsMgr.Instance };
        Debug.Log("Game: services started, " + readers.Length + " event config readers");

        SaveGameService.Instance.Load();
        LeaderboardService.Instance.Authenticate();
        ConfigAndDateLoader.Instance.Load();
    }

    private void Update()
    {
        if (Screen.width != screenWidth || Screen.height != screenHeight)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;
            ScreenResizing();
        }

        Updated();
    }

    private void OnApplicationPause(bool paused)
    {
        if (!paused)
            ApplicationResumed();
        else
            SaveGameService.Instance.Save();
    }

    private void OnApplicationQuit()
    {
        SaveGameService.Instance.Save();
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(Instance, this))
            Instance = null;
    }
}
