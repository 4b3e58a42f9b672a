/*
 * Stands in for native achievements where no service exists: it reports progress as steps, answers
 * each load at once with an empty dictionary, and ignores posts and resets.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Achievements for platforms without a native service: loads give nothing and posts go nowhere.
/// </summary>
public class AchievementsStub : INativeAchievements
{
    public bool IsAchievementsInPercents()
    {
        // Progress is reported as steps, not percents.
        return false;
    }

    public void LoadAllAsPercents(NativeAchievementsLoadedAsPercents callback)
    {
        // The callback runs before this method returns and gets no entries.
        callback(new Dictionary<string, float>());
    }

    public void LoadAllAsSteps(NativeAchievementsLoadedAsSteps callback)
    {
        callback(new Dictionary<string, int>());
    }

    public void PostAsPercents(Dictionary<string, float> achievements)
    {
    }

    public void PostAsSteps(Dictionary<string, int> achievements)
    {
    }

    public void ResetAll()
    {
    }

    public void Show()
    {
        Debug.Log("AchievementsStub.Show: no native achievements on " + Application.platform);
    }
}
