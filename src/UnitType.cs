/// <summary>
/// Kinds of unit; IsStandingUnit treats Base and Support as units that never move.
/// </summary>
public enum UnitType
{
    Human,
    Zombie,
    Support,
    Base
}
