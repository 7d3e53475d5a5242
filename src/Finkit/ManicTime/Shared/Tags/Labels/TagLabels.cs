namespace Finkit.ManicTime.Shared.Tags.Labels
{
    /// <summary>
    /// Labels that the target keeps among a tag combination's tags.
    /// </summary>
    public static class TagLabels
    {
        /// <summary>
        /// Marks a tag combination as billable.
        /// </summary>
        public const string Billable = "billable";
    }
}
