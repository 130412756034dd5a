/*
 * Gives view models a shared base: change notification, a message box service resolved at
 * construction, and access to services and Prism events through the global service container.
 */
using System.ComponentModel;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.ClientServices.MessageboxService;
using TaxDeed.WPF.ClientServices.ServiceLocator;

namespace TaxDeed.WPF.Utility
{
    /// <summary>
    /// ViewModel base class.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void UnSubscribeToEvents()
        {
        }

        protected IMessageBoxService _messageBoxService;

        public ViewModelBase()
        {
            // At design time the service is not resolved and stays null.
            if (!NavigationController.IsInDesignMode)
                _messageBoxService = SimpleServiceLocator.Instance.Get<IMessageBoxService>();
        }

        protected IEventAggregator EventAggregator
        {
            get { return this.GetService<IEventAggregator>(); }
        }

        /// <summary>
        /// Fetches the aggregator on each call; Prism returns one event instance per type, so
        /// publishers and subscribers meet on it.
        /// </summary>
        protected T GetEvent<T>() where T : EventBase, new()
        {
            return this.EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        public string OpenActiveCaseLabel => Singleton.Setting.OpenActiveCaseLabel;

        public string AddonNewCaseLabel => $"Add on New {Singleton.Setting.CaseLabel}";

    }
}
