/*
 * Runs a registry's start-up steps in child scopes of the Autofac scope it was given. StartAsync
 * records each service as it resolves it and stops at the first Failed result. StopAsync stops
 * what was recorded, newest first, under one shared deadline.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace Oblatix.ManicTime.Shared.StartupServices
{
    /// <summary>
    /// Starts the registry's services one after another, each resolved only when its turn comes (so
    /// it sees what the services before it registered), and stops the started ones in reverse order.
    /// </summary>
    public class StartupServiceController
    {
        readonly IStartupServiceRegistry registry;
        readonly ILifetimeScope lifetimeScope;
        readonly List<IStartupService> startedServices = new List<IStartupService>();

        public StartupServiceController(IStartupServiceRegistry registry, ILifetimeScope lifetimeScope)
        {
            this.registry = registry;
            this.lifetimeScope = lifetimeScope;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            // A registry that is not yet enabled fails the start without resolving any service.
            if (!registry.IsEnabled)
            {
                return StartupServiceStartResult.Failed;
            }

            foreach (var serviceType in registry.ServiceTypes)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var scope = lifetimeScope.BeginLifetimeScope(builder => builder.RegisterType(serviceType));
                var service = (IStartupService)scope.Resolve(serviceType);
                // The service is recorded before its start runs, so a service whose start throws
                // or fails is still stopped later.
                startedServices.Add(service);
                var result = await service.StartAsync(cancellationToken).ConfigureAwait(false);
                // Started and Success both go on to the next type.
                if (result == StartupServiceStartResult.Failed)
                {
                    return StartupServiceStartResult.Failed;
                }
            }

            return StartupServiceStartResult.Completed;
        }

        public async Task StopAsync(TimeSpan timeout, CancellationToken cancellationToken)
        {
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                // One deadline covers all the stops. With a 5-second timeout and three services,
                // the last stop gets only the time the first two left.
                timeoutSource.CancelAfter(timeout);
                for (var i = startedServices.Count - 1; i >= 0; i--)
                {
                    await startedServices[i].StopAsync(timeoutSource.Token).ConfigureAwait(false);
                }
            }
            // This is reached only when every stop returns; if one throws, the list is kept.
            startedServices.Clear();
        }
    }
}
