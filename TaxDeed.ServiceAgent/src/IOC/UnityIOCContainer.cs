/*
 * Keeps one Unity container for each string key and creates it on the first registration under
 * that key. Overloads without a key use the literal "key", so keyless registration and keyless
 * resolution share one container. Every registration gets a new PerResolveLifetimeManager.
 * Resolving works only after something was registered under the same key, because lookup uses the
 * dictionary indexer.
 */
using Unity;
using Unity.Injection;
using Unity.Lifetime;

using System.Collections.Generic;
using System.Linq;

namespace TaxDeed.ServiceAgent.IOC
{
    public class UnityIOCContainer : IIOCContainer
    {
        /// <summary>
        /// Each key maps to its own UnityContainer, so one contract can map to different
        /// implementations under different keys without the mappings overwriting each other.
        /// </summary>
        private readonly IDictionary<string, UnityContainer> _ContainersDictionary;

        public UnityIOCContainer()
        {
            _ContainersDictionary = new Dictionary<string, UnityContainer>();
        }

        public TService Resolve<TService>(string key)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown key; for example,
            // Resolve<IFoo>("a") after only Register<IFoo, Foo>() fails, because that registration
            // went to the container under "key".
            var _UnityContainer = _ContainersDictionary[key];
            return _UnityContainer.Resolve<TService>();
        }

        public object Resolve(System.Type contract, string key)
        {
            var _UnityContainer = _ContainersDictionary[key];
            return _UnityContainer.Resolve(contract);
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(System.Type contract)
        {
            // Keyless resolution reads the container stored under the literal "key", the same one
            // that every keyless Register overload writes to.
            return Resolve(contract, "key");
        }

        public void Register<TFrom, TTo>()
        {
            Register(typeof(TFrom), typeof(TTo));
        }
        public void Register(System.Type TFrom, System.Type TTo)
        {
            Register(TFrom, TTo, "key", new object[] { });
        }

        public void Register(System.Type TFrom, System.Type TTo, string key, params object[] injectors)
        {
            // Containers are created lazily here, so the first Register call for a key is what
            // makes that key resolvable at all.
            if (!_ContainersDictionary.ContainsKey(key))
            {
                UnityContainer unityContainer = new UnityContainer();
                _ContainersDictionary.Add(key, unityContainer);
            }

            // Per-resolve lifetime reuses one instance within a single Resolve call's object
            // graph, while each new Resolve call builds a fresh instance.
            var perResolveLifetimeManager = new PerResolveLifetimeManager();

            // Every injector is applied, and each must be an InjectionMember or the cast
            // throws InvalidCastException.
            if (injectors == null || injectors.Count() == 0)
                _ContainersDictionary[key].RegisterType(TFrom, TTo, perResolveLifetimeManager);
            else
                _ContainersDictionary[key].RegisterType(TFrom, TTo, perResolveLifetimeManager, injectors.Cast<InjectionMember>().ToArray());
        }

        public void Register<TFrom, TTo>(string key)
        {
            Register(typeof(TFrom), typeof(TTo), key, new object[] { });
        }

        public void Register<TFrom, TTo>(params object[] injectors)
        {
            Register(typeof(TFrom), typeof(TTo), "key", injectors);
        }

        public void Register<TFrom, TTo>(string key, params object[] injectors)
        {
            Register(typeof(TFrom), typeof(TTo), key, injectors);
        }
    }
}
