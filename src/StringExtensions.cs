/// <summary>
/// Reads a stored flag: "1" or "true" (any case) is true.
/// </summary>
internal static class StringExtensions
{
    public static bool ToBoolean(this string value)
    {
        return value == "1" || string.Equals(value, "true", System.StringComparison.OrdinalIgnoreCase);
    }
}
