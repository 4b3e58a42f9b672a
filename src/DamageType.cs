/// <summary>
/// Kinds of damage, each with its own resist share in a creature's Resists.
/// </summary>
public enum DamageType
{
    Common,
    Melee,
    Range,
    Explosion,
    ImmortalBoss
}
