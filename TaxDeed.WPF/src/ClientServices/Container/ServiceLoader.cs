namespace TaxDeed.WPF.ClientServices.Container
{
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// Both loaders register a new EventAggregator and replace any earlier one, so subscriptions on
    /// the old aggregator stop receiving events.
    /// </summary>
    public static class ServiceLoader
    {
        /// <summary>
        /// The load design-time services
        /// </summary>
        public static void LoadDesignTimeServices()
        {
            ServiceContainer.Instance.AddService<IEventAggregator>(new EventAggregator());
        }

        /// <summary>
        /// The load run-time services
        /// </summary>
        public static void LoadRuntimeServices()
        {
            ServiceContainer.Instance.AddService<IEventAggregator>(new EventAggregator());
        }
    }
}
