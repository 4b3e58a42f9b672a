using UnityEngine;

/// <summary>
/// The device's local time, which a tester can shift from the debug menu (Settings.LocalSave).
/// </summary>
public static class TimeManager
{
    public static bool IsDebugActive { get; private set; }

    public static void ActivateDebug()
    {
        IsDebugActive = true;

        var save = Settings.Instance.LocalSave;
        var local = ConfigAndDateLoader.Instance.NTPBasedDate + save.DebugLocalTimeOffset + save.DebugTimeZoneOffset;
        Debug.Log("TimeManager: debug time on, local time " + local.ToString("dd MMM HH:mm:ss"));
    }
}
