/*
 * Manages the payment and fee lines of the selected case receipt, the fees of the selected check
 * request, the receipt's display totals and receipt posting. Add and delete actions change a child
 * collection, set the matching selection and mark the receipt or check request dirty.
 * UpdateReceiptBalanceAmounts has the receipt recompute its totals, then raises change notices so
 * the bound total strings are read again. Each total getter builds a fresh ReceiptPostParams
 * through GetReceiptEntity, holding the selected receipt and the selected case alone. PostReceipt
 * posts and, when the setting allows, saves, opens the Reports workspace and publishes an event
 * asking for the posted receipt to be imaged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using CrystalDecisions.CrystalReports.Engine;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels;

public partial class CaseViewModel : ViewModelBase
{
    private void AddReceiptPayment()
    {
        //do not add receipt payment if there is no receipt
        if (SelectedCaseReceipt == null) return;
        //do not add receipt payment if you cannot edit the receipt
        if (CanNotEditReceipt) return;
        var receiptPayment = ReceiptPayment.CreateNew();
        // When a default payment type code is configured, the first payment type whose code
        // matches it after CompareValue on both sides is used; if none matches, PaymentTypeId
        // becomes null through the ?.Id.
        if (!Setting.DefaultPaymentTypeCode.IsEmpty())
            receiptPayment.PaymentTypeId =
                ServiceLocator.PaymentTypeService.GetAll()
                    .FirstOrDefault(t => t.Code.CompareValue() == Setting.DefaultPaymentTypeCode.CompareValue())?.Id;
        // The new payment is added and then selected, so the grid's current row is the line just
        // created.
        SelectedCaseReceipt.Receipt.ReceiptPayments.Add(receiptPayment);
        SelectedReceiptPayment = receiptPayment;
        MarkCaseReceiptDirty();
    }

    public ICommand DeleteReceiptPaymentCommand
    {
        get { return new DelegateCommand(DeleteReceiptPayment); }
    }

    private void DeleteReceiptPayment()
    {
        // A missing PaymentTypeId or CloseOutId becomes 0 through GetValueOrDefault before the
        // ById lookups.
        if (SelectedReceiptPayment == null) return;
        var paymentType = ServiceLocator.PaymentTypeService.ById(SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault());
        // Only cash and check payments are tied to a close-out check; payments of other types, or
        // of no known type, are removed without it.
        if (paymentType != null && (paymentType.ProgramControl.CompareValue() == "cash"
                                    || paymentType.ProgramControl.CompareValue() == "check"))
        {
            var closeOut = ServiceLocator.CloseOutService.ById(SelectedReceiptPayment.CloseOutId.GetValueOrDefault());
            // If the cashier or the supervisor has reconciled the close-out, the payment stays and
            // the close-out info is shown instead.
            if (closeOut != null &&
                (closeOut.CashierReconciled.GetValueOrDefault() || closeOut.SupervisorReconciled.GetValueOrDefault()))
            {
                ShowCloseOutInfo(true);
                return;
            }
        }
        SelectedCaseReceipt.Receipt.ReceiptPayments.Remove(SelectedReceiptPayment);
        MarkCaseReceiptDirty();
    }

    public ICommand UpdateReceiptAmountCommand
    {
        get { return new DelegateCommand(UpdateReceiptAmount); }
    }

    private void UpdateReceiptAmount()
    {
        UpdateReceiptBalanceAmounts();
    }

    /// <summary>
    /// Formatted with "c", so the currency symbol and layout follow the current culture.
    /// </summary>
    public string ReceiptPayments
    {
        get
        {
            // A multi-case receipt shows this case receipt's TotalFees as its payments, not the
            // whole receipt's payments.
            if (SelectedCaseReceipt != null && SelectedCaseReceipt.Receipt != null && SelectedCaseReceipt.Receipt.IsMultiCase)
            {
                return SelectedCaseReceipt.TotalFees.ToString("c");
            }
            // A voided receipt shows its voided payments total; any other receipt shows
            // TotalPayments from a freshly built entity.
            if (SelectedCaseReceipt != null && SelectedCaseReceipt.Receipt != null && SelectedCaseReceipt.Receipt.IsVoided())
            {
                return SelectedCaseReceipt.Receipt.TotalVoidedPayments().ToString("c");
            }
            var receiptEntity = GetReceiptEntity();
            return receiptEntity.TotalPayments().ToString("c");
        }
    }

    public string ReceiptFees
    {
        get
        {
            var receiptEntity = GetReceiptEntity();
            return receiptEntity.TotalFees().ToString("c");
        }
    }

    /// <summary>
    /// The cases are tested in order: multi-case first, so a voided multi-case receipt still shows
    /// zero.
    /// </summary>
    public string ReceiptBalance
    {
        get
        {
            if (SelectedCaseReceipt != null && SelectedCaseReceipt.Receipt != null && SelectedCaseReceipt.Receipt.IsMultiCase)
            {
                return 0.ToString("c");
            }
            var receiptEntity = GetReceiptEntity();
            if (SelectedCaseReceipt != null && SelectedCaseReceipt.Receipt != null && SelectedCaseReceipt.Receipt.IsVoided())
            {
                // For a voided receipt the balance is voided payments minus fees, e.g. 100.00
                // voided and 40.00 in fees gives 60.00.
                return (SelectedCaseReceipt.Receipt.TotalVoidedPayments() - receiptEntity.TotalFees()).ToString("c");
            }
            // The entity's Balance is shown with its sign flipped, so a Balance of 25.00 displays
            // as a negative 25.00.
            return (receiptEntity.Balance()*-1).ToString("c");
        }
    }
    /// <summary>
    /// Follows the same three cases as ReceiptBalance but returns the unformatted decimal, so the
    /// two must change together.
    /// </summary>
    public decimal ReceiptBalanceDecimal
    {
        get
        {
            if (SelectedCaseReceipt != null && SelectedCaseReceipt.Receipt != null && SelectedCaseReceipt.Receipt.IsMultiCase)
            {
                return 0;
            }
            var receiptEntity = GetReceiptEntity();
            if (SelectedCaseReceipt != null && SelectedCaseReceipt.Receipt != null && SelectedCaseReceipt.Receipt.IsVoided())
            {
                return SelectedCaseReceipt.Receipt.TotalVoidedPayments() - receiptEntity.TotalFees();
            }
            return receiptEntity.Balance() * -1;
        }
    }


    public bool ReceiptMultiCase
    {
        get
        {
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null) return false;
            return SelectedCaseReceipt.Receipt.IsMultiCase;
        }
    }
    /// <summary>
    /// The receipt recalculates its amounts first, then the case receipt its paid-for-items total,
    /// and only then are the four display properties announced, so bound views read the updated
    /// figures.
    /// </summary>
    private void UpdateReceiptBalanceAmounts()
    {
        if (SelectedCaseReceipt != null)
        {
            if (SelectedCaseReceipt.Receipt != null)
            {
                SelectedCaseReceipt.Receipt.OnReceiptAmountChange();
            }
            SelectedCaseReceipt.OnTotalPaidForItemsChanged();
        }
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("ReceiptPayments"));
            PropertyChanged(this, new PropertyChangedEventArgs("ReceiptFees"));
            PropertyChanged(this, new PropertyChangedEventArgs("ReceiptBalance"));
            PropertyChanged(this, new PropertyChangedEventArgs("ReceiptMultiCase"));
        }
    }

    public ICommand AddCaseReceiptFeeCommand
    {
        // Adding a fee is allowed only when CanPost is true, the same test that gates posting.
        get { return new DelegateCommand(AddCaseReceiptFee, CanPost); }
    }

    private void AddCaseReceiptFee()
    {
        if (SelectedCaseReceipt == null) return;
        // The fee starts empty; the user fills in its fields through the selected row.
        var newCaseReceiptFee = new CaseReceiptFee();
        SelectedCaseReceipt.CaseReceiptFees.Add(newCaseReceiptFee);
        SelectedCaseReceiptFee = newCaseReceiptFee;
        MarkCaseReceiptDirty();
    }

    public ICommand DeleteCaseReceiptFeeCommand
    {
        get { return new DelegateCommand(DeleteCaseReceiptFee); }
    }

    private void DeleteCaseReceiptFee()
    {
        if (SelectedCaseReceiptFee == null) return;
        // Totals are recomputed after the removal so the balance no longer counts the deleted fee.
        SelectedCaseReceipt.CaseReceiptFees.Remove(SelectedCaseReceiptFee);
        UpdateReceiptBalanceAmounts();
        MarkCaseReceiptDirty();
    }
    /// <summary>
    /// When nothing is selected and the receipt has fees, the getter picks the first fee and stores
    /// it without raising a change notice; setting null lets the next read fall back to the first
    /// fee again.
    /// </summary>
    public CaseReceiptFee SelectedCaseReceiptFee
    {
        get
        {
            if (_selectedCaseReceiptFee == null
                && SelectedCaseReceipt != null && SelectedCaseReceipt.Receipt != null 
                && SelectedCaseReceipt.CaseReceiptFees != null && SelectedCaseReceipt.CaseReceiptFees.Count > 0)
            {
                _selectedCaseReceiptFee = SelectedCaseReceipt.CaseReceiptFees.ElementAt(0);
            }
            return _selectedCaseReceiptFee;
        }
        set
        {
            _selectedCaseReceiptFee = value;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedCaseReceiptFee"));
            }
        }
    }


    /// <summary>
    /// Same lazy default as SelectedCaseReceiptFee: the first check request fee is chosen when none
    /// is selected, with no change notice.
    /// </summary>
    public CaseCheckRequestFee SelectedCaseCheckRequestFee
    {
        get
        {
            if (_selectedCaseCheckRequestFee == null
                && SelectedCaseCheckRequest != null
                && SelectedCaseCheckRequest.CaseCheckRequestFees != null && SelectedCaseCheckRequest.CaseCheckRequestFees.Count > 0)
            {
                _selectedCaseCheckRequestFee = SelectedCaseCheckRequest.CaseCheckRequestFees.ElementAt(0);
            }
            return _selectedCaseCheckRequestFee;
        }
        set
        {
            _selectedCaseCheckRequestFee = value;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedCaseCheckRequestFee"));
            }
        }
    }
    public ICommand AddCaseCheckRequestFeeCommand
    {
        // The command's can-execute uses IsCheckRequesteEditable, and the method also returns
        // early when CanNotEditCheckRequest is true.
        get { return new DelegateCommand(AddCaseCheckRequestFee, IsCheckRequesteEditable); }
    }

    private void AddCaseCheckRequestFee()
    {
        if (SelectedCaseCheckRequest == null) return;
        if (CanNotEditCheckRequest) return;
        var newItem = new CaseCheckRequestFee();
        SelectedCaseCheckRequest.CaseCheckRequestFees.Add(newItem);
        SelectedCaseCheckRequestFee = newItem;
        MarkCaseCheckRequestDirty();
    }
    public ICommand DeleteCaseCheckRequestFeeCommand
    {
        get { return new DelegateCommand(DeleteCaseCheckRequestFee, IsCheckRequesteEditable); }
    }

    private void DeleteCaseCheckRequestFee()
    {
        if (SelectedCaseCheckRequestFee == null) return;
        SelectedCaseCheckRequest.CaseCheckRequestFees.Remove(SelectedCaseCheckRequestFee);
        // Clearing the selection lets the getter choose the first remaining fee, or null when the
        // list is now empty.
        SelectedCaseCheckRequestFee = null;
        MarkCaseCheckRequestDirty();
    }
    public ICommand PostReceiptCommand
    {
        get { return new DelegateCommand(PostReceipt, CanPost); }
    }

    /// <summary>
    /// Returns a new list holding only the selected case.
    /// </summary>
    private List<Case> GetCaseForReceipt()
    {
        var cases = new List<Case>();
        cases.Add(SelectedCase);
        return cases;
    }

    /// <summary>
    /// Built anew on every call, so each total getter reflects the receipt's current state;
    /// Location comes from the user's location preference, LoggedInUser from the active connection,
    /// and GLOperation is set to None.
    /// </summary>
    private ReceiptPostParams GetReceiptEntity()
    {
        var entity = new ReceiptPostParams();
        entity.Location = ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference();
        if (SelectedCaseReceipt != null)
        {
            entity.Receipt = SelectedCaseReceipt.Receipt;
        }
        entity.Cases = new ObservableCollection<Case>();
        entity.Cases.Add(SelectedCase);
        entity.LoggedInUser = ConnectionSingleton.Instance.ActiveConnection.UserID;
        entity.GLOperation = ReceiptGLOperation.None;
        return entity;
    }

    private void PostReceipt()
    {

        // CanPost is checked here as well as in the command's can-execute.
        if (!CanPost()) return;
        var result = PostReceipt(false, null, false);
        // Imaging runs only when the post returned true and AutoImageReceiptOnPost is on, passing
        // the receipt id as the "receiptid" parameter.
        if (result && Singleton.Setting.AutoImageReceiptOnPost)
        {
            ImageReport("receipt", "receiptid", SelectedCaseReceipt.Receipt.Id.ToString());
        }
    }
    /// <summary>
    /// Sets IsBusy, saves, navigates to the Reports workspace and publishes ImageReportWithParms
    /// carrying the report control, parameter, value and the selected case id; the finally block
    /// clears IsBusy even if a step throws.
    /// </summary>
    private void ImageReport(string programcontrol, string param, string value)
    {

        try
        {
            IsBusy = true;
            TaxDeed.Domain.TraceLogging.LogInfo("ImageReport - START");
            var startDate = DateTime.Now;
            Save();

            NavigationController.NavigateToWorkspace(Workspace.Reports);

            //if configured with time buffer
            if (Singleton.Setting.ImageReceiptBuffer > 0)
            {
                // With a buffer of 3, DoEvents is called repeatedly for about three seconds after
                // navigation before the event is published; a buffer of 0 or less skips the wait.
                var updatedDateTime = DateTime.Now.AddSeconds(Singleton.Setting.ImageReceiptBuffer);
                while (DateTime.Now < updatedDateTime)
                {
                    DoEvents();
                }
            }

            // used subscribe event to fire to the report list
            this.GetEvent<ImageReportWithParms>().Publish(ReportParms.Create(programcontrol, param, value,
                SelectedCase.Id.ToString()));

            // The logged time covers the save, the navigation, any buffer wait and the publish.
            var endDate = DateTime.Now;
            var elapsedLoad = endDate.Subtract(startDate);
            var timeToLoadMessage =
                $" ImageReport - Time: {elapsedLoad.TotalMilliseconds} Miliseconds  ({elapsedLoad.TotalSeconds} Seconds)  ({elapsedLoad.TotalMinutes} Minutes)";

            TaxDeed.Domain.TraceLogging.LogInfo("ImageReport - END");
            TaxDeed.Domain.TraceLogging.LogInfo(timeToLoadMessage);
        }
        finally
        {
            IsBusy = false;
        }
    }


}
