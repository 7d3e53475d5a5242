namespace Oblatix.ManicTime.Common
{
    public static class Constants
    {
        /// <summary>
        /// Each console entry for the host stands alone on one line between these two marks.
        /// </summary>
        public const string COMMUNICATION_PREFIX = "<<migrator:";
        public const string COMMUNICATION_SUFFIX = ":migrator>>";
    }
}
