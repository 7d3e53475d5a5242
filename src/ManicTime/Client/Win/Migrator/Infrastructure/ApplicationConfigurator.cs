/*
 * Collects assemblies and existing instances, then builds one Autofac container and wraps it in a
 * service locator. Each assembly becomes a module-resolver module, and each instance is registered
 * under the service types gathered for it. A SQLite database provider and the container itself are
 * also registered. The With methods return the configurator for chaining, but anything added after
 * Configure is never registered, and Configure may run only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.Ioc;
using Oblatix.ManicTime.Shared.ModuleServices;
using Shared.Storage.Sqlite;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    public class ApplicationConfigurator
    {
        readonly List<Assembly> assemblies = new List<Assembly>();
        /// <summary>
        /// Keys use the instance's Equals and GetHashCode, so two instances that compare equal
        /// share one list of service types.
        /// </summary>
        readonly Dictionary<object,List<Type>> instances = new Dictionary<object, List<Type>>();
        bool lockConfigurator;

        public ApplicationConfigurator WithAssembly(Assembly assembly)
        {
            if (assemblies.Contains(assembly))
            {
                throw new InvalidOperationException("You already using this assembly " + assembly);
            }
            assemblies.Add(assembly);
            return this;
        }

        public ApplicationConfigurator WithInstance(object instance)
        {
            // Calling GetType on a null instance throws NullReferenceException before the
            // overload's ArgumentNullException check is reached.
            return WithInstance(instance, instance.GetType());
        }

        public ApplicationConfigurator WithInstance<TService>(object instance)
        {
            return WithInstance(instance, typeof(TService));
        }

        public ApplicationConfigurator WithInstance(object instance, params Type[] serviceTypes)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            List<Type> serviceTypesList;
            if (!instances.TryGetValue(instance, out serviceTypesList))
            {
                serviceTypesList = new List<Type>();
                instances.Add(instance,serviceTypesList);
            }
            // Repeated calls for the same instance append types without removing duplicates, e.g.
            // adding x as A and then x as B registers x once as both A and B.
            serviceTypesList.AddRange(serviceTypes);
            return this;
        }

        public IServiceLocator Configure()
        {
            if (lockConfigurator)
            {
                throw new InvalidOperationException("You already configured container");
            }
            // The lock is set before building, so a second call throws even if the first call's
            // Build failed.
            lockConfigurator = true;
            var builder = new ContainerBuilder();
            RegisterAssemblies(builder);
            builder.RegisterModule(new AutofacDependencyResolverModule());
            IContainer container = null;
            EnumerableHelper.Each(instances, pair =>
            {
                builder.RegisterInstance(pair.Key).As(pair.Value.ToArray());
            });
            builder.RegisterType<SqliteDatabaseProvider>().AsSelf().As<ISqliteDatabaseProvider>();
            // The lambda captures the local variable and only runs on resolution, after Build has
            // assigned it, so resolving IContainer returns this container.
            builder.Register(c => container).As<IContainer>();
            container = builder.Build();
            return new AutofacServiceLocator(container);
        }

        void RegisterAssemblies(ContainerBuilder builder)
        {
            // One resolver module is registered per assembly, in the order WithAssembly was
            // called.
            foreach(var assembly in assemblies)
                builder.RegisterModule(new AutofacModuleServiceModuleResolverModule(assembly));
        }
    }
}
