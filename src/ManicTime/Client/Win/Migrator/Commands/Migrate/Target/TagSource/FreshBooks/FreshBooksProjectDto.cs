namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource.FreshBooks
{
    /// <summary>
    /// A FreshBooks project the tag source offers as tags.
    /// </summary>
    public class FreshBooksProjectDto
    {
        public string ProjectId { get; set; }

        public string Name { get; set; }
    }
}
