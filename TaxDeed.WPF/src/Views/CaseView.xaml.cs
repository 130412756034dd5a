using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.ClientServices.MessageboxService;
using TaxDeed.WPF.ClientServices.ServiceLocator;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Properties;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.ViewModels;
using Telerik.Windows.Controls;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for CaseView.xaml
    /// </summary>
    public partial class CaseView : UserControl, IUnSubscribe
    {
        IMessageBoxService _messageBoxService;
        ClientServices.ITextBoxFormatService _textBoxFormatService;


        System.Windows.Forms.Timer _timer;
        System.Action _timerAction;
        ControlFocusEnum _focusAction;
        bool _inUse_txtTaxCert_LostFocus = false;
        //
        // Summary:
        //     The HashSet data structure provides high-performance set operations. A set is
        //     a collection that contains no duplicate elements, and whose elements are in no
        //     particular order.
        //
        // Type parameters:
        //   T:
        //     The type of elements in the hash set.
        HashSet<Int64> _taxCertificateGiveOnlyOneNagMessageAboutFormat = new HashSet<Int64>();
        HashSet<Int64> _taxCertificateGiveOnlyOneNagMessageAboutLength = new HashSet<Int64>();




        public CaseView()
        {
            InitializeComponent();
            SubScribeToEvents();

            documentColWidth.Width = new GridLength(Settings.Default.DocumentColWidth);


            _messageBoxService = TaxDeed.WPF.ClientServices.ServiceLocator.SimpleServiceLocator.Instance.Get<IMessageBoxService>();
            _textBoxFormatService =  TaxDeed.WPF.ClientServices.ServiceLocator.SimpleServiceLocator.Instance.Get<ClientServices.TextBoxFormatService>();
            // Called once at construction so any sale-date handling also runs for the initial
            // state.
            SaleDateDropDown_SelectionChanged(null, null);

        }

        void SubScribeToEvents()
        {
            GetEvent<ControlFocus>().Subscribe(ControlFocus);
        }

        public void UnSubscribeToEvents()
        {
            GetEvent<ControlFocus>().Unsubscribe(ControlFocus);
        }


        public void RemoveEvents()
        {
            ViewModelBase vm = this.DataContext as ViewModelBase;
            if (vm == null)
                return;
            vm.UnSubscribeToEvents();

            UnSubscribeToEvents();
        }

        protected IEventAggregator EventAggregator
        {
            get
            {
                return GetService<IEventAggregator>();
            }
        }

        protected T GetEvent<T>() where T : EventBase, new()
        {
            return EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }


        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                                  new System.Threading.ThreadStart(delegate { }));
        }


        public System.Windows.Forms.Timer Timer
        {
            get
            {
                // Created lazily on first use and reused; a Windows Forms timer ticks on the UI
                // thread, so the focus action can touch controls directly.
                if (_timer == null)
                {
                    _timer = new System.Windows.Forms.Timer();
                    // The delay lets the view finish loading or switching tabs before focus is
                    // set; an immediate Focus call may land on a control that is not yet ready.
                    _timer.Interval = 200; //just enough time to make it work
                    _timer.Tick += TimerEvent;
                }
                return _timer;
            }
        }

        /// <summary>
        /// method that is called everytime the timer interval has passed
        /// Timer is started when a focus request arrives or the view is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TimerEvent(object sender, EventArgs e)
        {
            // Stop first so the action runs once per start, not every interval.
            Timer.Stop();
            _timerAction.Invoke();
        }

        void ControlFocus(ControlFocusAction action)
        {
            // Focus requests are broadcast to all case views; only the view whose DataContext is
            // the requesting view model reacts.
            if (action.VM != DataContext)
                return;

            _focusAction = action.FocusItem;
            _timerAction = PerformFocus;
            Timer.Start();
        }

        void PerformFocus()
        {
            switch (_focusAction)
            {
                case ControlFocusEnum.Case_General:
                    txtTaxCert.Focus();
                    break;
                case ControlFocusEnum.Case_Party:
                    if (txtPartyName.IsEnabled)
                        txtPartyName.Focus();
                    else
                        PartiesGrid.Focus();
                    break;
                case ControlFocusEnum.Case_PartyAddress:
                    if (txtPartyAddress.IsEnabled)
                        txtPartyAddress.Focus();
                    else
                        PartiesGrid.Focus();
                    break;
                case ControlFocusEnum.Case_Document:
                    DocumentsGrid.Focus();
                    // Column index 1 assumes the documents grid has at least two columns.
                    DocumentsGrid.CurrentColumn = DocumentsGrid.Columns[1];
                    DocumentsGrid.CurrentItem = DocumentsGrid.SelectedItem;
                    break;
                case ControlFocusEnum.Case_Note:
                    if (txtNote.IsEnabled)
                        txtNote.Focus();
                    else
                        NotesGrid.Focus();
                    break;
                case ControlFocusEnum.Case_DR513:
                    Line1.Focus();
                    break;
                case ControlFocusEnum.Case_Task:
                    if (dtTaskDueDate.IsEnabled)
                        dtTaskDueDate.Focus();
                    else
                        TasksGrid.Focus();
                    break;
                case ControlFocusEnum.Case_Fee:
                    if (cboFee.IsEnabled)
                        cboFee.Focus();
                    else
                        FeesGrid.Focus();
                    break;
                case ControlFocusEnum.Case_Receipt:
                    if (cboReceiptType.IsEnabled)
                        cboReceiptType.Focus();
                    else
                        ReceiptssGrid.Focus();
                    break;
                case ControlFocusEnum.Case_CheckRequest:
                    if (cboCheckRequestType.IsEnabled)
                        cboCheckRequestType.Focus();
                    else
                        CheckRequestsGrid.Focus();
                    break;
                case ControlFocusEnum.Case_Ledger:
                    LedgerGrid.Focus();
                    break;
                case ControlFocusEnum.Case_Claim:
                    if (txtclaim.IsEnabled)
                        txtclaim.Focus();
                    else
                        ClaimsGrid.Focus();
                    break;
            }
        }

        void RadNumericUpDown_GotFocus(object sender, RoutedEventArgs e)
        {
            // Every DR513 field after Line 7 sends focus back to Line1, so those fields cannot
            // keep focus.
            Line1.Focus();
        }

        /// <summary>
        /// Runs a command of the case view model from a control's event.
        /// </summary>
        void RunCommand(Func<CaseViewModel, ICommand> command)
        {
            CaseViewModel vm = this.DataContext as CaseViewModel;
            if (vm != null)
                command(vm).Execute(null);
        }

        void CaseTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The SelectedIndex binding has written TabIndex before SelectionChanged is raised, so
            // TabChanged reads the tab being opened. Selections in the grids and combo boxes inside
            // the tabs bubble up to here as well and are skipped.
            if (e.OriginalSource != sender)
                return;
            RunCommand(vm => vm.TabChangedCommand);
        }

        // Joined to both GotFocus and SelectionChanged, so it takes their common argument type.
        void DocumentsGrid_Focused(object sender, RoutedEventArgs e)
        {
            RunCommand(vm => vm.DocumentGridFocusedCommand);
        }

        // The SourceUpdated handlers run only after a value the user chose or typed has been
        // written to the view model; showing another case, party, address, fee or payment updates
        // the controls without raising them.
        void Status_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            RunCommand(vm => vm.StatusChangedCommand);
        }
        void cboPartyType_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            RunCommand(vm => vm.UpdatePartyTypeLookupsCommand);
        }
        void Country_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            RunCommand(vm => vm.UpdateCountryAddressCommand);
        }
        void Sheriff_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            RunCommand(vm => vm.PartyAddressSheriffPostingChangedCommand);
        }
        void DR513Date_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            RunCommand(vm => vm.UpdateDatesCheckCommand);
        }
        void DR513Line_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            RunCommand(vm => vm.UpdateLine7Command);
        }
        void line7_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            RunCommand(vm => vm.UpdateCertifiedAmountCommand);
        }
        void cboFee_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // The picked fee is checked first; FeeAmountChanged then saves when a fee formula needs
            // saved fees and updates the case's fees and totals.
            RunCommand(vm => vm.EditCaseFeeCommand);
            RunCommand(vm => vm.FeeAmountChangedCommand);
        }
        void PaymentType_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            RunCommand(vm => vm.PaymentTypeChangedCommand);
        }
        // A picked type marks the receipt or check request changed, so that saving keeps it, and
        // then sets its payer and attaches the type's fees.
        void cboReceiptType_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            RunCommand(vm => vm.MarkCaseReceiptDirtyCommand);
            RunCommand(vm => vm.ReceiptChangedCommand);
        }
        void cboCheckRequestType_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            RunCommand(vm => vm.MarkCaseCheckRequestDirtyCommand);
            RunCommand(vm => vm.CheckRequestChangedCommand);
        }

        // Raised once a row edited in the grid is finished.
        void FeesGrid_RowEditEnded(object sender, Telerik.Windows.Controls.GridView.GridViewRowEditEndedEventArgs e)
        {
            RunCommand(vm => vm.FeeAmountChangedCommand);
        }
        void CaseReceiptFeesGrid_RowEditEnded(object sender, Telerik.Windows.Controls.GridView.GridViewRowEditEndedEventArgs e)
        {
            RunCommand(vm => vm.CheckReceiptFeeRowEditCompleteCommand);
        }
        void CaseCheckRequestFeesGrid_RowEditEnded(object sender, Telerik.Windows.Controls.GridView.GridViewRowEditEndedEventArgs e)
        {
            RunCommand(vm => vm.CheckRequestFeeRowEditCompleteCommand);
        }

        // The party of the receipt or check request row whose cell is being edited.
        long? _partyIdBeforeEdit;

        void ReceiptssGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            _partyIdBeforeEdit = ((CaseReceipt)e.Row.Item).PartyId;
        }
        // A payer picked in the grid fills the receipt's name and address; a party cell left
        // unchanged or with Escape keeps the name and address as typed.
        void ReceiptssGrid_CellEditEnded(object sender, Telerik.Windows.Controls.GridView.GridViewCellEditEndedEventArgs e)
        {
            if (e.Cell.Column.UniqueName == "PartyId" && ((CaseReceipt)e.Cell.DataContext).PartyId != _partyIdBeforeEdit)
                RunCommand(vm => vm.UpdateReceiptPartyCommand);
        }
        void CheckRequestsGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            _partyIdBeforeEdit = ((CaseCheckRequest)e.Row.Item).PartyId;
        }
        // A payee picked in the grid fills the check's name and address, as for receipts.
        void CheckRequestsGrid_CellEditEnded(object sender, Telerik.Windows.Controls.GridView.GridViewCellEditEndedEventArgs e)
        {
            if (e.Cell.Column.UniqueName == "PartyId" && ((CaseCheckRequest)e.Cell.DataContext).PartyId != _partyIdBeforeEdit)
                RunCommand(vm => vm.UpdateCheckRequestPartyCommand);
        }

        // A check box raises Click after its IsChecked binding has written the new value.
        void SheriffPosting_Click(object sender, RoutedEventArgs e)
        {
            RunCommand(vm => vm.CaseSheriffPostingChangedCommand);
        }
        void Mail_Click(object sender, RoutedEventArgs e)
        {
            RunCommand(vm => vm.MailChangedCommand);
        }
        void CertifiedMail_Click(object sender, RoutedEventArgs e)
        {
            RunCommand(vm => vm.MailChangedCertCommand);
        }
        void TaskCompleted_Click(object sender, RoutedEventArgs e)
        {
            RunCommand(vm => vm.CompleteTaskCommand);
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _timerAction = PerformFocus;
            Timer.Start();
        }

        void MouseRightButtonUpPartiesGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(PartiesGrid);
        }
        void MouseRightButtonUpDocumentsGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(DocumentsGrid);
        }
        void MouseRightButtonUpNotesGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(NotesGrid);
        }
        void MouseRightButtonUpTasksGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(TasksGrid);
        }

        void MouseRightButtonUpFeesGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(FeesGrid);
        }
        void MouseRightButtonUpReceiptssGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(ReceiptssGrid);
        }
        void MouseRightButtonUpCheckRequestsGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(CheckRequestsGrid);
        }
        void MouseRightButtonUpLedgerGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(LedgerGrid);
        }
        void MouseRightButtonUpPaymentsGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(PaymentsGrid);
        }
        void MouseRightButtonUpCaseReceiptFeesGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(CaseReceiptFeesGrid);
        }
        void MouseRightButtonUpCaseCheckRequestFeesGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(CaseCheckRequestFeesGrid);
        }
        void MouseRightButtonUpClaimsGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(ClaimsGrid);
        }

        /// <summary>
        /// Sorting is cleared on both the descriptors and the column state so the header arrows
        /// match. Filter notifications are suspended while clearing, so the grid refreshes once
        /// rather than once per column. Any exception is swallowed, so a failed clear leaves the
        /// grid as it was.
        /// </summary>
        public void ClearGridFilters(RadGridView grid)
        {
            try
            {
                grid.SortDescriptors.Clear();
                foreach (Telerik.Windows.Controls.GridViewColumn col in grid.Columns)
                {
                    col.SortingState = SortingState.None;
                }

                grid.FilterDescriptors.SuspendNotifications();
                foreach (Telerik.Windows.Controls.GridViewColumn col in grid.Columns)
                {
                    col.ClearFilters();
                }
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }


        void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The splitter width is saved on unload and restored in the constructor, so it
            // persists across sessions.
            Settings.Default.DocumentColWidth = documentColWidth.Width.Value;
            Settings.Default.Save();
        }

        #region Case Number Date Check

        void txtTaxCert_MouseLeave(object sender, MouseEventArgs e)
        {
            txtTaxCert_LostFocus(sender, e);
        }

        // Checks a changed Tax certificate number; it warns about errors but does not disallow them.
        public void txtTaxCert_LostFocus(object sender, RoutedEventArgs e)
        {
            bool handle_event = true;
            // Re-entrancy guard: the confirmation box and the text reset below can raise LostFocus
            // or MouseLeave again while this runs; the flag makes those nested calls do nothing
            // until the finally block clears it.
            if (_inUse_txtTaxCert_LostFocus == false)
            {
                _inUse_txtTaxCert_LostFocus = true;


                try
                {
                    // Once the year warning has been shown for the active case, the whole check,
                    // including the change confirmation, is skipped for the rest of the session
                    // for that case.
                    if (_taxCertificateGiveOnlyOneNagMessageAboutFormat.Contains(Singleton.ActiveCaseId) == true)
                        return; // bock every going back to the code..

                    string activeCaseId = Singleton.ActiveCaseId.ToString().NullSafeTrim();

                    txtTaxCert.Text = txtTaxCert.Text;

                    // An empty active case id is treated as adding a new case; the remembered
                    // value is reset so the first value typed is not taken as a change.
                    if (activeCaseId == string.Empty) // add
                    {
                        CaseViewModel vm = this.DataContext as CaseViewModel;
                        if (vm != null)
                            vm.PreviousTaxCertificateValue = "";
                        handle_event = false;
                    }
                    else // edit
                    {
                        CaseViewModel vm = this.DataContext as CaseViewModel;
                        // Comparison ignores case, so changing only the letter case of the number
                        // never asks for confirmation.
                        if (vm != null && String.Compare(vm.PreviousTaxCertificateValue, txtTaxCert.Text, true) != 0) // not equal
                            if (vm.PreviousTaxCertificateValue.IsEmpty()) // the first time
                            {
                                vm.PreviousTaxCertificateValue = txtTaxCert.Text;
                                handle_event = false;
                            }
                            else
                            {
                                if (_messageBoxService != null && _messageBoxService.Show(String.Format("Are you sure you want to change Tax Certificate Number{0}from {1} to {2}?", Environment.NewLine, vm.PreviousTaxCertificateValue, txtTaxCert.Text),
                                                                                          "Confirmation",
                                                                                          GenericMessageBoxButton.YesNo) == GenericMessageBoxResult.Yes)
                                {
                                    vm.PreviousTaxCertificateValue = txtTaxCert.Text;
                                    handle_event = false;
                                }
                                else //must undo
                                {
                                    // Declining restores the remembered value, which raises
                                    // TextChanged again; that handler skips the mask because the
                                    // text then equals the remembered value.
                                    txtTaxCert.Text = vm.PreviousTaxCertificateValue;
                                }
                            }
                    }
                }
                catch
                {

                }
                finally
                {


                    // The length check runs in finally, so it happens even after an early return
                    // or a swallowed exception, and only once per outer call because the guard is
                    // still set here.
                    TaxCertificateValidatetLength();
                    _inUse_txtTaxCert_LostFocus = false;
                    // handle_event stays true only when a change was refused or on an early
                    // return, so the routed event is marked handled just in those cases.
                    e.Handled = handle_event; // stop the event
                }
            }
        }

        void txtTaxCert_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

        }


        void txtTaxCert_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Masking and the year check apply only while editing an existing case, and only when
            // a format is configured and the text differs from the remembered value.
            if (Singleton.ActiveCaseId.ToString().NullSafeTrim() != string.Empty)  //only do this if it is edit.
            {
                CaseViewModel vm = this.DataContext as CaseViewModel;
                if (vm != null && vm.PreviousTaxCertificateValue != txtTaxCert.Text && Singleton.Setting.TaxCertificateNumberFormat.Trim().Length > 0)
                {
                    _textBoxFormatService.ApplyMaskToTextBox(sender as System.Windows.Controls.TextBox, Singleton.Setting.TaxCertificateNumberFormat.Trim(), false);
                    this.TaxCertificateYearWarning(sender as System.Windows.Controls.TextBox, Singleton.Setting.TaxCertificateNumberFormat.Trim());
                }
            }
        }


        /// <summary>
        /// True only when the case has an entry in TaxCertificateOriginalValue and the text differs
        /// from it; with no entry, such as during an add, the result is always false, so neither
        /// warning is shown.
        /// </summary>
        bool HasTaxCertificateNumberBeenChanged() // during an add, setting tht number is not a change, (it is setting to empty)
        {
            bool value = false;
            CaseViewModel vm = this.DataContext as CaseViewModel;
            if (vm != null && CaseViewModel.TaxCertificateOriginalValue.ContainsKey(Singleton.ActiveCaseId))
            {
                // edit, either empty, or tax ceritifcate generate to not empty during an edit, or changed TC numer during an edit
                // never empty to empty
                if (txtTaxCert.Text != CaseViewModel.TaxCertificateOriginalValue[Singleton.ActiveCaseId])
                    value = true;
            }
            return value;
        }

        void TaxCertificateYearWarning(System.Windows.Controls.TextBox textbox, string formatMask)
        {
            // One year warning per case id per view instance; the set is never cleared, so
            // reopening the same case in this view does not warn again.
            if (_taxCertificateGiveOnlyOneNagMessageAboutFormat.Contains(Singleton.ActiveCaseId) == true)
                return; // stop giving this nag message over and over and over.

            if (HasTaxCertificateNumberBeenChanged() == false)
                return; // exit now

            //Deal or our first issue is a year as part of the format
            if (textbox.Text.Length != formatMask.Length)  // we have a mis-match lengths, no point in going on, this will produce errors
                return;
            else
            {
                // The year is found by the position of "YYYY" in the mask. For example, with the
                // mask "YYYY-NNNN", the text "2031-0001" reads 2031 from position 0.
                int yearPos = formatMask.IndexOf("YYYY");
                if (yearPos > -1)
                {
                    int year = DateTime.Now.Year;
                    string yearString = textbox.Text.Substring(yearPos, 4);

                    int yearToCheck;
                    // Non-numeric year characters leave yearToCheck at 0, which falls below the
                    // range and warns instead of failing.
                    int.TryParse(yearString, out yearToCheck);

                    string warning = String.Empty;
                    if (yearToCheck > year)
                    {
                        warning = String.Format("Warning: {0}{1} contains a future year value.", Environment.NewLine, textbox.Text);
                    }
                    else if (yearToCheck < (year - Singleton.Setting.TaxCertificateNumberFormatRange)) // early than setup Range, and not future year
                    {
                        warning = String.Format("Warning: {0}The year {1} is out of expected range of {2} to  {3}.", Environment.NewLine, textbox.Text, (year - Singleton.Setting.TaxCertificateNumberFormatRange), year);
                    }


                    if (_messageBoxService != null && warning != String.Empty)
                    {
                        // The case is recorded before the box is shown, so a focus change caused
                        // by the dialog cannot show the warning twice.
                        _taxCertificateGiveOnlyOneNagMessageAboutFormat.Add(Singleton.ActiveCaseId);
                        warning = warning + Environment.NewLine + Environment.NewLine + "This message will not be repeated during this session.";
                        _messageBoxService.Show(warning, "Tax Certificate Year Date Warning", GenericMessageBoxButton.Ok);
                    }
                }
            }
        }


        void TaxCertificateValidatetLength()
        {
            // The length warning has its own per-case set and is independent of the year warning.
            if (_taxCertificateGiveOnlyOneNagMessageAboutLength.Contains(Singleton.ActiveCaseId) == true)
                return; // bock every going back to the code..

            if (HasTaxCertificateNumberBeenChanged() == false)
                return; // exit now


            if (Singleton.Setting.TaxCertificateNumberFormat.Trim() != string.Empty && _messageBoxService != null)
            {
                // The untrimmed mask length is compared even though emptiness is tested on the
                // trimmed mask, so spaces around the configured format count toward the expected
                // length.
                if (txtTaxCert.Text.Length != Singleton.Setting.TaxCertificateNumberFormat.Length)
                {
                    _taxCertificateGiveOnlyOneNagMessageAboutLength.Add(Singleton.ActiveCaseId);
                    var message = String.Format("Warning: {0}{1} has length {2}, the expected length of {3} is {4}.", Environment.NewLine, txtTaxCert.Text, txtTaxCert.Text.Length, Singleton.Setting.TaxCertificateNumberFormat, Singleton.Setting.TaxCertificateNumberFormat.Length);
                    message = message + Environment.NewLine + Environment.NewLine + "This message will not be repeated during this session.";
                    _messageBoxService.Show(message, "Tax Certificate Length Warning", GenericMessageBoxButton.Ok);
                }
            }
        }
        #endregion

        private void SaleDateDropDown_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           
        }



    }
}
