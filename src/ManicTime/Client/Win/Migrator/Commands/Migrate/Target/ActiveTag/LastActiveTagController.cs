/*
 * Carries the last active tag controller's name into the migration target.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastActiveTagController
    {
        public string Name { get; set; }

        public LastActiveTagController(string name)
        {
            Name = name;
        }
    }
}
