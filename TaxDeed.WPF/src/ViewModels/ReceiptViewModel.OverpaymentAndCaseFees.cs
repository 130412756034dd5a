/*
 * Handles the overpayment fee on a case and the fee lines on the selected case receipt.
 * AddOverPaymentFeeForSingleCase takes a net amount, or reads Entity.Balance() when given zero,
 * where a negative value is an overpayment and a positive one a shortage. On a shortage it drops
 * one unused overpayment case fee; otherwise it finds or creates a reusable case fee, adds the
 * amount, links it to the selected receipt and refreshes the totals. GetReceiptEntity assigns
 * Entity, so it must run before a zero-total call can read a balance. Each command property builds
 * a new DelegateCommand on every get.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Unity;
using System.Windows.Documents;
using System.Printing;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;
using ExpressMath;
using System.Security;
#endregion


namespace TaxDeed.WPF.ViewModels
{
    public partial class ReceiptViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Adjusts the overpayment case fee on SelectedCase for SelectedCaseReceipt; multi set to
        /// true suppresses the message boxes so the method can run once per case in a batch.
        /// </summary>
        private void AddOverPaymentFeeForSingleCase(decimal singelCaseTotal, bool multi = false)
        {
            decimal OverPay = 0;
            // making sure user actually selected a valid item that it permissable
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null) return;

            // CANNOT EDIT POSTED, OR CANCELLED RECEIPTS.
            if (SelectedCaseReceipt.Receipt.IsPosted() || SelectedCaseReceipt.Receipt.IsVoided()) return;

            TraceLogging.LogInfo("AddOverPaymentFeeForSingleCase: " + singelCaseTotal.ToString("c"), SelectedCaseReceipt.Case);
            // first calculate how everything nets together
            if (singelCaseTotal == decimal.Zero)
            {
                // A zero total means no per-case amount was passed, so the net balance of the
                // Entity built by GetReceiptEntity is used instead.
                OverPay = Entity.Balance();
            }
            else
            {
                OverPay = singelCaseTotal;
            }
            // Rounding to cents here keeps the zero test below from missing amounts such as 0.001.
            OverPay = ExpressionEngine.RoundData(OverPay, 2);
            var clerkKeepCutoff = Setting.OverPaymentClerkKeepCutoff;
            string overFee = "OVERPAYMENTFEE";
            // A small overpayment goes to the clerk-keep fee instead; for example OverPay -12.50
            // with a cutoff of 20 gives 12.50 <= 20, so the clerk-keep key is used. A cutoff of
            // zero or less turns this path off.
            if (OverPay < 0 && (OverPay * -1)<=clerkKeepCutoff && clerkKeepCutoff > 0)
            {
                overFee = "OVERPAYMENTFEEClerkKeep";
            }

            // The fee definition is matched by comparing its program control against the
            // lowercased key.
            Fee fee = FeeCalculation.Fees.FirstOrDefault(t => t.ProgramControl.CompareValue() == overFee.ToLower());
            CaseFee caseFee = null;
            // if there is nothing to calculate then stop (might need set to 0)
            if (OverPay == 0)
            {
                if (!multi)
                {
                    _messageBoxService.Show("The receipt balance is zero, no need for an overpayment fee.", "No Overpayment Exists");
                    
                }
                return;
            }
            // if its positive then remove the first unused entry
            if (OverPay > 0 && OverPay > SelectedCase.AmountLeftToDisburse(overFee))
            {
                // An unused entry is removed only when some amount is still undisbursed on this
                // fee.
                if (SelectedCase.AmountLeftToDisburse(overFee) > 0)
                {
                    bool exists = false;
                    foreach (var it in SelectedCase.CaseFees.Where(t => t.FeeId.GetValueOrDefault() == fee.Id))
                    {
                        exists = false;
                        // A case fee can be removed only if it has not been paid or disbursed and
                        // no other receipt or check request still references it.
                        if (!it.HasBeenPaidOrDisbursed)
                        {
                            // foreach other receipt, see ifs its still using it
                            foreach (var itr in SelectedCase.CaseReceipts.Where(t => t.Id != SelectedCaseReceipt.Id))
                            {
                                foreach (var itrf in itr.CaseReceiptFees)
                                {
                                    if (itrf.CaseFeeId == it.Id)
                                    {
                                        exists = true;
                                        // This break leaves only the innermost loop; exists stays
                                        // true, so the outer loops just finish without effect.
                                        break;
                                    }
                                }
                            }
                            // other requests as well
                            foreach (var itcr in SelectedCase.CaseCheckRequests)
                            {
                                foreach (var itcrf in itcr.CaseCheckRequestFees)
                                {
                                    if (itcrf.CaseFeeId == it.Id)
                                    {
                                        exists = true;
                                        break;
                                    }
                                }
                            }
                            if (exists == false)
                            {
                                caseFee = it;
                                CaseReceiptFee caseReceiptFee = null;
                                foreach (var it2 in SelectedCase.CaseReceipts.Where(t => t.Id == SelectedCaseReceipt.Id))
                                {
                                    foreach (var it3 in it2.CaseReceiptFees)
                                    {
                                        if (it3.CaseFeeId == caseFee.Id)
                                        {
                                            caseReceiptFee = it3;
                                            break;
                                        }
                                    }
                                }
                                if (caseReceiptFee != null)
                                {
                                    // The link on this receipt is removed first so that no
                                    // CaseReceiptFee points at the case fee deleted next.
                                    SelectedCaseReceipt.CaseReceiptFees.Remove(caseReceiptFee);
                                }
                                SelectedCase.CaseFees.Remove(caseFee);
                                // Only the first removable entry is deleted per call.
                                break;
                            }
                        }
                    }
                }
                if (!multi)
                {
                    _messageBoxService.Show("The receipt has a shortage, no need for an overpayment fee.", "No Overpayment Exists");
                }
                return;
            }
            // otherwise we need to actually update a fee. lets go.
            OverPay *= -1;
            bool newFee = true;
            bool exists2 = false;
            // Uses the same reuse rule as the shortage branch: the first unpaid, undisbursed fee
            // of this type that no other receipt or check request references.
            foreach (var it in SelectedCase.CaseFees.Where(t => t.FeeId.GetValueOrDefault() == fee.Id))
            {
                exists2 = false;
                if (!it.HasBeenPaidOrDisbursed)
                {
                    // foreach other receipt, see ifs its still using it
                    foreach (var itr in SelectedCase.CaseReceipts.Where(t => t.Id != SelectedCaseReceipt.Id))
                    {
                        foreach (var itrf in itr.CaseReceiptFees)
                        {
                            if (itrf.CaseFeeId == it.Id)
                            {
                                exists2 = true;
                                break;
                            }
                        }
                    }
                    // other requests as well
                    foreach (var itcr in SelectedCase.CaseCheckRequests)
                    {
                        foreach (var itcrf in itcr.CaseCheckRequestFees)
                        {
                            if (itcrf.CaseFeeId == it.Id)
                            {
                                exists2 = true;
                                break;
                            }
                        }
                    }
                    if (exists2 == false)
                    {
                        caseFee = it;
                        newFee = false;
                        break;
                    }
                }
            }
            if (newFee)
            {
                caseFee = CaseFee.CreateNew();
                // Sequence is assigned before the add, so with 3 existing case fees the new one
                // gets 4.
                caseFee.Sequence = SelectedCase.CaseFees.Count + 1;
                SelectedCase.CaseFees.Add(caseFee);
                SelectedCase.OnTotalFeesChange();
                caseFee.OnTotalFeesChange();
                caseFee.FeeId = fee.Id;
                ServiceLocator.FeeCalculationService.CheckCaseFee(caseFee);
                ServiceLocator.FeeCalculationService.UpdateCaseFees(SelectedCase);
                SelectedCase.OnTotalFeesChange();
                caseFee.OnTotalFeesChange();
            }
            // For a reused fee the amount accumulates, for example quantity 5 plus an overpayment
            // of 10 gives 15.
            caseFee.QuantityTotal += OverPay;
            SelectedCase.UpdateFees();
            SelectedCase.OnTotalFeesChange();
            caseFee.OnTotalFeesChange();
            // Cases are saved here, before the receipt link below is checked or created.
            SaveCases();
            // in the selected case receipt, see if overpay fee is listed by this casefee already
            CaseReceiptFee caseReceiptFee2 = null;
            exists2 = false;
            foreach (var it2 in SelectedCase.CaseReceipts.Where(t => t.Id == SelectedCaseReceipt.Id))
            {
                foreach (var it3 in it2.CaseReceiptFees)
                {
                    if (it3.CaseFeeId == caseFee.Id)
                    {
                        caseReceiptFee2 = it3;
                        exists2 = true;
                        break;
                    }
                }
            }
            // A fee not yet linked to this receipt gets a new link, and its quantity is reset to
            // this receipt's overpayment alone, replacing the sum computed above.
            if (!exists2)
            {
                caseReceiptFee2 = new CaseReceiptFee();
                caseReceiptFee2.CaseFeeId = caseFee.Id;
                SelectedCaseReceipt.CaseReceiptFees.Add(caseReceiptFee2);
                caseFee.QuantityTotal = OverPay;
                SelectedCase.UpdateFees();
                SelectedCase.OnTotalFeesChange();
                caseFee.OnTotalFeesChange();
            }

            // A fee that nets to zero is dropped together with its receipt link; for example a
            // linked fee of 10 plus an adjustment of -10 gives 0.
            if (caseFee.QuantityTotal == 0)
            {
                SelectedCaseReceipt.CaseReceiptFees.Remove(caseReceiptFee2);
                SelectedCase.CaseFees.Remove(caseFee);
            }
            // The receipt amount and the paid-for-items totals are refreshed last so the UI shows
            // the changed fee.
            UpdateReceiptAmount();
            SelectedCaseReceipt.OnTotalPaidForItemsChanged();
        }
        public ICommand AddCaseReceiptFeeCommand
        {
            get
            {
                // Adding a fee line is allowed only while a case receipt is selected and CanPost
                // allows it.
                return new DelegateCommand(AddCaseReceiptFee, () => IsCaseReceiptSelected() && CanPost());
            }
        }
        private void AddCaseReceiptFee()
        {
            CaseReceiptFee caseReceiptFee = new CaseReceiptFee();
            SelectedCaseReceipt.CaseReceiptFees.Add(caseReceiptFee);
            // The new empty line is selected so that it can be edited right away.
            SelectedCaseReceiptFee = caseReceiptFee;
        }

        public ICommand DeleteCaseReceiptFeeCommand
        {
            get
            {
                return new DelegateCommand(DeleteCaseReceiptFee, IsCaseReceiptFeeSelected);
            }
        }

        private void DeleteCaseReceiptFee()
        {
            if (SelectedCaseReceiptFee == null)
                return;

            SelectedCaseReceipt.CaseReceiptFees.Remove(SelectedCaseReceiptFee);
            // Balances are recomputed because removing the line changes the receipt total.
            UpdateReceiptBalanceAmounts();
        }

        public CaseReceiptFee SelectedCaseReceiptFee
        {
            get
            {
                // When nothing is selected, the getter falls back lazily to the receipt's first
                // fee line and keeps it as the selection.
                if (_selectedCaseReceiptFee == null && SelectedCaseReceipt != null && SelectedCaseReceipt.Receipt != null && SelectedCaseReceipt.CaseReceiptFees != null && SelectedCaseReceipt.CaseReceiptFees.Count > 0)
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

        public ICommand PostReceiptCommand
        {
            get
            {
                return new DelegateCommand(PostReceipt, CanPost);
            }
        }

        /// <summary>
        /// The list holds only the selected case.
        /// </summary>
        private List<Case> GetCaseForReceipt()
        {
            List<Case> cases = new List<Case>();
            cases.Add(SelectedCase);
            return cases;
        }

        /// <summary>
        /// Builds the posting parameters for the selected receipt and stores them in Entity, which
        /// the overpayment logic reads its balance from.
        /// </summary>
        private ReceiptPostParams GetReceiptEntity()
        {
            ReceiptPostParams entity = new ReceiptPostParams();
            // Messages raised during posting are routed to DisplayMessage; each call subscribes a
            // new parameter object.
            entity.TheMessage += DisplayMessage;
            entity.Location = ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference();
            entity.Receipt = SelectedReceipt;
            entity.LoggedInUser = ConnectionSingleton.Instance.ActiveConnection.UserID;
            // The receipt is posted with the GL-only update mode.
            entity.GLOperation = ReceiptGLOperation.JustUpdateGL;
            Entity = entity;
            return entity;
        }
        /// <summary>
        /// Status text for the UI that raises a change notification so bound views refresh.
        /// </summary>
        public string ProcessingMessage
        {
            get
            {
                return _processingMessage;
            }
            set
            {
                _processingMessage = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ProcessingMessage"));
                }
            }
        }

    }
}
