/*
 * Manages cashier closeouts and their reconciliation, and keeps one day-level over/short receipt
 * GL entry in step with them. Init must run first: it passes the user id to every repository and
 * stores it for stamping supervisor reconciliation. GetCloseOutId finds or creates a cashier's
 * working closeout. Loading payments recomputes and saves a closeout's system cash and check
 * totals. SetCloseoutReconciled saves reconciliation flags and, for supervisors, also recomputes
 * those totals and rebuilds or removes the day GL entry, saving through the repositories' unit of
 * work itself.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaxDeed.Application.Custom
{
    public class AccountingService : IAccountingService
    {
        IAccountingRepository _accountingRepository = null;
        ICloseOutRepository _closeoutRepository = null;
        IReceiptGLRepository _receiptGLRepository = null;
        IPaymentTypeRepository _paymentTypeRepository = null;
        IFeeRepository _feeRepository = null;

        /// <summary>
        /// Set only by Init and 0 until then; SetCloseoutReconciled records it as the supervisor
        /// user.
        /// </summary>
        long _loggedinUserId;

        public AccountingService(IAccountingRepository accountingRepository, 
            ICloseOutRepository closeoutRepository,
            IReceiptGLRepository receiptGLRepository,
            IPaymentTypeRepository paymentTypeRepository,
            IFeeRepository feeRepository) 
        {
            _accountingRepository = accountingRepository;
            _closeoutRepository = closeoutRepository;
            _receiptGLRepository = receiptGLRepository;
            _paymentTypeRepository = paymentTypeRepository;
            _feeRepository = feeRepository;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;

            _accountingRepository.Init(loggedinUserId);
            _closeoutRepository.Init(loggedinUserId);
            _receiptGLRepository.Init(loggedinUserId);
            _paymentTypeRepository.Init(loggedinUserId);
            _feeRepository.Init(loggedinUserId);
        }

        public List<CaseCheckRequest> GetCaseCheckRequestsByCheckRequest(long id)
        {
            return _accountingRepository.GetCaseCheckRequestsByCheckRequest(id);
        }

        /// <summary>
        /// Returns the cashier's highest-sequence closeout for the date whose CashierReconciled is
        /// explicitly false, since a null flag does not count as open. When none qualifies it
        /// creates and saves a new closeout with the next sequence.
        /// </summary>
        public long GetCloseOutId(long cashierId, DateTime date)
        {
            List<CloseOutItem> closeoutItems = _accountingRepository.GetCloseOutId(cashierId, date);
            

            long closeoutId = 0;
            foreach (CloseOutItem closeOutDTO in closeoutItems.OrderByDescending(t => t.CloseoutSequence))
            {
                if (closeOutDTO.CashierReconciled != null && !(bool)closeOutDTO.CashierReconciled)
                {
                    closeoutId = closeOutDTO.Id;
                    break;
                }
            }

            if (closeoutId == 0)
            {
                // Starts at -1 so the increment gives 0 when no sequenced closeout exists; with
                // sequences 0 and 1 both reconciled, the new closeout gets 2.
                int nextSequence = -1;
                foreach (CloseOutItem closeOutDTO in closeoutItems.Where(t => t.CloseoutSequence != null).OrderByDescending(t => (long)t.CloseoutSequence))
                {
                    nextSequence = closeOutDTO.CloseoutSequence.Value;
                    break;
                }
                nextSequence++;

                CloseOut closeout = CloseOut.CreateNew();
                closeout.CashierUserId = cashierId;
                closeout.CloseoutDate = date;
                closeout.CloseoutSequence = nextSequence;

                _closeoutRepository.Add(closeout);
                _closeoutRepository.UnitofWork.Save();
                closeoutId = closeout.Id;
            }

            return closeoutId;
        }

        public List<CloseOut> GetCloseOuts(DateTime date)
        {
            List<CloseOut> closeouts = _accountingRepository.GetCloseOuts(date);
            closeouts.ForEach(t =>
            {
                t.UpdateDBCopy();
            });
            return closeouts;
        }

        public List<CloseOutPayment> GetCloseOutPayments(CloseOut closeout)
        {
            // Total rows get no payments and no recomputation; a null closeout is passed on to the
            // repository.
            if (closeout?.TotalRow == true)
            {
                return null;
            }

            List<CloseOutPayment> items = _accountingRepository.GetCloseOutPayments(closeout);

            SetSystemPaymentsForCloseout(closeout, items);

            return items;
        }

        /// <summary>
        /// Reloading the payments already recomputes and saves through the two-argument overload,
        /// and the same list is then applied again.
        /// </summary>
        public void SetSystemPaymentsForCloseout(CloseOut closeout)
        {
            SetSystemPaymentsForCloseout(closeout, GetCloseOutPayments(closeout));
        }
        
        public void SetSystemPaymentsForCloseout(CloseOut closeout, List<CloseOutPayment> payments)
        {
            if (closeout == null)
            {
                return;
            }

            // Reset first so repeated calls do not accumulate; with a null list both totals stay
            // zero.
            closeout.SystemChecks = 0;
            closeout.SystemCash = 0;
            if (payments != null)
            {
                foreach (CloseOutPayment payment in payments)
                {
                    // Trimmed, lowercased match, so " Cash " counts as cash; categories other than
                    // cash and check add nothing.
                    if (payment.PaymentCategory.NullSafeTrim().ToLower() == "cash")
                    {
                        closeout.SystemCash += payment.PaymentAmount;
                    }
                    else if (payment.PaymentCategory.NullSafeTrim().ToLower() == "check")
                    {
                        closeout.SystemChecks += payment.PaymentAmount;
                    }
                }
            }

            closeout.UpdateTotals();

            _closeoutRepository.Modify(closeout);
            _closeoutRepository.UnitofWork.Save();
        }

        /// <summary>
        /// A cashier call only sets the cashier flag and date. A supervisor call also drives the
        /// cashier state, recomputes system payments and then rebuilds the day over/short GL entry
        /// for the closeout's calendar date.
        /// </summary>
        public void SetCloseoutReconciled(CloseOut closeout, bool reconciled, bool isSupervisor)
        {
            // Time of day is dropped so the later lookups cover every closeout of that day; a null
            // date becomes DateTime.MinValue.
            DateTime date = closeout.CloseoutDate.GetValueOrDefault().Date;
            DateTime? reconcileTime = _closeoutRepository.GetCurrentDateTime();
            if (isSupervisor)
            {
                // Holds the previous supervisor reconcile time, used below to tell whether the
                // cashier date was copied from it.
                DateTime? oldCashierReconcileTime = closeout.SupervisorReconciledDate;

                closeout.SupervisorReconciled = reconciled;
                closeout.SupervisorUserId = reconciled ? (long?)_loggedinUserId : null;
                closeout.SupervisorReconciledDate = reconciled ? reconcileTime : null;

                // Supervisor approval implies cashier reconciliation; the cashier date is
                // back-filled only when none was set.
                if (reconciled)
                {
                    if (closeout.CashierReconciledDate == null)
                    {
                        closeout.CashierReconciledDate = closeout.SupervisorReconciledDate;
                    }
                    closeout.CashierReconciled = true;
                }
                else
                {
                    // Undoing approval clears the cashier state only when its date equals the
                    // previous supervisor time, that is, when it was back-filled; a cashier's own
                    // reconciliation stays.
                    if (closeout.CashierReconciledDate == oldCashierReconcileTime)
                    {
                        closeout.CashierReconciledDate = null;
                        closeout.CashierReconciled = false;
                    }
                }
            }
            else
            {
                closeout.CashierReconciled = reconciled;
                closeout.CashierReconciledDate = reconciled ? reconcileTime : null;
            }


            // Id 0 marks an unsaved closeout, so it is added instead of modified.
            if (closeout.Id == 0)
            {
                _closeoutRepository.Add(closeout);
            }
            else
            {
                _closeoutRepository.Modify(closeout);
            }
            _closeoutRepository.UnitofWork.Save();

            if (!isSupervisor)
            {
                return;
            }

            #region reset system payments after setting supervisor reconciled
            // Recomputes and saves the system cash and check totals before the day entry is built.
            SetSystemPaymentsForCloseout(closeout);
            #endregion

            #region calc receiptGL for day shortage
            IEnumerable<CloseOut> closeouts = GetCloseOuts(date);
            if (closeouts.Count() <= 0)
            {
                return;
            }

            // The over/short fee and payment type are found by matching ProgramControl,
            // case-insensitively, against these enum names.
            string overPayment = Convert.ToString(OverageShortage.DayOverShortPayment).ToUpper();
            string overFee = Convert.ToString(OverageShortage.DayOverShortFee).ToUpper();

            Fee overFeeItem = _feeRepository.GetAll().FirstOrDefault(x => x.ProgramControl.ToUpper() == overFee);
            PaymentType overPaymentItem = _paymentTypeRepository.GetAll().FirstOrDefault(x=> x.ProgramControl.ToUpper() == overPayment);

            long feeID = overFeeItem != null ?overFeeItem.Id : 0;
            long paymenTypeID = overPaymentItem != null ? overPaymentItem.Id : 0;
            
            // Without both configured items no GL work is done.
            if (feeID <= 0 || paymenTypeID <= 0) { return; }

            // GL ids come from FeeCalculation's lists; an item missing there leaves its GL id at 0
            // while the fee and payment type ids are still used.
            Fee feeItem = FeeCalculation.Fees.FirstOrDefault(t => t.Id == feeID);
            PaymentType paymentItem = FeeCalculation.PaymentTypes.FirstOrDefault(t => t.Id == paymenTypeID);

            long feeGlid = 0;
            long paymentGlid = 0;

            if (feeItem != null && feeItem.Id > 0)
            {
                feeGlid = feeItem.GLIDForTotal;
            }
            if (paymentItem != null && paymentItem.Id > 0)
            {
                paymentGlid = paymentItem.GLNumberId.GetValueOrDefault();
            }

            // The entry is written only once every closeout of the day is supervisor-reconciled,
            // replacing any earlier one; otherwise any existing entry is removed, so reopening one
            // closeout withdraws the day's total.
            if (closeouts.All(x => x.SupervisorReconciled.GetValueOrDefault()))
            {
                // Sums check and cash over/short of all the day's closeouts, nulls as 0: one
                // closeout at cash -5 and another at checks 2 give -3.
                ReceiptGL glItem = new ReceiptGL { Amount = closeouts.Sum(x => x.ChecksOverShort.GetValueOrDefault() + x.CashOverShort.GetValueOrDefault()),
                    PaymentTypeId = paymenTypeID,
                    ReceiptDate = closeout.CloseoutDate,
                    FeeId = feeID,
                    FeeGLId = feeGlid,
                    PaymentGLId = paymentGlid
                };

                // The old entry is deleted and the new one added before a single Save.
                var existingGlItem = _accountingRepository.GetDayShortGL(feeID, paymenTypeID, date);
                if (existingGlItem != null)
                {
                    _receiptGLRepository.Delete(existingGlItem);
                }

                _receiptGLRepository.Add(glItem);
                _receiptGLRepository.UnitofWork.Save();
            }
            else
            {
                var glItem = _accountingRepository.GetDayShortGL(feeID, paymenTypeID, date);
                if (glItem != null)
                {
                    _receiptGLRepository.Delete(glItem);
                    _receiptGLRepository.UnitofWork.Save();
                }
            }
            #endregion
        }

        public bool OtherCasesExistOnReceipt(long receiptId, long caseId)
        {
            return _accountingRepository.OtherCasesExistOnReceipt(receiptId, caseId);
        }
    }
}
