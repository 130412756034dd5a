/*
 * An override window that ticks the winauth box on load when the active connection uses Windows
 * authentication. It then delays focusing the password box with a one-shot timer.
 * PerformDelayedAction stores the action and starts the timer, and the first tick stops the timer
 * and runs the action, about 100 ms after loading. FocusPassword and FocusReason each set focus at
 * once and try again through UIHelper.SetTimeout with 200. The latest instance is kept in a static
 * field for GetInstance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TaxDeed.WPF.Utility;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for OverrideView.xaml
    /// </summary>
    public partial class OverrideView : Window
    {
        private static OverrideView _this;

        public OverrideView()
        {

            _this = this;
            InitializeComponent();
        }

        public static OverrideView GetInstance()
        {
            return _this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (ServiceAgent.ConnectionSingleton.Instance.ActiveConnection.UseWindowsAuthentication)
            {
                winauth.IsChecked = true;
            }

            PerformDelayedAction(FocusPassword);
        }

        public void FocusPassword()
        {
            txtPass.Focus();

            // attempt alternate method to set focus
            UIHelper.SetTimeout(200, () =>
           {
               txtPass.Focus();
           });
        }

        public void FocusReason()
        {
            txtOverrideReason.Focus();

            // attempt alternate method to set focus
            UIHelper.SetTimeout(200, () =>
           {
               txtOverrideReason.Focus();
           });
        }

        /// <summary>
        /// The timer is created on first use of Timer, with a 100 ms interval. As a
        /// System.Windows.Forms.Timer, it raises Tick on the thread that started it, so the action
        /// can work with this window's controls.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        private Action _timerAction;
        public System.Windows.Forms.Timer Timer
        {
            get
            {
                if (_timer == null)
                {
                    _timer = new System.Windows.Forms.Timer();
                    _timer.Interval = 100;
                    _timer.Tick += TimerEvent;
                }

                return _timer;
            }
        }

        private void TimerEvent(object sender, EventArgs e)
        {
            // Stopping the timer before the action runs makes it fire once per start, otherwise
            // the action would run again every 100 ms.
            Timer.Stop();
            _timerAction.Invoke();
        }

        private void PerformDelayedAction(System.Action action)
        {
            // Only one pending action is stored, so a second call before the tick replaces the
            // first one.
            _timerAction = action;
            Timer.Start();
        }
    }
}
