using Autofac;

namespace Oblatix.ManicTime.Shared.Ioc
{
    /// <summary>
    /// Lets components ask for the container as an IServiceLocator.
    /// </summary>
    public class AutofacDependencyResolverModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => new AutofacServiceLocator(c.Resolve<ILifetimeScope>())).As<IServiceLocator>();
        }
    }
}
