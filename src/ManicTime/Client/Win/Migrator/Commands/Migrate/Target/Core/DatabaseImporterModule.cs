using Autofac;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    /// <summary>
    /// Registers the importer MigrationStartupService takes.
    /// </summary>
    public class DatabaseImporterModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DatabaseImporter>();
        }
    }
}
