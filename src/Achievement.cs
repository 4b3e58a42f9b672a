/// <summary>
/// The game's achievements, in the order of AchievementService's table.
/// </summary>
public enum Achievement
{
    Win3Stars,
    BarrelKill,
    FirstUpgrade,
    Kill100Zombies,
    UseXRay,
    OpenMilitaryPack,
    BuyFromSeller,
    KillUndeadMolotov,
    Find20Items,
    MeetRobber,
    Freeze3Zombies,
    Rank12,
    Count,
}
