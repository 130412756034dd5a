/*
 * Code-behind for a fees admin screen with two Telerik grids and a formula text box. It keeps the
 * last constructed view in a static field for lookup and feeds the GL-number column its list from
 * the view model. Ctrl+F or F12 opens the formula box's context menu, and a chosen item's header
 * is inserted at the caret, wrapped in braces. Right-clicking either grid clears its sorting and
 * filters. The export buttons either print-preview the grid or export it, depending on a global
 * setting.
 */
using TaxDeed.WPF.Utility;
using ViewModelExportGridToFileFormat;

namespace TaxDeed.WPF.Views.Admin
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using TaxDeed.WPF.ClientServices.Container;
    using Microsoft.Practices.Prism.Events;
    using System.Windows.Controls.Primitives;
    using Telerik.Windows.Controls.GridView;
    using Telerik.Windows.Data;
    using System.Printing;
    using Telerik.Windows.Controls;
    using TaxDeed.WPF.ViewModels.Admin;
    using TaxDeed.ServiceAgent;
    using TaxDeed.Domain.Entities;

    #endregion

    /// <summary>
    /// Interaction logic for FeesView.xaml
    /// </summary>
    public partial class FeesView : UserControl, TaxDeed.WPF.Utility.IUnSubscribe
    {
        /// <summary>
        /// Static, so GetInstance returns only the most recently constructed view; any earlier
        /// instance is overwritten.
        /// </summary>
        private static FeesView _this;

        public FeesView()
        {
            _this = this;
            // After this call DataContext must already be a FeesViewModel set in XAML, or the cast
            // on the next line throws.
            InitializeComponent();
            // The grid columns are not in the visual tree, so their list is handed over here.
            GLNumberId.ItemsSource = ((FeesViewModel)DataContext).GLNumbers;
        }
        #region Methods

        public static FeesView GetInstance()
        {
            return FeesView._this;
        }

        /// <summary>
        /// To remove events for momery manage
        /// </summary>
        public void RemoveEvents()
        {
            ViewModelBase vm = (this).DataContext as ViewModelBase;
            // A null DataContext, or one that is not a ViewModelBase, leaves nothing to
            // unsubscribe, so the method just returns.
            if (vm == null)
                return;
            vm.UnSubscribeToEvents();
        }

        protected IEventAggregator EventAggregator
        {
            get
            {
                // Resolved from the shared container each time the property is read; nothing is
                // cached here.
                return this.GetService<IEventAggregator>();
            }
        }

        protected TEvent GetEvent<TEvent>()
            where TEvent : EventBase, new()
        {
            return EventAggregator.GetEvent<TEvent>();
        }

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        private void InsertField(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Either Ctrl key counts, and F pressed without Ctrl does nothing.
            if ((e.Key == System.Windows.Input.Key.F) && (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl)))
            {
                RadContextMenu contextMenu = RadContextMenu.GetContextMenu(this.formula);
                contextMenu.IsOpen = true;
            }
            if (e.Key == Key.F12)
            {
                RadContextMenu contextMenu = RadContextMenu.GetContextMenu(this.formula);
                contextMenu.IsOpen = true;
            }

        }

        private void InsertField(string field)
        {
            // The caret is saved first so it can be placed just past the inserted text. For
            // example, with text "a+b", caret 2 and field " {X} " (5 characters), the result is
            // "a+ {X} b" with the caret at 7.
            int pos = this.formula.CaretIndex;
            this.formula.Text = this.formula.Text.Insert(this.formula.CaretIndex, field);
            this.formula.CaretIndex = pos + field.Length;
        }

        private void RadMenuItem_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // The header text is padded with spaces and braces, giving " {Name} ".
            this.InsertField(" {" + (sender as Telerik.Windows.Controls.RadMenuItem).Header.ToString() + "} ");
        }

        private void MouseRightButtonUpFeesDisbursementGrid(object sender, MouseButtonEventArgs e)
        {
            this.ClearGridFilters(FeesDisbursementGrid);
        }

        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ClearGridFilters(FeesGrid);
        }
        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            // Exceptions are swallowed, so a right-click never surfaces an error, and the grid may
            // be left only partly cleared.
            try
            {
                // Clear Group and Filters and Sorting
                grid.SortDescriptors.Clear();

                foreach (Telerik.Windows.Controls.GridViewColumn column in grid.Columns)
                {
                    // Clearing SortDescriptors does not reset the column arrows, so each column's
                    // state is reset as well.
                    column.SortingState = Telerik.Windows.Controls.SortingState.None;
                }

                // Suspending notifications lets the grid apply the filter changes once at Resume
                // instead of once per column.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (Telerik.Windows.Controls.GridViewColumn column in grid.Columns)
                {
                    column.ClearFilters();
                }
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }

        #endregion Methods

        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // The same setting decides, in both export handlers that check it, between a
            // landscape, two-pages-wide preview and a CSV export.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                this.FeesGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                // The Excel handlers differ from the CSV path only in passing true as the second
                // argument.
                ViewModelExportGridToFile.ExportToCSV(FeesGrid, false, false, "", null);
            }
        }

        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            ViewModelExportGridToFile.ExportToCSV(FeesGrid, true, false, "", null);
        }

        /// <summary>
        /// Mirrors ExportToCSV for the disbursement grid.
        /// </summary>
        private void ExportToCSV2(object sender, RoutedEventArgs e)
        {
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                this.FeesDisbursementGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFile.ExportToCSV(FeesDisbursementGrid, false, false, "", null);
            }
        }

        private void ExportToExcel2(object sender, RoutedEventArgs e)
        {
            ViewModelExportGridToFile.ExportToCSV(FeesDisbursementGrid, true, false, "", null);
        }
    }
}
