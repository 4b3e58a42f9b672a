// Stand-in for the Google Play Games plug-in and Game Center: the signed-in account (none unless a
// test or the player's --sign-in signs in) and its achievements as percents.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stands in for the Google Play Games plug-in and Game Center: the account the player has signed
/// in with on the device, and that account's achievements as percents. No account is signed in
/// unless a test or the player's --sign-in calls SignIn.
/// </summary>
public static class PlayGamesPlatform
{
    private class Account
    {
        public string Id;
        public string Name;
        public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
    }

    private static Account deviceAccount;
    private static Account signedIn;

    public static string UserId
    {
        get { return signedIn == null ? null : signedIn.Id; }
    }

    public static string UserName
    {
        get { return signedIn == null ? null : signedIn.Name; }
    }

    /// <summary>
    /// The player signs in on the device; the game sees it at its next Authenticate.
    /// </summary>
    public static void SignIn(string id, string name)
    {
        deviceAccount = new Account { Id = id, Name = name };
    }

    public static void SignOut()
    {
        deviceAccount = null;
        signedIn = null;
    }

    public static void Authenticate(Action<bool> callback)
    {
        signedIn = deviceAccount;
        callback(signedIn != null);
    }

    public static void LoadAchievements(Action<Dictionary<string, double>> callback)
    {
        callback(signedIn == null ? new Dictionary<string, double>() : new Dictionary<string, double>(signedIn.Achievements));
    }

    /// <summary>
    /// Progress only grows, up to 100 percent.
    /// </summary>
    public static void ReportProgress(string id, double percent, Action<bool> callback)
    {
        if (signedIn == null)
        {
            callback(false);
            return;
        }

        double old;
        signedIn.Achievements.TryGetValue(id, out old);
        signedIn.Achievements[id] = Math.Min(100, Math.Max(old, percent));
        Debug.Log("PlayGamesPlatform: " + id + " at " + signedIn.Achievements[id] + "%");
        callback(true);
    }

    public static void ResetAllAchievements()
    {
        if (signedIn != null)
            signedIn.Achievements.Clear();
    }

    public static void ShowAchievementsUI()
    {
        Debug.Log("PlayGamesPlatform: achievements UI" + (signedIn == null ? ", not signed in" : " of " + signedIn.Name));
    }
}
