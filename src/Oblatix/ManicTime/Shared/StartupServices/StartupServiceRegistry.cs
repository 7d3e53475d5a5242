/*
 * Keeps start-up service types in the order Add is called. A type added twice is resolved and
 * started twice. Enable only sets the flag.
 */
using System;
using System.Collections.Generic;

namespace Oblatix.ManicTime.Shared.StartupServices
{
    public class StartupServiceRegistry : IStartupServiceRegistry
    {
        readonly List<Type> serviceTypes = new List<Type>();

        public bool IsEnabled { get; private set; }

        public IReadOnlyList<Type> ServiceTypes => serviceTypes;

        public IStartupServiceRegistry Add<T>() where T : IStartupService
        {
            serviceTypes.Add(typeof(T));
            return this;
        }

        public void Enable()
        {
            IsEnabled = true;
        }
    }
}
