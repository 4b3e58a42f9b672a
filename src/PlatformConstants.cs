/// <summary>
/// Fixed values of the native platforms.
/// </summary>
public static class PlatformConstants
{
    /// <summary>
    /// The companion game's deep link.
    /// </summary>
    public const string DeeplinkDA = "companion-da://open";
}
