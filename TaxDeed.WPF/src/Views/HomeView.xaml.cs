/*
 * Code-behind for a user control that keeps the most recently built instance in a static field for
 * GetInstance and lets its view model drop event subscriptions through RemoveEvents. It reaches
 * Prism's event aggregator and other services through the shared ServiceContainer each time they
 * are asked for. When loaded, it has its HomeViewModel data context update the title bar color.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TaxDeed.WPF.Utility;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl, Utility.IUnSubscribe
    {
        /// <summary>
        /// Only the latest instance is held, because each new HomeView overwrites this field.
        /// </summary>
        private static HomeView _this;
        public HomeView()
        {

            _this = this;
            InitializeComponent();
        }

        public static HomeView GetInstance()
        {
            return _this;
        }

        /// <summary>
        /// If the DataContext is not a ViewModelBase, including when it is null, this returns
        /// without doing anything.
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
        protected IEventAggregator EventAggregator
        {
            get
            {
                // This is resolved from the container on every access, not stored.
                return GetService<IEventAggregator>();
            }
        }

        /// <summary>
        /// Gets a specified event
        /// </summary>
        /// <typeparam name="T">Event Type</typeparam>
        /// <returns>An instance of the event</returns>
        protected T GetEvent<T>() where T : EventBase, new()
        {
            return EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>()
            where T: class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        /// <summary>
        /// The DataContext must be a HomeViewModel by the time the control loads.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModels.HomeViewModel).UpdateTitleBarColor();
        }
    }
}
