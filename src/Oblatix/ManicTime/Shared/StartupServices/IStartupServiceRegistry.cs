using System;
using System.Collections.Generic;

namespace Oblatix.ManicTime.Shared.StartupServices
{
    /// <summary>
    /// The start-up services in the order they start. Nothing starts until the registry is enabled.
    /// </summary>
    public interface IStartupServiceRegistry
    {
        IStartupServiceRegistry Add<T>() where T : IStartupService;

        void Enable();

        bool IsEnabled { get; }

        IReadOnlyList<Type> ServiceTypes { get; }
    }
}
