using Autofac;
using ManicTime.Client.Win.Migrator.Commands.Migrate;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.StartupServices;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    /// <summary>
    /// The start: the migrate command's services in their order, and the controller that runs them.
    /// </summary>
    public class StartupModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => new StartupServiceRegistry().AddMigrateCommandStartupServices()).As<IStartupServiceRegistry>().SingleInstance();
            builder.RegisterType<StartupServiceController>().SingleInstance();
            builder.RegisterType<TempFileHandler>();
        }
    }
}
