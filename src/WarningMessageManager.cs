using UnityEngine;

/// <summary>
/// Short messages for the player, such as a failed action.
/// </summary>
public class WarningMessageManager
{
    private static WarningMessageManager instance = new WarningMessageManager();
    public static WarningMessageManager Instance { get { return instance; } }

    public void ShowMessage(string message)
    {
        Debug.Log("WarningMessageManager: " + message);
    }
}
