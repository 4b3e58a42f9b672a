/// <summary>
/// The teams a unit can belong to, including Neutral, Bandit and None.
/// </summary>
public enum UnitTeam
{
    Left,
    Right,
    Neutral,
    Bandit,
    None
}
