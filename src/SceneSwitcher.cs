using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes by name.
/// </summary>
public class SceneSwitcher
{
    private static SceneSwitcher instance = new SceneSwitcher();

    public static SceneSwitcher Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// onLoaded runs once the new scene is built; unloadUnusedAssets frees what the old scene left.
    /// </summary>
    public void LoadScene(string sceneName, Action onLoaded, bool unloadUnusedAssets)
    {
        Debug.Log("SceneSwitcher: load " + sceneName);
        SceneManager.LoadScene(sceneName);
        if (unloadUnusedAssets)
            Resources.UnloadUnusedAssets();
        if (onLoaded != null)
            onLoaded();
    }

    public void ReloadScene()
    {
        LoadScene(SceneManager.GetActiveScene().name, null, false);
    }
}
