/*
 * Holds one process-wide object per type in a lock-guarded dictionary, reached through the static
 * Instance. A service is fetched with the same generic type argument it was added under.
 */
namespace TaxDeed.WPF.ClientServices.Container
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Service container used for holding global interface implementations
    /// </summary>
    public class ServiceContainer
    {
        public static readonly ServiceContainer Instance = new ServiceContainer();

        private readonly object _lockObject = new object();
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        private ServiceContainer()
        {
        }

        public bool IsEmpty
        {
            get
            {
                lock (_lockObject)
                    return _services.Count == 0;
            }
        }

        public void AddService<T>(T service) where T : class
        {
            lock (_lockObject)
                _services[typeof(T)] = service;
        }

        public T GetService<T>() where T : class
        {
            object result;
            lock (_lockObject)
                _services.TryGetValue(typeof(T), out result);
            // This is null when nothing was added for T, because TryGetValue leaves result null on
            // a miss.
            return result as T;
        }
    }
}
