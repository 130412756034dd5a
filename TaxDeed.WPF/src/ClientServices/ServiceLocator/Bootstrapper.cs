/*
 * Sets up the app's service locator by installing a new Unity-backed locator, then registering
 * MessageBoxService for IMessageBoxService. This must run before any use of
 * SimpleServiceLocator.Instance, which stays null until it is set.
 */
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.ClientServices.MessageboxService;
using TaxDeed.WPF.ViewModels;

namespace TaxDeed.WPF.ClientServices.ServiceLocator
{
    using global::TaxDeed.WPF.ClientServices.Container;
    using global::TaxDeed.WPF.ClientServices.ServiceLocator;

    public class Bootstrapper
    {
        public static void InitializeIoc()
        {
            // Setup Dependency Injection Container/Interface/Implimentation
            SimpleServiceLocator.SetServiceLocatorProvider(new UnityServiceLocator());


            //Register Messagebox Service
            SimpleServiceLocator.Instance.Register<IMessageBoxService, MessageBoxService>();
        }
    }
}
