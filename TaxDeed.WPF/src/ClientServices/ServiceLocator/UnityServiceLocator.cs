/*
 * Adapts a private Unity container to ISimpleServiceLocator. Every method forwards to a single
 * Unity register or resolve call.
 */
using Unity;
using Unity.Lifetime;

namespace TaxDeed.WPF.ClientServices.ServiceLocator
{
    using System;

    /// <summary>
    /// Implementation of Unity as the service locator.
    /// </summary>
    public class UnityServiceLocator : ISimpleServiceLocator
    {
        private readonly IUnityContainer unityContainer;

        public UnityServiceLocator()
        {
            unityContainer = new UnityContainer();
        }

        #region Implementation of ISimpleServiceLocator

        public T Get<T>()
        {
            return unityContainer.Resolve<T>();
        }

        public object Get(Type type)
        {
            return unityContainer.Resolve(type);
        }

        public T Get<T>(string key)
        {
            return unityContainer.Resolve<T>(key);
        }

        public void Inject<T>(T instance)
        {
            // The externally controlled lifetime makes Unity hold only a weak reference, so the
            // instance must be kept alive elsewhere to stay resolvable.
            unityContainer.RegisterInstance(instance, new ExternallyControlledLifetimeManager());
        }

        public void InjectAsSingleton<T>(T instance)
        {
            // RegisterInstance defaults to a container-controlled lifetime, so the container holds
            // the instance and returns it for every resolve of T.
            unityContainer.RegisterInstance(instance);
        }

        public void Register<TInterface, TImplementor>() where TImplementor : TInterface
        {
            // This is a transient registration: each Get of TInterface builds a new TImplementor.
            unityContainer.RegisterType<TInterface, TImplementor>();
        }

        public void Register<TInterface, TImplementor>(string key) where TImplementor : TInterface
        {
            unityContainer.RegisterType<TInterface, TImplementor>(key);
        }

        public void RegisterAsSingleton<TInterface, TImplementor>() where TImplementor : TInterface
        {
            // One TImplementor is created on the first resolve and reused for the container's
            // lifetime.
            unityContainer.RegisterType<TInterface, TImplementor>(new ContainerControlledLifetimeManager());
        }

        #endregion
    }
}
