using UnityEngine;

/// <summary>
/// A system message box for errors the player should report; here it goes to the log.
/// </summary>
public class NativeAlert
{
    private static NativeAlert instance = new NativeAlert();
    public static NativeAlert Instance { get { return instance; } }

    public void Show(string message)
    {
        Debug.LogWarning("Alert: " + message);
    }
}
