/*
 * Marks and unmarks a posted check payment as NSF, and revises, voids or un-voids receipts for the
 * receipt screen, with ContinuePost choosing the posting date for all of them. NSF and UnNSF run
 * through ReviseReceipt with mode flags. Revise, void and un-void follow one sequence on the
 * Entity: permission check, set GLOperation, ContinuePost, Save, ProcessReceipt with SkipCaseSaves
 * set, AutoDisburse, CheckToReloadCase, then change notifications and balance updates. If
 * processing throws, the view model reloads and rethrows, or shuts the application down when the
 * reload itself fails. ReviseReceipt also saves each linked fee's QuantityTotal before processing
 * and puts it back afterwards unless fees are recalculated.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using R = System.Reflection;

using TaxDeed.Domain.Entities;
using TaxDeed.Domain;
using TaxDeed.WPF.Utility;
using Telerik.Windows.Controls.GridView;
using G = Telerik.Windows.Controls.GridView;
using TaxDeed.ServiceAgent;
using CrystalDecisions.CrystalReports.Engine;
using static TaxDeed.Domain.Entities.Setting;
using T = Telerik.Windows.Controls;
using ImageGear.Cleanup;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Presentation.Codes;
using Telerik.Windows;
using CC = TaxDeed.Infrastructure.CrossCutting;

namespace TaxDeed.WPF.ViewModels
{
    public partial class ReceiptViewModel : ViewModelBase, INotifyPropertyChanged
    {
        //NSF
        void CheckToRemoveNSFFee()
        {
            // Looks up the fee definition whose program control is "nsffee" (trimmed,
            // case-insensitive). If it is not configured, or has an Id of 0, there is nothing to
            // remove and the method ends before touching the case.
            var nfee = FeeCalculation.Fees.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "nsffee");

            if (nfee == null || nfee.Id == 0)
            {
                return;
            }

            // The NSF document type may be null; then the NSF-document cleanup at the end is
            // skipped, because removeNSFDoc is only set inside the dt != null branch.
            var dt = Singleton.DocumentTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "nsfdoc");

            CaseFee nsffee = null;
            bool removeNSFDoc = false;
            // Ids are copied into plain lists before the lookups below, so removing receipt fees
            // from the live collections does not change a collection that is still being
            // enumerated.
            List<long> t_ids = new List<long>();

            foreach (var item in SelectedCase.CaseFees.Where(t => t.FeeId.GetValueOrDefault() == nfee.Id))
            {
                t_ids.Add(item.Id);
            }

            foreach (var id in t_ids)
            {
                var casefee = SelectedCase.CaseFees.FirstOrDefault(t => t.Id == id);

                // Only an unpaid NSF case fee is removed, and the break below stops at the first
                // one found, so at most one NSF fee goes per call. Example: NSF fees with
                // AmountPaid 25 and 0 leave the first in place and remove the second.
                if (casefee.AmountPaid.GetValueOrDefault() == 0)
                {
                    List<long> cr_ids = new List<long>();
                    foreach (var creceipt in SelectedCase.CaseReceipts) { cr_ids.Add(creceipt.Id); }

                    foreach (var crid in cr_ids)
                    {
                        var creceipt = SelectedCase.CaseReceipts.FirstOrDefault(t => t.Id == crid);

                        List<long> crf_ids = new List<long>();
                        foreach (var crfee in creceipt.CaseReceiptFees) { crf_ids.Add(crfee.Id); }

                        foreach (var crfid in crf_ids)
                        {
                            var crfee = creceipt.CaseReceiptFees.FirstOrDefault(t => t.Id == crfid);

                            if (crfee.CaseFeeId == casefee.Id)
                            {
                                // Receipt-fee links to that case fee are removed from the selected
                                // case receipt, and only when the linking case receipt has the
                                // same ReceiptId. Links on other receipts are kept.
                                if (SelectedCaseReceipt.ReceiptId == creceipt.ReceiptId.GetValueOrDefault())
                                {
                                    SelectedCaseReceipt.CaseReceiptFees.Remove(crfee);
                                }
                            }
                        }
                    }

                    nsffee = casefee;

                    break;
                }
            }

            if (nsffee != null)
            {


                if (dt != null)
                {
                    // A case fee with any positive AmountPaid keeps the NSF document. The removed
                    // NSF fee itself has AmountPaid 0, so it never counts here.
                    bool hasOtherFees = false;

                    foreach (var fee in SelectedCase.CaseFees)
                    {
                        if (fee.AmountPaid.GetValueOrDefault() > 0)
                        {
                            hasOtherFees = true;
                            break;
                        }
                    }

                    if (!hasOtherFees)
                        removeNSFDoc = true;
                }

                // The case's fee totals are recomputed after the removal, and FeeList is raised so
                // the grid shows the new list.
                SelectedCase.CaseFees.Remove(nsffee);
                SelectedCase.UpdateFees();
                UpdateCaseFeesTotal();

                PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
            }

            if (removeNSFDoc)
            {
                // Removes every document of the NSF type that has no images, one per pass, until
                // none is left. Documents of that type that carry images are kept.
                while (SelectedCase.Documents.Any(t => t.DocumentTypeId.GetValueOrDefault() == dt.Id
                    && t.DocumentImages.Count == 0))
                {
                    SelectedCase.Documents.Remove(SelectedCase.Documents.FirstOrDefault(t => t.DocumentTypeId.GetValueOrDefault() == dt.Id
                         && t.DocumentImages.Count == 0));
                }
            }
        }

        public ICommand NSFCommand
        {
            // Each read of the property builds a new DelegateCommand bound to NSF, with no
            // can-execute check.
            get { return new DelegateCommand(NSF); }
        }
        void NSF()
        {
            try
            {
                // Runs a revise in NSF mode, which checks the NSF right itself. The finally block
                // clears ProcessNSFOrUnNSFCheck on every payment of the selected receipt,
                // including after an early return or an exception, so the flag set inside
                // ReviseReceipt lasts only for that one processing run.
                ReviseReceipt(false, true, false);
            }
            finally
            {
                foreach (var item in this.SelectedCaseReceipt.Receipt.ReceiptPayments)
                {
                    item.ProcessNSFOrUnNSFCheck = false;
                }
            }

            if (this.PropertyChanged != null)
            {
                // Both visibility properties are raised so the NSF and Un-NSF buttons swap once
                // the payment's NSF state has changed.
                this.PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));
            }
        }

        public ICommand UnNSFCommand
        {
            get { return new DelegateCommand(UnNSF); }
        }
        void UnNSF()
        {
            try
            {
                // Same flow as NSF, but the revise runs in Un-NSF mode and clears the payment's
                // NSF flag.
                ReviseReceipt(false, false, true);
            }
            finally
            {
                foreach (var item in this.SelectedCaseReceipt.Receipt.ReceiptPayments)
                {
                    item.ProcessNSFOrUnNSFCheck = false;
                }
            }

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));
            }
        }
        public bool NSFVisibility
        {
            get
            {
                // The NSF button needs four things: the NSF option is enabled, a payment and a
                // posted receipt are selected, the payment type is "check", and the payment is not
                // already NSF.
                if (Singleton.Setting.NSFOption == NSFOption.None)
                {
                    return false;
                }
                if (SelectedReceiptPayment == null || SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null || SelectedCaseReceipt.Receipt.IsPosted() == false)
                {
                    return false;
                }
                if (SelectedPaymentType != "check")
                {
                    return false;
                }
                return SelectedReceiptPayment.NSF.GetValueOrDefault() == false;
            }
        }
        public bool UnNSFVisibility
        {
            get
            {
                // Same receipt and check-payment conditions as NSFVisibility, but this one does
                // not look at the NSF option setting and needs the payment to be NSF already.
                if (SelectedReceiptPayment == null || SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null || SelectedCaseReceipt.Receipt.IsPosted() == false)
                {
                    return false;
                }
                if (SelectedPaymentType != "check")
                {
                    return false;
                }
                return SelectedReceiptPayment.NSF.GetValueOrDefault() == true;
            }
        }

        public String SelectedPaymentType
        {
            get
            {
                // Returns an empty string when no payment is selected, its type id is null or 0,
                // or the id matches no payment type. An empty string never equals "check", so both
                // buttons stay hidden in those cases.
                if (SelectedReceiptPayment == null || SelectedReceiptPayment.PaymentTypeId == null || SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault() == 0)
                {
                    return "";
                }
                var pt = FeeCalculation.PaymentTypes.FirstOrDefault(t => t.Id == SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault());

                if (pt == null)
                {
                    return "";
                }

                return pt.ProgramControl.CompareValue();
            }
        }

        void ReviseReceipt()
        {
            // A plain revise: permission is checked against the Revise Receipt right, and no NSF
            // state is changed.
            ReviseReceipt(false, false, false);
        }
        /// <summary>
        /// skipPermissionCheck bypasses all three rights. When checks run, NSF and Un-NSF always
        /// pass true as the last HasPermision argument, while a plain revise uses
        /// Setting.ShowOverrideAuditWindow.
        /// </summary>
        void ReviseReceipt(bool skipPermissionCheck, bool nsf = false, bool unnsf = false)
        {
            bool isNSForUnNSF = false;
            if (skipPermissionCheck == false)
            {
                if (nsf)
                {
                    if (!HasPermision(RightConstants.NSF, "NSF Check", true))
                    {
                        return;
                    }
                }
                else if (unnsf)
                {
                    if (!HasPermision(RightConstants.UnNSF, "Un-NSF Check", true))
                    {
                        return;
                    }
                }
                else
                {
                    if (!HasPermision(RightConstants.ReviseReceipt, "Revise Receipt", Setting.ShowOverrideAuditWindow))
                    {
                        return;
                    }
                }
            }

            // The payment's NSF flag is changed before ContinuePost, so the receipt is processed
            // with the new state. ProcessNSFOrUnNSFCheck stays true until the NSF or UnNSF
            // caller's finally block clears it.
            if (nsf)
            {
                this.SelectedReceiptPayment.NSF = true;
                this.SelectedReceiptPayment.ProcessNSFOrUnNSFCheck = true;
                isNSForUnNSF = true;
            }
            else if (unnsf)
            {
                this.SelectedReceiptPayment.NSF = false;
                this.SelectedReceiptPayment.ProcessNSFOrUnNSFCheck = true;
                isNSForUnNSF = true;
            }

            var entity = Entity;
            entity.GLOperation = ReceiptGLOperation.Revise;

            // A receipt that has a PriorCashierDate skips the add-and-post fee recalculation after
            // processing, and its fee totals are put back from the saved amounts instead.
            bool dontFeeUpdate = entity.Receipt.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue;

            // Saves each linked case fee's QuantityTotal into AmountBeforeRevising before
            // processing. The restore step after processing compares against and resets to these
            // values.
            foreach (var caseReceipt in entity.CaseReceipts)
            {
                foreach (CaseReceiptFee crf in caseReceipt.CaseReceiptFees)
                {
                    crf.AmountBeforeRevising = caseReceipt.CaseObject.CaseFees.FirstOrDefault(t => t.Id == crf.CaseFeeId.GetValueOrDefault()).QuantityTotal;
                }
            }
            if (ContinuePost(entity) == false)
            {
                if (isNSForUnNSF)
                {
                    // The user cancelled the posting date. Setting NSF to unnsf undoes the change
                    // made above: NSF mode had set true and gets false back, Un-NSF mode had set
                    // false and gets true back.
                    this.SelectedReceiptPayment.NSF = unnsf;
                }
                return;
            }

            try
            {
                IsBusy = true;
                DoEvents();

                Save();

                IsBusy = true;

                entity.SkipCaseSaves = true;
                ServiceLocator.CaseManagementService.ProcessReceipt(entity);

                AutoDisburse(entity);
                CheckToReloadCase();

                // The NSF fee is added or removed only after the receipt has been processed and
                // the case reloaded, and it is skipped if processing threw.
                if (nsf && isNSForUnNSF)
                {
                    CheckToAddNSFFee();
                }

                if (unnsf && isNSForUnNSF)
                {
                    CheckToRemoveNSFFee();
                }
            }
            catch (Exception xx)
            {
                try
                {
                    // Before ReLoad replaces the data, NSF state, a clone of the credit info, the
                    // reference number and the authorization code of each payment are saved by
                    // payment Id. After the reload they are copied back, so those payment details
                    // are not lost.
                    Dictionary<long, PaymentInformation> paymentInfo = new Dictionary<long, PaymentInformation>();
                    if (entity.Receipt != null && entity.Receipt.ReceiptPayments != null)
                    {
                        foreach (var o in entity.Receipt.ReceiptPayments)
                        {
                            paymentInfo.Add(o.Id, new PaymentInformation()
                            {
                                NSF = o.NSF,
                                ProcessNSFOrUnNSFCheck = o.ProcessNSFOrUnNSFCheck,
                                CreditInfo = o.CreditInfo?.Clone(),
                                ReferenceNumber = o.ReferenceNumber,
                                AuthorizationCode = o.AuthorizationCode
                            });
                        }
                    }

                    ReLoad();

                    var infoType = typeof(PaymentInformation);
                    var accessor = TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember.TypeAccessor.Create(infoType);

                    var recType = typeof(ReceiptPayment);
                    TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember.TypeAccessor recAccessor = TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember.TypeAccessor.Create(recType);

                    // Every public property of PaymentInformation is copied by name onto the
                    // matching ReceiptPayment through TypeAccessor. The names must exist on
                    // ReceiptPayment, or the copy throws and the shutdown path below runs.
                    // Payments whose Id was not saved are left as reloaded.
                    var properties = typeof(PaymentInformation).GetProperties();
                    foreach (var r in entity.Receipt.ReceiptPayments)
                    {
                        if (paymentInfo.ContainsKey(r.Id))
                        {
                            var newPayment = paymentInfo[r.Id];
                            foreach (var prop in properties)
                            {
                                recAccessor[r, prop.Name] = (accessor[newPayment, prop.Name]);
                            }
                        }
                    }
                }
                catch (Exception yy)
                {
                    // Reaching this point means neither the failed processing nor the reload left
                    // consistent data. The error is logged, the user is told, and the application
                    // shuts down; the return prevents the rethrow.
                    TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + yy.ToString());
                    _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                    System.Windows.Application.Current.Shutdown();
                    return;
                }

                // The reload worked, so the original failure is passed on to the caller. The
                // finally block still clears IsBusy.
                throw xx;
            }
            finally
            {
                IsBusy = false;
            }

            // These notifications run only after a successful revise, so the edit state, receipt
            // info and NSF buttons reflect the processed receipt.
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
            PropertyChanged(this, new PropertyChangedEventArgs("ReceiptInfo"));

            PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
            PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));


            UpdateReceiptBalanceAmounts();

            // If the receipt type is not found, the fee totals are simply restored from the saved
            // amounts below.
            var rt = ReceiptTypes.FirstOrDefault(t => t.Id == SelectedCaseReceipt.Receipt.ReceiptTypeId.GetValueOrDefault());

            bool hasAddedAndPostFees = false;
            if (rt != null)
            {
                // Add-and-post receipt types without a prior cashier date have fees recalculated.
                // Overrides are cleared on every linked fee, UpdateCaseFees and OnTotalFeesChange
                // run for each case, and then AddFeesToCaseReceipt is called.
                if (rt.AddAndPostOnNewCase.GetValueOrDefault() && !dontFeeUpdate)
                {

                    foreach (CaseReceipt caseReceipt in entity.CaseReceipts)
                    {

                        foreach (CaseReceiptFee crf in caseReceipt.CaseReceiptFees)
                        {
                            caseReceipt.CaseObject.CaseFees.FirstOrDefault(t => t.Id == crf.CaseFeeId.GetValueOrDefault()).MarkFeeUnOverriden();
                        }

                        ServiceLocator.FeeCalculationService.UpdateCaseFees(caseReceipt.CaseObject);
                        caseReceipt.CaseObject.OnTotalFeesChange();
                    }

                    ServiceLocator.CaseManagementService.AddFeesToCaseReceipt(SelectedCaseReceipt, SelectedCase, SelectedCaseReceipt.Receipt);
                    hasAddedAndPostFees = true;
                }
            }

            // Otherwise each linked fee's QuantityTotal is put back to its value from before the
            // revise. Example: 150 before and 100 after processing is reset to 150; equal values
            // are left alone.
            if (hasAddedAndPostFees == false)
            {
                foreach (CaseReceipt caseReceipt in entity.CaseReceipts)
                {

                    foreach (CaseReceiptFee crf in caseReceipt.CaseReceiptFees)
                    {
                        if (caseReceipt.CaseObject.CaseFees.FirstOrDefault(t => t.Id == crf.CaseFeeId.GetValueOrDefault()).QuantityTotal != crf.AmountBeforeRevising)
                        {
                            caseReceipt.CaseObject.CaseFees.FirstOrDefault(t => t.Id == crf.CaseFeeId.GetValueOrDefault()).QuantityTotal = crf.AmountBeforeRevising;
                        }
                    }
                }
            }


            // OnTotalFeesChange is raised for every linked case fee, whichever path ran above.
            foreach (CaseReceipt caseReceipt in entity.CaseReceipts)
            {


                foreach (CaseReceiptFee crf in caseReceipt.CaseReceiptFees)
                {
                    caseReceipt.CaseObject.CaseFees.FirstOrDefault(t => t.Id == crf.CaseFeeId.GetValueOrDefault()).OnTotalFeesChange();
                }
            }

            UpdateReceiptAmount();
        }

        public ICommand VoidReceiptCommand
        {
            // Void uses CanReviseReceipt as its can-execute check, so it is enabled under the same
            // rule as revising.
            get { return new DelegateCommand(VoidReceipt, CanReviseReceipt); }
        }
        /// <summary>
        /// Same processing sequence as ReviseReceipt with GLOperation Void, but without NSF
        /// handling, the fee-total save and restore, or the payment-detail restore on failure.
        /// </summary>
        void VoidReceipt()
        {
            if (!HasPermision(RightConstants.VoidReceipt, "Void Receipt", Setting.ShowOverrideAuditWindow))
            {
                return;
            }

            var entity = Entity;
            entity.GLOperation = ReceiptGLOperation.Void;

            if (ContinuePost(entity) == false)
            {
                return;
            }

            try
            {
                IsBusy = true;
                DoEvents();

                Save();

                IsBusy = true;

                entity.SkipCaseSaves = true;
                ServiceLocator.CaseManagementService.ProcessReceipt(entity);

                AutoDisburse(entity);
                CheckToReloadCase();
            }
            catch (Exception xx)
            {
                try
                {
                    ReLoad();
                }
                catch (Exception yy)
                {
                    TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + yy.ToString());
                    _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                    System.Windows.Application.Current.Shutdown();
                    return;
                }

                throw xx;
            }
            finally
            {
                IsBusy = false;
            }

            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
            PropertyChanged(this, new PropertyChangedEventArgs("ReceiptInfo"));

            UpdateReceiptBalanceAmounts();
        }

        public ICommand UnVoidReceiptCommand
        {
            get { return new DelegateCommand(UnVoidReceipt, CanUnVoidReceipt); }
        }
        void UnVoidReceipt()
        {
            if (!HasPermision(RightConstants.UnVoidReceipt, "Un-Void Receipt", Setting.ShowOverrideAuditWindow))
            {
                return;
            }

            var entity = Entity;

            // The un-void checks run before ContinuePost and before GLOperation is set, so a
            // blocked un-void never opens the date dialog.
            foreach (var caseReceipt in Entity.CaseReceipts)
            {
                foreach (CaseReceiptFee crf in caseReceipt.CaseReceiptFees)
                {
                    foreach (CaseFee cf in caseReceipt.CaseObject.CaseFees)
                    {
                        // A linked case fee that has since been paid blocks the un-void. The
                        // message names the first such case, and the method returns without
                        // changes.
                        if (cf.Id == crf.CaseFeeId.GetValueOrDefault() && cf.HasBeenPaid)
                        {
                            _messageBoxService.Show(string.Format("This Receipt contains a fee which was been paid on another Receipt on {0} ", Singleton.Setting.CaseNumberLabel) + caseReceipt.CaseObject.CaseNumber, "Cannot Un-Void");
                            return;
                        }
                    }
                }

                // A voided receipt can only be restored if the fees still add up to what was
                // voided. Example: voided payments of 200 against current fees of 210 give a
                // difference of 10, so the un-void is refused.
                if (caseReceipt.Receipt.IsVoided() && caseReceipt.Receipt.TotalVoidedPayments() - entity.TotalFees() != 0)
                {
                    _messageBoxService.Show(string.Format("The total fee amount has changed since this receipt has been voided on {0} ", Singleton.Setting.CaseNumberLabel) + caseReceipt.CaseObject.CaseNumber, "Cannot Un-Void");
                    return;//not valid
                }
            }
            // GLOperation is set only after all validation has passed.
            entity.GLOperation = ReceiptGLOperation.UnVoid;
            if (ContinuePost(entity) == false)
            {
                return;
            }

            try
            {
                IsBusy = true;
                DoEvents();

                Save();

                IsBusy = true;

                entity.SkipCaseSaves = true;
                ServiceLocator.CaseManagementService.ProcessReceipt(entity);

                AutoDisburse(entity);
                CheckToReloadCase();
            }
            catch (Exception xx)
            {
                try
                {
                    ReLoad();
                }
                catch (Exception yy)
                {
                    TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + yy.ToString());
                    _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                    System.Windows.Application.Current.Shutdown();
                    return;
                }

                throw xx;
            }
            finally
            {
                IsBusy = false;
            }

            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
            PropertyChanged(this, new PropertyChangedEventArgs("ReceiptInfo"));

            UpdateReceiptBalanceAmounts();
        }

        /// <summary>
        /// Returns false to cancel the operation and true to go on, leaving a PostDateOverride on
        /// the entity. Any setting value other than 1 to 4 skips both dialog branches and ends with
        /// a not-overridden date.
        /// </summary>
        public bool ContinuePost(ReceiptPostParams entity)
        {
            // A receipt counts as multi-case when the entity has more than one case. The override
            // is cleared first, so an earlier call's date is not reused.
            entity.Receipt.IsMultiCase = entity.Cases.Count > 1;
            entity.PostDateOverride = null;

            // For settings 1 and 3, the Pick Accounting Date right is required: without it the
            // method returns false and the operation stops.
            if (Setting.GetPickAccountingDate() == 1 || Setting.GetPickAccountingDate() == 3)
            {
                if (HasPermision(RightConstants.PickAccountingDate, "Pick Accounting Date", false))
                {
                    var gl = SelectGLDateParams.CreateNew();
                    gl.PickAccountingDateSetting = Setting.GetPickAccountingDate();
                    gl.OriginalCashierID = entity.Receipt.CashierByUserId.GetValueOrDefault();

                    // Post starts the dialog from PriorCashierDate, and Revise and Void from
                    // CashierDate. UnVoid and other operations leave OriginalDate unset.
                    // DateTime.MinValue counts as no date.
                    switch (entity.GLOperation)
                    {
                        case ReceiptGLOperation.Post:
                            {
                                if (entity.Receipt.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                                {
                                    gl.OriginalDate = entity.Receipt.PriorCashierDate.GetValueOrDefault();
                                }

                                break;
                            }
                        case ReceiptGLOperation.Revise:
                        case ReceiptGLOperation.Void:
                            {
                                if (entity.Receipt.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                                {
                                    gl.OriginalDate = entity.Receipt.CashierDate.GetValueOrDefault();
                                }

                                break;
                            }
                    }
                    gl.Message = "Select Posting Date";

                    // When the parameters offer no choice, no dialog is shown and the date is
                    // recorded as not overridden.
                    if (gl.NoOptions)
                    {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        return true;
                    }

                    gl = NavigationController.ShowSelectGLDateWindow(gl);

                    // The user closed the date window without choosing a date, so the operation is
                    // cancelled.
                    if (!gl.DateSet)
                    {
                        return false;
                    }

                    entity.PostDateOverride = PostDateOverride.CreateNew(gl.Date, gl.CashierID, gl.DateSet);
                }
                else
                {
                    return false;
                }
            }

            // For settings 2 and 4 the right is checked without a prompt. Users without it go
            // ahead with the default date instead of being stopped.
            if (Setting.GetPickAccountingDate() == 2 || Setting.GetPickAccountingDate() == 4)
            {
                if (ServiceLocator.PermissionService.DoesHavePermission(RightConstants.PickAccountingDate))
                {
                    var gl = SelectGLDateParams.CreateNew();
                    gl.PickAccountingDateSetting = Setting.GetPickAccountingDate();
                    gl.OriginalCashierID = entity.Receipt.CashierByUserId.GetValueOrDefault();

                    switch (entity.GLOperation)
                    {
                        case ReceiptGLOperation.Post:
                            {
                                if (entity.Receipt.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                                {
                                    gl.OriginalDate = entity.Receipt.PriorCashierDate.GetValueOrDefault();
                                }

                                break;
                            }
                        case ReceiptGLOperation.Revise:
                        case ReceiptGLOperation.Void:
                            {
                                if (entity.Receipt.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                                {
                                    gl.OriginalDate = entity.Receipt.CashierDate.GetValueOrDefault();
                                }

                                break;
                            }
                    }

                    gl.Message = "Select Posting Date";

                    if (gl.NoOptions)
                    {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        return true;
                    }

                    gl = NavigationController.ShowSelectGLDateWindow(gl);

                    if (!gl.DateSet)
                    {
                        return false;
                    }

                    entity.PostDateOverride = PostDateOverride.CreateNew(gl.Date, gl.CashierID, gl.DateSet);
                }
            }

            // Any path that did not pick a date, such as an unmatched setting or settings 2 and 4
            // without the right, ends here with a not-overridden date.
            if (entity.PostDateOverride == null)
            {
                entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
            }

            return true;
        }

        public ICommand PrintReceiptCommand
        {
            // Printing is enabled only while IsReceiptSelected allows it.
            get { return new DelegateCommand(PrintReceipt, IsReceiptSelected); }
        }
    }
}
