/// <summary>
/// The glows a unit shows over its sprite (BattleUnit.StartMoraleIndication).
/// </summary>
public static class FearAndRageAnimation
{
    public enum AnimationType
    {
        Fear,
        Rage,
        ZombieSpecial,
        Elite
    }
}
