/*
 * Declares a container contract for mapping a contract type to an implementation, optionally under
 * a string key and with injectors, and for resolving instances by type and optional key.
 */
namespace TaxDeed.ServiceAgent.IOC
{
    public interface IIOCContainer
    {
        void Register<TContract, TImplementation>();

        void Register<TContract, TImplementation>(string key);

        void Register<TContract, TImplementation>(params object[] injectors);

        void Register<TContract, TImplementation>(string key, params object[] injectors);

        object Resolve(System.Type contract);

        T Resolve<T>();

        object Resolve(System.Type contract, string key);

        T Resolve<T>(string key);
    }
}
