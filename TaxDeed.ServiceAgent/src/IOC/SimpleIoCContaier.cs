namespace TaxDeed.ServiceAgent.IOC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Simple IOC Container (Uses constructor dependency injection)
    /// </summary>
    public class SimpleIoCContaier : IIOCContainer
    {
        /// <summary>
        /// Types dictionary
        /// </summary>
        private readonly IDictionary<Type, Type> types = new Dictionary<Type, Type>();

        /// <summary>
        /// Registers the implementation for a contract type
        /// </summary>
        /// <typeparam name="TContract">Type to resolve</typeparam>
        /// <typeparam name="TImplementation">Type to implementation</typeparam>
        public void Register<TContract, TImplementation>()
        {
            // A second registration for the same contract overwrites the first.
            this.types[typeof(TContract)] = typeof(TImplementation);
        }

        /// <summary>
        /// Resolves instance for type
        /// </summary>
        /// <typeparam name="T">Item Type</typeparam>
        /// <returns>instance</returns>
        public T Resolve<T>()
        {
            return (T)this.Resolve(typeof(T));
        }

        /// <summary>
        /// Performs actual resolve
        /// </summary>
        /// <param name="contract">Item contract</param>
        /// <returns>instance</returns>
        public object Resolve(Type contract)
        {
            // Throws KeyNotFoundException when the contract was never registered, including for
            // constructor parameters resolved recursively.
            Type implementation = this.types[contract];

            // Takes whichever public constructor reflection returns first, so with several
            // constructors the one chosen is not fixed by this code.
            ConstructorInfo constructor = implementation.GetConstructors()[0];

            var constructorParameters = constructor.GetParameters();
            // A parameterless constructor is built directly without resolving anything.
            if (constructorParameters.Length == 0)
            {
                return Activator.CreateInstance(implementation);
            }

            var parameters = new List<object>(constructorParameters.Length);
            foreach (ParameterInfo parameterInfo in constructorParameters)
            {
                // Each parameter is resolved recursively; a cycle between registered types
                // recurses until the stack overflows.
                parameters.Add(this.Resolve(parameterInfo.ParameterType));
            }

            // A new instance is built on every call; nothing is cached.
            return constructor.Invoke(parameters.ToArray());
        }

        /// <summary>
        /// Keyed registration is not supported by this container
        /// </summary>
        /// <typeparam name="TContract">The contract that will be used</typeparam>
        /// <typeparam name="TImplementation">The type to resolve the contract to</typeparam>
        /// <param name="key">The key we are using to resolve the instance to be created</param>
        public void Register<TContract, TImplementation>(string key)
        {
            // This container has no keys, so ConfigureContainer.Configure cannot be used with it.
            throw new NotSupportedException("Keyed registration is not supported by this container.");
        }

        /// <summary>
        /// Registration with injectors is not supported by this container
        /// </summary>
        /// <param name="injectors"></param>
        public void Register<TContract, TImplementation>(params object[] injectors)
        {
            throw new NotSupportedException("Registration with injectors is not supported by this container.");
        }

        /// <summary>
        /// Keyed registration with injectors is not supported by this container
        /// </summary>
        /// <param name="key">The key to use, since we allow multiple instances registrations of TContract/TImplementations mapping</param>
        /// <param name="injectors"></param>
        public void Register<TContract, TImplementation>(string key, params object[] injectors)
        {
            throw new NotSupportedException("Keyed registration is not supported by this container.");
        }

        /// <summary>
        /// Keyed resolution is not supported by this container
        /// </summary>
        /// <param name="contract">The contract that will be used</param>
        /// <param name="key">The key name we used to map the contract to the concrete type</param>
        /// <returns>The interface mapped to a concrete type</returns>
        public object Resolve(Type contract, string key)
        {
            throw new NotSupportedException("Keyed resolution is not supported by this container.");
        }

        /// <summary>
        /// Keyed resolution is not supported by this container
        /// </summary>
        /// <typeparam name="T">The contract type that will be requested</typeparam>
        /// <param name="key">The key we are using to resolve the instance to be created</param>
        /// <returns>The specified type</returns>
        public T Resolve<T>(string key)
        {
            throw new NotSupportedException("Keyed resolution is not supported by this container.");
        }
    }
}
