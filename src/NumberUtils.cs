/*
 * Formats a whole number with comma group separators, whatever the device culture.
 */
using System.Globalization;

public static class NumberUtils
{
    /// <summary>
    /// E.g. 1234567 gives "1,234,567".
    /// </summary>
    public static string GetGroupSeparatedNumber(int number)
    {
        // "N0" gives no decimals and the invariant culture's comma separator, so -1234 becomes
        // "-1,234".
        return number.ToString("N0", CultureInfo.InvariantCulture);
    }
}
