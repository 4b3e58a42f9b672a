using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity's scene files: the first scene's bootstrap object and a builder for each scene that the code
/// loads by name.
/// </summary>
public static class Scenes
{
    public static PlayerOptions Options { get; private set; }

    /// <summary>
    /// Resets the engine, applies the options, creates the bootstrap object and loads the options' scene.
    /// </summary>
    public static void Start(PlayerOptions options)
    {
        Options = options;
        Engine.Reset();
        GameData.Register();
        Application.SetPlatform(options.Platform);
        Engine.Trace = options.Trace;
        Game.IsProduction = !options.Development;
        // A new run: no battle set up yet.
        GameController.Settings.Mission = null;
        if (options.Seed.HasValue)
            Random.InitState(options.Seed.Value);
        if (options.Account != null)
            PlayGamesPlatform.SignIn(options.Account, options.Account);

        SceneManager.RegisterBuilder("Battle", BattleScene.Build);
        SceneManager.RegisterBuilder("Map", MapScene.Build);
        SceneManager.RegisterBuilder("AdBreak", AdBreakScene.Build);
        CreateBootstrap();
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(options.Scene);
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("Player: scene " + scene.name + " loaded");
    }

    /// <summary>
    /// The first scene's object: Game, with the music player, the sounds and the flying rewards,
    /// kept for the whole run.
    /// </summary>
    private static void CreateBootstrap()
    {
        var game = SceneObjects.Create("Game");
        var musicSource = SceneObjects.Create("Music", game.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        var flyingRewards = SceneObjects.Create("FlyingRewards", game.transform, typeof(RectTransform)).AddComponent<FlyingRewardAnimator>();
        var rewardIcon = Prefabs.Create("flying_reward_icon");
        rewardIcon.AddComponent<RectTransform>();
        SerializedFields.Set(flyingRewards, "iconPrefab", rewardIcon.AddComponent<Image>());

        var audioPlayer = game.AddComponent<AudioPlayer>();
        SerializedFields.Set(audioPlayer, "musicSource", musicSource);
        SerializedFields.Set(audioPlayer, "tracks", new[]
        {
            AudioClip.Blank("music_battle_pve_normal", 120f),
            AudioClip.Blank("music_christmas", 120f)
        });
        SoundObjects.Create(game);
        SerializedFields.Set(game.AddComponent<Game>(), "flyingRewardAnimator", flyingRewards);
        SceneObjects.Activate();
    }
}
