/*
 * Code-behind for a Telerik grid of party lookups: the constructor hands the view model's lists to
 * grid columns, and a 200 ms WinForms timer delays keyboard focus until after the control has
 * loaded. Loading and ControlFocus both store a focus target and an action in shared fields, then
 * start the timer, whose tick stops it and runs the action once. Right-clicking resets sorting and
 * filtering, and the export handlers either show a print preview or export the grid, depending on
 * a global setting.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using Timer = System.Windows.Forms.Timer;

namespace TaxDeed.WPF.Views.Admin
{
    // ReSharper disable once RedundantExtendsListEntry
    public partial class PartyLookupsView : UserControl, IUnSubscribe
    {
        /// <summary>
        /// Set by each constructor call, so GetInstance returns the most recently built view, or
        /// null before any exists.
        /// </summary>
        private static PartyLookupsView _this;

        public PartyLookupsView()
        {
            _this = this;
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            var vm = (ViewModels.Admin.PartyLookupsViewModel)DataContext;
            CreateByUserId.ItemsSource = ModifyByUserId.ItemsSource = vm.Users;
            PartyTypeId.ItemsSource = vm.PartyTypes;
            GLNumberId.ItemsSource = vm.GLNumbers;
            State.ItemsSource = vm.States;
            Country.ItemsSource = vm.Countries;
        }

        public static PartyLookupsView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            var vm = DataContext as ViewModelBase;
            if (vm == null)
            {
                return;
            }
            vm.UnSubscribeToEvents();
        }
        
        protected Microsoft.Practices.Prism.Events.IEventAggregator EventAggregator
        {
            // Resolved from the shared service container on every access rather than stored.
            get { return GetService<Microsoft.Practices.Prism.Events.IEventAggregator>(); }
        }
        
        protected T GetEvent<T>()
            where T : Microsoft.Practices.Prism.Events.EventBase, new()
        {
            return EventAggregator.GetEvent<T>();
        }
        
        protected T GetService<T>()
            where T : class
        {
            return ClientServices.Container.ServiceContainer.Instance.GetService<T>();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2002:DoNotLockOnObjectsWithWeakIdentity", Justification = "Intentional lock on thread.")]
        public static void DoEvents()
        {
            // Invoke blocks until the empty delegate runs at Background priority, so dispatcher
            // work queued at higher priority, such as layout and rendering, is processed first.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                                                  new System.Threading.ThreadStart(delegate { }));
        }

        private Timer _timer;
        public Timer Timer
        {
            get
            {
                // Created on first use with the tick handler attached once, so repeated Start
                // calls reuse the same timer.
                if (_timer == null)
                {
                    _timer = new Timer();
                    _timer.Interval = 200;
                    _timer.Tick += TimerEvent;
                }
                return _timer;
            }
        }

        private void TimerEvent(object sender, EventArgs e)
        {
            // Stopping first means each Start fires the stored action only once.
            Timer.Stop();
            _timerAction();
        }

        private Action _timerAction;
        private ControlFocusEnum _focusAction;
        private void ControlFocus(ControlFocusAction action)
        {
            // Focus requests aimed at another view model are ignored.
            if (action.VM != DataContext)
            {
                return;
            }
            _focusAction = action.FocusItem;
            _timerAction = PerformFocus;
            Timer.Start();
        }

        private void PerformFocus()
        {
            // Only ALL_FirstControl is handled; any other value leaves focus unchanged.
            switch (_focusAction)
            {
                case ControlFocusEnum.ALL_FirstControl:
                    PartyLookupsGrid.Focus();
                    break;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _focusAction = ControlFocusEnum.ALL_FirstControl;
            _timerAction = PerformFocus;
            Timer.Start();
        }


        private void MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearGridFilters(PartyLookupsGrid);
        }

        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            //RemoveFilter
            try
            {
                grid.SortDescriptors.Clear();
                foreach (var col in grid.Columns)
                {
                    col.SortingState = Telerik.Windows.Controls.SortingState.None;
                }

                // Suspending notifications lets every column's filters be cleared while the grid
                // updates once on resume instead of once per column.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (var col in grid.Columns)
                    col.ClearFilters();
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch
            {
            }
        }
        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // A setting value of 1 replaces the CSV export with a landscape print preview.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                PartyLookupsGrid.PrintPreview(System.Printing.PageOrientation.Landscape, 
                         PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(PartyLookupsGrid, false, false, "");
            }
        }
        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(PartyLookupsGrid, true, false, "");
        }
    }
}
