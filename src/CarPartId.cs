/// <summary>
/// The kinds of bus parts.
/// </summary>
public enum CarPartId
{
    Window1,
    Window2
}
