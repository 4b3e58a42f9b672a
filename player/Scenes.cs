using UnityEngine;
using UnityEngine.SceneManagement;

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
        if (options.Seed.HasValue)
            Random.InitState(options.Seed.Value);

        SceneManager.RegisterBuilder("Battle", BattleScene.Build);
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
    /// The first scene's object: Game, with the music player, kept for the whole run.
    /// </summary>
    private static void CreateBootstrap()
    {
        var game = SceneObjects.Create("Game");
        var musicSource = SceneObjects.Create("Music", game.transform, typeof(AudioSource)).GetComponent<AudioSource>();

        var audioPlayer = game.AddComponent<AudioPlayer>();
        SerializedFields.Set(audioPlayer, "musicSource", musicSource);
        SerializedFields.Set(audioPlayer, "tracks", new[]
        {
            AudioClip.Blank("music_battle_pve_normal", 120f),
            AudioClip.Blank("music_christmas", 120f)
        });
        game.AddComponent<Game>();
        SceneObjects.Activate();
    }
}
