using System.Collections.Generic;

/// <summary>
/// A platform's achievements service, which keeps progress either in percents or in steps.
/// </summary>
public interface INativeAchievements
{
    bool IsAchievementsInPercents();

    void LoadAllAsPercents(NativeAchievementsLoadedAsPercents callback);

    void LoadAllAsSteps(NativeAchievementsLoadedAsSteps callback);

    void PostAsPercents(Dictionary<string, float> achievements);

    /// <summary>
    /// Steps are running totals; -1 unlocks a single-step achievement.
    /// </summary>
    void PostAsSteps(Dictionary<string, int> achievements);

    void ResetAll();

    void Show();
}
