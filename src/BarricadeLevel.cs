using UnityEngine;

/// <summary>
/// The weekly event barricade's level in battle: it follows the level storage and says which level
/// the barricade is at.
/// </summary>
public static class BarricadeLevel
{
    public static int Shown { get; private set; }

    public static void Init()
    {
        WeeklyEventManager.BarricadeLevels.BarricadeLevelUpped -= Show;
        WeeklyEventManager.BarricadeLevels.BarricadeLevelUpped += Show;
        Show(WeeklyEventManager.BarricadeLevels.CurrentLevel);
    }

    private static void Show(int level)
    {
        Shown = level;
        Debug.Log("Barricade level " + level);
    }
}
