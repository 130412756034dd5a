using System;
using System.Windows;
using System.Windows.Controls;
using TaxDeed.WPF.Utility;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReceiptView.xaml
    /// </summary>
    public partial class ReceiptView : UserControl, Utility.IUnSubscribe
    {
        public ReceiptView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unsubscribes the view model's events on teardown; a DataContext that is not a
        /// ViewModelBase is ignored.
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
            return EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>()
            where T : class
        {
            return ClientServices.Container.ServiceContainer.Instance.GetService<T>();
        }

        #region Misc Events
        /// <summary>
        /// Right-clicking any of the three grids resets only that grid's sorting and filters.
        /// </summary>
        private void MouseRightButtonUpSearchResultsGrid(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearGridFilters(SearchResultsGrid);
        }

        private void MouseRightButtonUpCaseReceiptFeesGrid(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearGridFilters(CaseReceiptFeesGrid);
        }

        private void MouseRightButtonUpPaymentsGrid(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearGridFilters(PaymentsGrid);
        }

        /// <summary>
        /// Same reset as in MailNumberView: sort descriptors and column sort states, then column
        /// filters under suspended notifications. Exceptions are swallowed.
        /// </summary>
        public void ClearGridFilters(RadGridView grid)
        {
            try
            {
                // Column SortingState is reset too so header arrows match the cleared descriptors.
                grid.SortDescriptors.Clear();
                foreach (Telerik.Windows.Controls.GridViewColumn col in grid.Columns)      
                {
                    col.SortingState = Telerik.Windows.Controls.SortingState.None;
                }

                // Suspending notifications makes the grid refresh once after all columns are
                // cleared.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (Telerik.Windows.Controls.GridViewColumn c in grid.Columns)
                {
                    c.ClearFilters();
                }
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }

        /// <summary>
        /// A finished fee row updates the balances and the receipt's note.
        /// </summary>
        private void CaseReceiptFeesGrid_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            ((ViewModels.ReceiptViewModel)DataContext).CheckReceiptFeeRowEditCompleteCommand.Execute(null);
        }

        /// <summary>
        /// A payment type picked in the payments grid sets the payment's GL number.
        /// </summary>
        private void PaymentsGrid_CellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            if (e.Cell.Column.UniqueName == "PaymentTypeId")
                ((ViewModels.ReceiptViewModel)DataContext).PaymentTypeChangedCommand.Execute(null);
        }

        private long? _partyIdBeforeEdit;

        private void SearchResultsGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            _partyIdBeforeEdit = ((Domain.Entities.CaseReceipt)e.Row.Item).PartyId;
        }

        /// <summary>
        /// A payer picked in the case receipts grid fills the receipt's name and address; a party
        /// cell left unchanged or with Escape keeps the name and address as typed.
        /// </summary>
        private void SearchResultsGrid_CellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            if (e.Cell.Column.UniqueName == "PartyId" && ((Domain.Entities.CaseReceipt)e.Cell.DataContext).PartyId != _partyIdBeforeEdit)
                ((ViewModels.ReceiptViewModel)DataContext).UpdateReceiptPartyCommand.Execute(null);
        }

        /// <summary>
        /// A receipt type picked by the user updates what depends on it; showing another receipt
        /// does not raise this.
        /// </summary>
        private void ReceiptType_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            ((ViewModels.ReceiptViewModel)DataContext).ReceiptChangedCommand.Execute(null);
        }

        #endregion

        private void Cancel(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The ContextMenu is a resource rather than attached to the button, so its PlacementTarget
        /// is set to the clicked button before opening to place it there. Each FindResource call
        /// returns the same keyed instance.
        /// </summary>
        private void Overage_Click(object sender, RoutedEventArgs e)
        {
            (FindResource("overagelist") as ContextMenu).PlacementTarget = sender as Button;
            (FindResource("overagelist") as ContextMenu).IsOpen = true;
        }
    }
}
