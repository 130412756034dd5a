/*
 * Container-neutral contract for resolving services by type, type argument or key. It also covers
 * injecting existing instances and registering implementations, optionally as singletons.
 */
namespace TaxDeed.WPF.ClientServices.ServiceLocator
{
    using System;

    public interface ISimpleServiceLocator
    {
        T Get<T>();

        object Get(Type type);

        T Get<T>(string key);

        void Inject<T>(T instance);

        void InjectAsSingleton<T>(T instance);

        void Register<TInterface, TImplementor>() where TImplementor : TInterface;

        void Register<TInterface, TImplementor>(string key) where TImplementor : TInterface;

        void RegisterAsSingleton<TInterface, TImplementor>() where TImplementor : TInterface;
    }
}
