/// <summary>
/// The program's own strings are kept hidden from a reader; each id gives back a stable token of
/// its own ("#" and the id), and no table of the original text exists here.
/// </summary>
internal static class StringResourceLoader
{
    public static string LookupString(int id)
    {
        return "#" + id;
    }
}

/// <summary>
/// The program's own numbers are kept hidden from a reader; each index gives back itself.
/// </summary>
internal static class EmbeddedData
{
    public static int GetInt(int index)
    {
        return index;
    }
}
