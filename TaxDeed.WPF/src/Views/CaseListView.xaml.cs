/*
 * Code-behind for the case list view. It asks a ViewModelBase data context to drop its event
 * subscriptions and gets events and services from the shared ServiceContainer instance.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for CaseListView.xaml
    /// </summary>
    public partial class CaseListView : IUnSubscribe
    {
        public CaseListView()
        {
            InitializeComponent();
        }
        public void RemoveEvents()
        {
            // Any other or missing DataContext leaves subscriptions untouched.
            if (!(DataContext is ViewModelBase caseListVM))
            {
                return;
            }
            caseListVM.UnSubscribeToEvents();
        }

        /// <summary>
        /// Each access queries the container anew.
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
