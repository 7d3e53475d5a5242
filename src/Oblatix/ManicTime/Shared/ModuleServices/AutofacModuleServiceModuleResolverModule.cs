using System;
using System.Linq;
using System.Reflection;
using Autofac;
using Oblatix.ManicTime.Shared.Ioc;

namespace Oblatix.ManicTime.Shared.ModuleServices
{
    /// <summary>
    /// Registers every Autofac module of one assembly that can be made without arguments (the
    /// container's own AutofacDependencyResolverModule apart, which the configurator adds itself).
    /// </summary>
    public class AutofacModuleServiceModuleResolverModule : Autofac.Module
    {
        readonly Assembly assembly;

        public AutofacModuleServiceModuleResolverModule(Assembly assembly)
        {
            this.assembly = assembly;
        }

        protected override void Load(ContainerBuilder builder)
        {
            var moduleTypes = assembly.GetTypes()
                .Where(t => typeof(Autofac.Module).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(AutofacDependencyResolverModule)
                    && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
            foreach (var moduleType in moduleTypes)
            {
                builder.RegisterModule((Autofac.Module)Activator.CreateInstance(moduleType));
            }
        }
    }
}
