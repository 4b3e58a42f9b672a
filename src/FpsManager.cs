using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The frame rate: high while anyone asks for it (a battle, an animated menu), low otherwise.
/// </summary>
public class FpsManager
{
    public const int HighFps = 60;
    public const int LowFps = 30;

    private static FpsManager instance = new FpsManager();

    private readonly List<string> requests = new List<string>();

    public static FpsManager Instance
    {
        get { return instance; }
    }

    public void PushHighFps(string requester)
    {
        requests.Add(requester);
        Apply();
    }

    /// <summary>
    /// Removes one request of the requester; one not made is ignored.
    /// </summary>
    public void PopFps(string requester)
    {
        requests.Remove(requester);
        Apply();
    }

    private void Apply()
    {
        Application.targetFrameRate = requests.Count > 0 ? HighFps : LowFps;
    }
}
