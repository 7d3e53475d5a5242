namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag
{
    /// <summary>
    /// The last active tag as the source keeps it (JSON in StateVariables).
    /// </summary>
    public class SourceLastActiveTagController
    {
        public string Name { get; set; }
    }
}
