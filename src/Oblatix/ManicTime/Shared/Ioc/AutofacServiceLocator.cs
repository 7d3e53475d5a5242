/*
 * Resolves services from the lifetime scope given at construction, so it sees that scope's
 * registrations and its parents'.
 */
using Autofac;

namespace Oblatix.ManicTime.Shared.Ioc
{
    public class AutofacServiceLocator : IServiceLocator
    {
        readonly ILifetimeScope lifetimeScope;

        public AutofacServiceLocator(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
        }

        public T Resolve<T>()
        {
            return lifetimeScope.Resolve<T>();
        }
    }
}
