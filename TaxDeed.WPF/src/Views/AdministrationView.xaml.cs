/*
 * Code-behind for the administration view. It unsubscribes a ViewModelBase data context from its
 * events and reaches the event aggregator and other services through the ServiceContainer
 * singleton.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for AdministrationView.xaml
    /// </summary>
    public partial class AdministrationView : IUnSubscribe
    {
        public AdministrationView()
        {
            InitializeComponent();
        }
        public void RemoveEvents()
        {
            // Nothing happens when the DataContext is null or of another type.
            if (!(DataContext is ViewModelBase viewModel))
            {
                return;
            }
            viewModel.UnSubscribeToEvents();
        }

        /// <summary>
        /// Resolved again on each read; no reference is kept.
        /// </summary>
        protected IEventAggregator EventAggregator => GetService<IEventAggregator>();

        protected T GetEvent<T>() where T : EventBase, new()
        {
            return EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>()
            where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }
    }
}
