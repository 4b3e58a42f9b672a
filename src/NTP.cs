using System;
using UnityEngine;

/// <summary>
/// The time server's client; the machine's clock stands in for the time server.
/// </summary>
public class NTP
{
    private static NTP instance = new NTP();
    public static NTP Instance { get { return instance; } }

    public void RequestDate()
    {
        DateTime date = DateTime.UtcNow;
        Debug.Log("NTP: date " + date.ToString("u"));
        ConfigAndDateLoader.Instance.SetDate(date);
    }
}
