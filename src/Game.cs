using System;
using UnityEngine;

/// <summary>
/// The bootstrap object of the first scene: lives for the whole run and carries the game-wide events.
/// </summary>
public class Game : MonoBehaviour
{
    public event Action Updated = () => { };

    public event Action ScreenResizing = () => { };

    public event Action ApplicationResumed = () => { };

    private int screenWidth;
    private int screenHeight;

    public static Game Instance { get; private set; }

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
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(Instance, this))
            Instance = null;
    }
}
