/*
 * Code-behind for a preferences user control that has no behavior of its own beyond shared view
 * plumbing. RemoveEvents asks a ViewModelBase data context to unsubscribe from its events.
 * EventAggregator, GetEvent and GetService reach Prism events and other services through the
 * shared ServiceContainer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for PreferencesView.xaml
    /// </summary>
    public partial class PreferencesView : UserControl, Utility.IUnSubscribe
    {
        public PreferencesView()
        {
            InitializeComponent();

        }

        /// <summary>
        /// If the DataContext is not a ViewModelBase, including null, this has no effect.
        /// </summary>
        public void RemoveEvents()
        {
            ViewModelBase vm = this.DataContext as ViewModelBase;
            if (vm == null)
                return;

            vm.UnSubscribeToEvents();
        }

        /// <summary>
        /// Gets the event aggregator
        /// </summary>
        protected Microsoft.Practices.Prism.Events.IEventAggregator EventAggregator
        {
            get
            {
                return GetService<Microsoft.Practices.Prism.Events.IEventAggregator>();
            }
        }

        /// <summary>
        /// Gets a specified event
        /// </summary>
        /// <typeparam name="T">Event Type</typeparam>
        /// <returns>An instance of the event</returns>
        protected T GetEvent<T>() where T : Microsoft.Practices.Prism.Events.EventBase, new()
        {
            // Each call resolves the aggregator from the container again, then returns that
            // aggregator's event of type T.
            return EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>()
            where T : class
        {
            return ClientServices.Container.ServiceContainer.Instance.GetService<T>();
        }
    }
}
