/*
 * Links the game's achievement interface to Play Games in percent form only: loads come back as a
 * float map, each post is a separate report whose failure is only logged, and the step-based calls
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Achievements on Google Play Games, which reports progress in percents.
/// </summary>
public class GooglePlayGames : INativeAchievements
{
    public bool IsAchievementsInPercents()
    {
        return true;
    }

    public void LoadAllAsPercents(NativeAchievementsLoadedAsPercents callback)
    {
        // Builds a new dictionary from the results and turns each value into a float; ToDictionary
        // throws if a key repeats.
        PlayGamesPlatform.LoadAchievements(list => callback(list.ToDictionary(p => p.Key, p => (float)p.Value)));
    }

    public void LoadAllAsSteps(NativeAchievementsLoadedAsSteps callback)
    {
        throw new NotSupportedException("GooglePlayGames keeps achievements in percents");
    }

    public void PostAsPercents(Dictionary<string, float> achievements)
    {
        foreach (KeyValuePair<string, float> pair in achievements)
        {
            // The key is copied into a local, so the callback logs the id it belongs to.
            string id = pair.Key;
            PlayGamesPlatform.ReportProgress(id, pair.Value, success =>
            {
                if (!success)
                    Debug.LogWarning("GooglePlayGames: posting " + id + " failed");
            });
        }
    }

    public void PostAsSteps(Dictionary<string, int> achievements)
    {
        throw new NotSupportedException("GooglePlayGames keeps achievements in percents");
    }

    public void ResetAll()
    {
        PlayGamesPlatform.ResetAllAchievements();
    }

    public void Show()
    {
        PlayGamesPlatform.ShowAchievementsUI();
    }
}
