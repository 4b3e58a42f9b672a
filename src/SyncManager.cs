using System;
using Leaderboards;
using SaveGame;
using UnityEngine;

/// <summary>
/// Keeps the save in step with the player's account: the player counts as logged in and synced
/// once the account is signed in and the save is loaded.
/// </summary>
public class SyncManager
{
    private static SyncManager instance = new SyncManager();
    public static SyncManager Instance { get { return instance; } }

    public event Action<bool> IsLoggedInAndSyncedChanged = (a) => { };

    private bool isLoggedInAndSynced;

    public bool IsLoggedInAndSynced
    {
        get { return isLoggedInAndSynced; }
    }

    /// <summary>
    /// The version of the save that was loaded; a new game has the current version.
    /// </summary>
    public int LoadedSaveGameVersion { get; set; }

    public void Init()
    {
        LeaderboardService.Instance.AuthenticationChanged += UpdateState;
        SaveGameService.Instance.LoadedMultiple += UpdateState;
    }

    /// <summary>
    /// Writes the save now; when forced, also when the player is not logged in.
    /// </summary>
    public void Synchronize(bool force)
    {
        if (force || IsLoggedInAndSynced)
            SaveGameService.Instance.Save();
    }

    private void UpdateState()
    {
        bool value = LeaderboardService.Instance.IsAuthenticated && SaveGameService.Instance.IsLoaded;
        if (value == isLoggedInAndSynced)
            return;

        isLoggedInAndSynced = value;
        Debug.Log("SyncManager: logged in and synced " + value);
        IsLoggedInAndSyncedChanged(value);
    }
}
