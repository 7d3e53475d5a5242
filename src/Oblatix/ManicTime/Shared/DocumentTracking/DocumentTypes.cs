namespace Oblatix.ManicTime.Shared.DocumentTracking
{
    /// <summary>
    /// Names of the well-known document types.
    /// </summary>
    public static class DocumentTypes
    {
        public const string WebSite = "WebSite";
        public const string File = "File";
    }
}
