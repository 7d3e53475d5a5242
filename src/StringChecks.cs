/// <summary>
/// Small string tests shared by the mappers.
/// </summary>
internal static class StringChecks
{
    /// <summary>
    /// True for null and for the empty string; whitespace counts as text.
    /// </summary>
    public static bool IsEmpty(string value)
    {
        return string.IsNullOrEmpty(value);
    }
}
