/*
 * Carries out the receipt tab's actions for a case: revise (including NSF and un-NSF), void,
 * un-void, print, endorse a check, and show audits. Each posting action checks a permission unless
 * told to skip it, builds a receipt entity with GetReceiptEntity, sets its GLOperation, asks
 * ContinuePost, and then sends it to CaseManagementService.ProcessReceipt with IsBusy set. It then
 * refreshes the case fees' paid and disbursed figures. If processing fails, the case is reloaded
 * and the exception is rethrown; if the reload also fails, the application logs the error and
 * shuts down. After a successful post, change notifications refresh the receipt-editing bindings
 * and party escrow is flagged for reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;

using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;
using System.ComponentModel;
using System.Windows.Input;




namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// When nsf and unnsf are both true, nsf wins in every if/else chain below. With
        /// skipPermissionCheck set, none of the three permission checks runs.
        /// </summary>
        private void ReviseReceipt(bool skipPermissionCheck, bool nsf = false, bool unnsf = false)
        {
            bool reviseNSFOccured = false;
            if (!skipPermissionCheck)
            {
                if (nsf)
                {
                    // The NSF and Un-NSF checks pass true as the third argument, while a plain
                    // revise passes Setting.ShowOverrideAuditWindow.
                    if (!HasPermision(RightConstants.NSF, "NSF Check", true)) return;
                }
                else if (unnsf)
                {
                    if (!HasPermision(RightConstants.UnNSF, "Un-NSF Check", true)) return;
                }
                else
                {
                    if (!HasPermision(RightConstants.ReviseReceipt, "Revise Receipt", Setting.ShowOverrideAuditWindow)) return;
                }
            }
            // The payment's NSF flags are captured only when an NSF change is requested, so a
            // declined post can put them back. For a plain revise this stays null and nothing is
            // restored.
            PaymentInformation priorPaymentFlags = null;
            if (nsf || unnsf)
                priorPaymentFlags = new PaymentInformation() { NSF = SelectedReceiptPayment.NSF, ProcessNSFOrUnNSFCheck = SelectedReceiptPayment.ProcessNSFOrUnNSFCheck };
            // The flags are changed on the selected payment before GetReceiptEntity is called
            // below.
            if (nsf)
            {
                SelectedReceiptPayment.NSF = true;
                SelectedReceiptPayment.ProcessNSFOrUnNSFCheck = true;
                // reviseNSFOccured ends up true exactly when nsf or unnsf is set, so the fee
                // checks after processing depend on those two arguments.
                reviseNSFOccured = true;
            }
            else if (unnsf)
            {
                SelectedReceiptPayment.NSF = false;
                SelectedReceiptPayment.ProcessNSFOrUnNSFCheck = true;
                reviseNSFOccured = true;
            }

            var entity = GetReceiptEntity();
            entity.GLOperation = ReceiptGLOperation.RevisePayment;

            // A null PriorCashierDate becomes DateTime.MinValue, so both null and MinValue count
            // as never posted.
            var wasPreviouslyPosted = entity.Receipt.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue;

            // Each receipt fee records its case fee's current total before posting, so the else
            // branch below can put back any total that posting or recalculation changed. A
            // receipt fee with no matching case fee is skipped.
            foreach (var crf in SelectedCaseReceipt.CaseReceiptFees)
            {
                // A null CaseFeeId becomes 0, so it can only match a case fee whose Id is 0.
                var caseFee = SelectedCase.CaseFees.FirstOrDefault(t => t.Id == crf.CaseFeeId.GetValueOrDefault());
                if (caseFee != null)
                    crf.AmountBeforeRevising = caseFee.QuantityTotal;
            }

            // If the user declines to post, the method returns and any NSF flags set above are
            // put back on the payment.
            if (!ContinuePost(entity))
            {
                if (priorPaymentFlags != null)
                {
                    SelectedReceiptPayment.NSF = priorPaymentFlags.NSF;
                    SelectedReceiptPayment.ProcessNSFOrUnNSFCheck = priorPaymentFlags.ProcessNSFOrUnNSFCheck;
                }
                return;
            }
            try
            {
                IsBusy = true;
                DoEvents();
                ServiceLocator.CaseManagementService.ProcessReceipt(entity);
                UpdateCaseFeesPaidDisbursed();
                UpdateCaseFees();
                // Both operands are plain bools, so the non-short-circuit & gives the same result
                // as &&. Because reviseNSFOccured is always true when nsf is set, this runs
                // whenever nsf is true.
                if (nsf & reviseNSFOccured)
                    CheckToAddNSFFee();
                if (unnsf & reviseNSFOccured)
                    CheckToRemoveNSFFee();
            }
            catch (Exception ex)
            {
                try
                {
                    // Before reloading, the NSF flags, a clone of the credit info, the reference
                    // number and the authorization code of each payment are kept, keyed by payment
                    // Id. A duplicate Id makes Add throw, which lands in the inner catch and shuts
                    // the application down.
                    var paymentInformationDict = new Dictionary<long, PaymentInformation>();
                    if (entity.Receipt != null && entity.Receipt.ReceiptPayments != null)
                    {
                        foreach (var item in entity.Receipt.ReceiptPayments)
                        {
                            paymentInformationDict.Add(item.Id, new PaymentInformation()
                            {
                                NSF = item.NSF,
                                ProcessNSFOrUnNSFCheck = item.ProcessNSFOrUnNSFCheck,
                                CreditInfo = item.CreditInfo?.Clone(),
                                ReferenceNumber = item.ReferenceNumber,
                                AuthorizationCode = item.AuthorizationCode
                            });
                        }
                    }
                    // After ReLoad, the kept values are written back onto the payments of this
                    // same entity, matched by Id.
                    ReLoad();

                    // FastMember accessors read and write members by name, so every public
                    // property of PaymentInformation is copied to the ReceiptPayment member with
                    // the same name. ReceiptPayment therefore needs a writable member for each of
                    // them.
                    var piType = TypeAccessor.Create(typeof(PaymentInformation));
                    var rpType = TypeAccessor.Create(typeof(ReceiptPayment));
                    var piProps = typeof(PaymentInformation).GetProperties();

                    foreach (var item in entity.Receipt.ReceiptPayments)
                    {
                        if (paymentInformationDict.ContainsKey(item.Id))
                        {
                            var pi = paymentInformationDict[item.Id];
                            foreach (var pinfo in piProps)
                            {
                                rpType[item, pinfo.Name] = piType[pi, pinfo.Name];
                            }
                        }
                    }
                }
                catch (Exception exin)
                {
                    // A failure while reloading or restoring ends the application after logging
                    // and a message. This path returns without rethrowing.
                    TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + exin.ToString());
                    _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
                // After a successful reload, the original processing exception goes to the caller,
                // so none of the notification or fee-total steps below run.
                throw ex;
            }
            finally
            {
                // IsBusy is cleared on every path, including the shutdown return.
                IsBusy = false;
            }
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
            PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
            PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
            PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));
            // For a receipt type marked AddAndPostOnNewCase that was never posted before, fee
            // overrides are cleared and the fees are recalculated. Otherwise each matched case fee
            // is put back to the total recorded before posting. For example, a fee recorded at
            // 150.00 that reads 175.00 at this point is set back to 150.00.
            var rType = ReceiptTypes.FirstOrDefault(t => t.Id == SelectedCaseReceipt.Receipt.ReceiptTypeId.GetValueOrDefault());
            if (rType != null && rType.AddAndPostOnNewCase.GetValueOrDefault() && !wasPreviouslyPosted)
            {
                foreach (var crf in SelectedCaseReceipt.CaseReceiptFees)
                {
                    // A receipt fee with no matching case fee is skipped by the null-conditional
                    // call.
                    SelectedCase.CaseFees.FirstOrDefault(t => t.Id == crf.CaseFeeId.GetValueOrDefault())?.MarkFeeUnOverriden();
                }
                ServiceLocator.FeeCalculationService.UpdateCaseFees(SelectedCase);
                UpdateCaseFeesTotal();
                ReceiptChanged(false);
            }
            else
            {
                // An NSF fee added during this revise already has AmountBeforeRevising equal to
                // its own total, so this loop leaves it unchanged.
                foreach (var crf in SelectedCaseReceipt.CaseReceiptFees)
                {
                    var caseFee = SelectedCase.CaseFees.FirstOrDefault(t => t.Id == crf.CaseFeeId.GetValueOrDefault());
                    if (caseFee != null && caseFee.QuantityTotal != crf.AmountBeforeRevising)
                        caseFee.QuantityTotal = crf.AmountBeforeRevising;
                }
            }
            // This runs in both branches, after any totals have been restored or recalculated.
            foreach (var crf in SelectedCaseReceipt.CaseReceiptFees)
            {
                SelectedCase.CaseFees.FirstOrDefault(t => t.Id == crf.CaseFeeId.GetValueOrDefault())?.OnTotalFeesChange();
            }
            UpdateReceiptAmount();
            FlagPartyEscrowToReload(true);
        }
        /// <summary>
        /// Looks up the fee whose program control, trimmed and lowercased, equals "nsffee", so "
        /// NSFFee " also matches. It stops if no such fee exists or its Id is 0. An NSF document is
        /// added only when a document type with program control "nsfdoc" exists with a positive Id.
        /// </summary>
        private void CheckToAddNSFFee()
        {
            var nfee = FeeCalculation.Fees.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "nsffee");
            if (nfee == null || nfee.Id == 0) return;
            var dt = Singleton.DocumentTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "nsfdoc");
            if (dt != null && dt.Id > 0)
            {
                AddDocument("nsfdoc");
            }
            CaseFee cf = CaseFee.CreateNew();
            cf.FeeId = nfee.Id;
            ServiceLocator.FeeCalculationService.CheckCaseFee(cf);
            SelectedCase.AddFee(cf);
            SelectedCase.UpdateFees();
            UpdateCaseFeesTotal();
            // The new case fee's Id is read only after Save has run and a receipt fee row has been
            // added for it.
            Save();
            AddCaseReceiptFee();
            SelectedCaseReceiptFee.CaseFeeId = cf.Id;
            CheckReceiptFeeRowEditComplete();
            // Recording the current total here stops ReviseReceipt's restore loop from changing
            // the new fee.
            SelectedCaseReceiptFee.AmountBeforeRevising = cf.QuantityTotal;
        }
        /// <summary>
        /// Removes at most one NSF case fee per call: the first one whose AmountPaid is zero or
        /// null. Its receipt fee rows are removed only from the selected case receipt.
        /// </summary>
        private void CheckToRemoveNSFFee()
        {
            var nfee = FeeCalculation.Fees.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "nsffee");
            if (nfee == null || nfee.Id == 0) return;
            var dt = Singleton.DocumentTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "nsfdoc");
            CaseFee fee = null;
            var removeDoc = false;
            // The Ids are copied into lists first, so the case and receipt collections are not
            // being enumerated while rows are removed from them.
            var list = new List<long>();
            foreach (var item in SelectedCase.CaseFees.Where(t => t.FeeId.GetValueOrDefault() == nfee.Id))
            {
                list.Add(item.Id);
            }

            foreach (var id in list)
            {
                var cFee = SelectedCase.CaseFees.FirstOrDefault(t => t.Id == id);
                if (cFee.AmountPaid.GetValueOrDefault() == 0)
                {
                    var crids = new List<long>();
                    foreach (var item in SelectedCase.CaseReceipts)
                    {
                        crids.Add(item.Id);
                    }
                    foreach (var crid in crids)
                    {
                        var cr = SelectedCase.CaseReceipts.FirstOrDefault(t => t.Id == crid);
                        var crfids = new List<long>();
                        foreach (var item in cr.CaseReceiptFees)
                        {
                            crfids.Add(item.Id);
                        }
                        foreach (var crfid in crfids)
                        {
                            var crf = cr.CaseReceiptFees.FirstOrDefault(t => t.Id == crfid);
                            // A null CaseFeeId never equals cFee.Id.
                            if (crf.CaseFeeId == cFee.Id)
                            {
                                // Only rows belonging to the selected case receipt, matched by
                                // ReceiptId, are removed. Matching rows on other receipts stay.
                                if (SelectedCaseReceipt.ReceiptId == cr.ReceiptId.GetValueOrDefault())
                                {
                                    SelectedCaseReceipt.CaseReceiptFees.Remove(crf);
                                }
                            }
                        }
                    }
                    fee = cFee;
                    break;
                }
            }
            if (fee != null)
            {
                if (dt != null)
                {
                    // The document is removed only if no case fee on the whole case, NSF or not,
                    // has a positive AmountPaid.
                    var shouldCheckOnRemoveDoc = false;
                    foreach (var item in SelectedCase.CaseFees)
                    {
                        if (item.AmountPaid.GetValueOrDefault() > 0)
                        {
                            shouldCheckOnRemoveDoc = true;
                            break;
                        }
                    }
                    if (!shouldCheckOnRemoveDoc)
                    {
                        removeDoc = true;
                    }
                }
                SelectedCase.CaseFees.Remove(fee);
                UpdateCaseFees();
                PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
            }
            if (removeDoc)
            {
                // Every document of the NSF type that has no images is removed, one per pass,
                // until none is left. Documents that have images are kept. removeDoc is only true
                // when dt is non-null.
                while (SelectedCase.Documents.Any(t => t.DocumentTypeId.GetValueOrDefault() == dt.Id && t.DocumentImages.Count == 0))
                {
                    SelectedCase.Documents.Remove(SelectedCase.Documents.FirstOrDefault(t => t.DocumentTypeId.GetValueOrDefault() == dt.Id && t.DocumentImages.Count == 0));
                }
            }
        }



        /// <summary>
        /// Each get creates a new DelegateCommand, and voiding is allowed under the same condition
        /// as revising.
        /// </summary>
        public ICommand VoidReceiptCommand
        {
            get { return new DelegateCommand(VoidReceipt, CanReviseReceipt); }
        }

        private void VoidReceipt()
        {
            VoidReceipt(false);
        }
        /// <summary>
        /// Follows the same post-and-recover flow as a revise, with the GL operation set to void.
        /// Recovery here reloads the case without restoring any payment details.
        /// </summary>
        private void VoidReceipt(bool skipPermissionCheck)
        {
            if (!skipPermissionCheck && !HasPermision(RightConstants.VoidReceipt, "Void Receipt", Setting.ShowOverrideAuditWindow)) return;
            var entity = GetReceiptEntity();
            entity.GLOperation = ReceiptGLOperation.VoidPayment;
            if (!ContinuePost(entity)) return;
            try
            {
                IsBusy = true;
                DoEvents();
                ServiceLocator.CaseManagementService.ProcessReceipt(entity);
                UpdateCaseFeesPaidDisbursed();
                UpdateCaseFees();
            }
            catch (Exception ex)
            {
                try
                {
                    ReLoad();
                }
                catch (Exception exin)
                {
                    TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + exin.ToString());
                    _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
            PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));

            FlagPartyEscrowToReload(true);
        }

        public ICommand UnVoidReceiptCommand
        {
            get { return new DelegateCommand(UnVoidReceipt, CanUnVoidReceipt); }
        }

        private void UnVoidReceipt()
        {
            if (!HasPermision(RightConstants.UnVoidReceipt, "Un-Void Receipt", Setting.ShowOverrideAuditWindow)) return;
            // Un-voiding is refused when any case fee linked to this receipt's rows reports
            // HasBeenPaid.
            foreach (var crf in SelectedCaseReceipt.CaseReceiptFees)
            {
                foreach (var cf in SelectedCase.CaseFees)
                {
                    if (cf.Id == crf.CaseFeeId.GetValueOrDefault() && cf.HasBeenPaid)
                    {
                        _messageBoxService.Show("This Receipt contains a fee which was been paid on another Receipt.", "Cannot Un-Void");
                        return;
                    }
                }
            }
            var entity = GetReceiptEntity();
            // For a voided receipt, the voided payment total must equal the fee total of the
            // freshly built entity. For example, voided payments of 200.00 against fees now
            // totalling 210.00 leave a difference of -10.00, and the un-void is blocked.
            if (SelectedCaseReceipt != null && SelectedCaseReceipt.Receipt != null && SelectedCaseReceipt.Receipt.IsVoided() && (SelectedCaseReceipt.Receipt.TotalVoidedPayments() - entity.TotalFees()) != 0)
            {
                _messageBoxService.Show("The total fee amount has changed since this receipt has been voided.", "Cannot Un-Void");
                return;
            }
            entity.GLOperation = ReceiptGLOperation.UnVoidPayment;
            if (!ContinuePost(entity)) return;
            try
            {
                IsBusy = true;
                DoEvents();
                ServiceLocator.CaseManagementService.ProcessReceipt(entity);
                UpdateCaseFeesPaidDisbursed();
                UpdateCaseFees();
            }
            catch (Exception ex)
            {
                try
                {
                    ReLoad();
                }
                catch (Exception exin)
                {
                    TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + exin.ToString());
                    _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditReceipt"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
            PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
            FlagPartyEscrowToReload(true);
        }


        public ICommand PrintReceiptCommand
        {
            get { return new DelegateCommand(PrintReceipt, IsCaseReceiptSelected); }
        }

        private void PrintReceipt()
        {
            // Shows the "receipt" report with a single receiptid parameter set to the receipt's
            // Id.
            ShowReport("receipt", "receiptid", SelectedCaseReceipt.Receipt.Id.ToString());
        }


        public ICommand EndorseCheckCommand
        {
            get { return new DelegateCommand(EndorseCheck, IsCaseReceiptSelected); }
        }

        private void EndorseCheck()
        {
            // Falls back to the EndorseCheck report whenever PrintEndorsements returns false.
            if (!Singleton.PrintEndorsements(SelectedCase, SelectedCaseReceipt.Receipt))
                ShowReport("EndorseCheck", "receiptid", SelectedCaseReceipt.Receipt.Id.ToString());
        }

        public bool ShowApprovalQueues
        {
            get
            {
                var list = CheckRequest.ApprovalLevels;
                // True only when the approval levels are non-null and hold at least one entry.
                return list != null && list.Count() > 0;
            }
        }

        public bool ShowInSurplusVisible
        {
            get
            {
                return Singleton.Setting.ShowInSurplusVisible;
            }
        }

        public ICommand ShowCaseAuditsCommand
        {
            get { return new DelegateCommand(ShowCaseAudits); }
        }

        public ICommand ShowAuditsCommand
        {
            get { return new DelegateCommand(ShowAudits); }
        }

        private void ShowAudits()
        {
            // Chooses the audit view by the current tab. Any tab without a case here, for example
            // the DR513 or Ledger screens, only shows an information message.
            switch ((TabIndexEnum)TabIndex)
            {
                case TabIndexEnum.General:
                    ShowSimpleCaseAudits();
                    break;
                case TabIndexEnum.Notes:
                    ShowNotesAudits();
                    break;
                case TabIndexEnum.Tasks:
                    ShowTasksAudits();
                    break;
                case TabIndexEnum.Claims:
                    ShowClaimsAudits();
                    break;
                case TabIndexEnum.Documents:
                    ShowDocumentAudits();
                    break;
                case TabIndexEnum.Partys:
                    ShowPartyAudits();
                    break;
                case TabIndexEnum.Fees:
                    ShowCaseFeeAudits();
                    break;
                case TabIndexEnum.Receipts:
                    ShowReceiptAudits();
                    break;
                case TabIndexEnum.CheckRequest:
                    ShowCheckRequestAudits();
                    break;
                default:
                    _messageBoxService.Show("Audit information cannot be viewed on the DR513 or Ledger screens.", "Information");
                    break;
            }

        }

        private void ShowReceiptAudits()
        {
            try
            {
                IsBusy = true;
                // Audits are shown only for a case receipt with a positive Id. Otherwise the
                // method just sets and clears IsBusy.
                if (SelectedCaseReceipt != null && SelectedCaseReceipt.Id > 0)
                {
                    // Each entity name maps to the Ids whose audits the window should list. A null
                    // ReceiptId becomes 0.
                    Dictionary<string, List<long>> c = new Dictionary<string, List<long>>()
                    {
                        { "Receipt", new List<long>() { SelectedCaseReceipt.ReceiptId.GetValueOrDefault() } },
                        { "ReceiptPayment", SelectedCaseReceipt.Receipt.ReceiptPayments.Select(x=>x.Id).ToList() },
                        { "ReceiptGL", SelectedCaseReceipt.Receipt.ReceiptGLs.Select(x=>x.Id).ToList() },
                        { "CaseReceipt", new List<long>() { SelectedCaseReceipt.Id } },
                        { "CaseReceiptFee", SelectedCaseReceipt.CaseReceiptFees.Select(x=>x.Id).ToList() }
                    };
                    NavigationController.ShowAuditWindow(c, "Receipt Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
