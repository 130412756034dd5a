namespace TaxDeed.WPF.ClientServices.ServiceLocator
{
    /// <summary>
    ///     The simple service locator design pattern allows for swapping the service locator for your favorite DI tool.
    ///     This simple class is a static reference class ready to hold the configured service locator.
    /// </summary>
    /// <remarks>To configure your Dependency Injection configuration, modify the Bootstrapper.</remarks>
    public class SimpleServiceLocator
    {
        /// <summary>
        /// The set service locator.
        /// </summary>
        /// <param name="simpleServiceLocator">
        /// The simple service locator.
        /// </param>
        public static void SetServiceLocatorProvider(ISimpleServiceLocator simpleServiceLocator)
        {
            // Replaces any earlier provider, and registrations made on the old one do not carry
            // over. Instance is null until this runs, so resolving earlier throws.
            Instance = simpleServiceLocator;
        }

        /// <summary>
        ///     Gets or sets a static instance of the service locator.
        /// </summary>
        public static ISimpleServiceLocator Instance { get; private set; }
    }
}
