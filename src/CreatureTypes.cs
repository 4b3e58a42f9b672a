/// <summary>
/// The kind of a wave deck entry.
/// </summary>
public enum CreatureTypes
{
    Runner
}
