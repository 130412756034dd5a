/*
 * Gathers a receipt, its cases, its case receipts and the posting options for a receipt post, and
 * computes fee and payment totals from them. Fee totals come from each Case's TotalPaidForItems
 * over the case receipts tied to the current Receipt's Id. Payment totals come from
 * Receipt.TotalPayments. The per-case-receipt methods split payments evenly by the number of
 * entries in CaseReceipts, and the Case and CaseReceipt properties expose the first entry of their
 * collections. Subscribers to TheMessage receive messages passed to RaiseMessage.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.ObjectModel;

namespace TaxDeed.Domain.Entities
{
    public class ReceiptPostParams
    {
        Receipt _receipt;

        // General Service level Events and Delegates
        public delegate void MessageHandler(string message);
        public event MessageHandler TheMessage;

        /**************************************************************/
        /* Call this to raise events. Note the call returns nothing  */
        /**************************************************************/
        public void RaiseMessage(string message)
        {
            // if there are any subscribers, raise events
            if (TheMessage != null)
                TheMessage(message);
        }

        public ReceiptPostParams()
        {
            Cases = new ObservableCollection<Case>();
            CaseReceipts = new ObservableCollection<CaseReceipt>();
        }
        public ReceiptGLOperation GLOperation { get; set; }
        /// <summary>
        /// True when any payment on the receipt is flagged ProcessNSFOrUnNSFCheck; false when there
        /// is no receipt.
        /// </summary>
        public bool IsNSFOrUnNSFRevision
        {
            get
            {
                if (Receipt == null)
                    return false;
                return Receipt.ReceiptPayments.Any(t => t.ProcessNSFOrUnNSFCheck);
            }
        }
        /// <summary>
        /// Returns only the first flagged payment, even if several carry the flag.
        /// </summary>
        public ReceiptPayment NSFOrUnNSFRevisionPayment
        {
            get
            {
                if (Receipt == null)
                    return null;
                return Receipt.ReceiptPayments.FirstOrDefault(t => t.ProcessNSFOrUnNSFCheck);
            }
        }
        public Case Case
        {
            get
            {
                if (Cases == null || Cases.Count == 0)
                    return null;
                    return Cases[0];
            }
        }
        public CaseReceipt CaseReceipt
        {
            get
            {
                if (CaseReceipts == null || CaseReceipts.Count == 0)
                    return null;
                    return CaseReceipts[0];
            }
        }
        public Receipt Receipt
        {
            get { return _receipt; }
            set { _receipt = value; }
        }
        public ObservableCollection<Case> Cases { get; set; }
        public ObservableCollection<CaseReceipt> CaseReceipts { get; set; }
        public bool CheckForAuctionDepositReceipt { get; set; }
        public String Location { get; set; }
        public Int64 LoggedInUser { get; set; }
        public bool CashBackFromChecksApproved { get; set; }

        public bool WaiveCheckWritingFee { get; set; }
        public bool ApproveCheckRefund { get; set; }
        public bool ApproveEscrowRefund { get; set; }
        public bool AutoDisburseEvenIfPriorPosted{ get; set; }

        public PostDateOverride PostDateOverride { get; set; }

        /// <summary>
        /// The return inside the loop sends the fee to the first case only; with no cases the loop
        /// never runs and the exception is thrown.
        /// </summary>
        public void AddFee(Fee fee)
        {
            foreach (Case c in Cases)
            {
                c.AddFee(fee);
                return;
            }
            throw new Exception("Can not add fee, missing Order");
        }
        /// <summary>
        /// Sums only case receipts whose ReceiptId equals the current Receipt's Id and whose Id
        /// equals the given one, across every case.
        /// </summary>
        public Decimal TotalFees(CaseReceipt caseReceipt)
        {
            Decimal r = 0;
            if (Cases != null)
            {
                foreach (Case c in Cases)
                    if (c != null)
                        if (c.CaseReceipts != null)
                        {
                            foreach (CaseReceipt cr in c.CaseReceipts.Where(t => t.ReceiptId == Receipt.Id && t.Id == caseReceipt.Id))
                                r += c.TotalPaidForItems(cr);
                        }
            }
            return r;
        }
        public decimal TotalPaymentsSplitEvenlyByCaseReceipt()
        {
            if (Receipt == null)
                return 0M;
            // Split the payments evenly among case receipts
            int cnt = 1;
            // A null or empty CaseReceipts leaves cnt at 1.
            if (CaseReceipts != null && CaseReceipts.Count > 0)
                    cnt = CaseReceipts.Count;
            
            // Example: payments of 300 over three case receipts give 100 each. No rounding to
            // cents happens here, so 100 over three gives a long decimal fraction.
            return Receipt.TotalPayments() / cnt;
        }
        /// <summary>
        /// A positive result means the fees for this case receipt exceed its even share of
        /// payments. Example: fees of 120 against a share of 100 give 20.
        /// </summary>
        public Decimal Balance(CaseReceipt caseReceipt)
        {
            return TotalFees(caseReceipt) - TotalPaymentsSplitEvenlyByCaseReceipt();
        }
        public Decimal OverageFromEvenPaymentAmount(CaseReceipt caseReceipt)
        {
            return TotalFees(caseReceipt) - EvenPaymentAmount();
        }
        /// <summary>
        /// Spreads the overall overpayment over the case receipts whose fees fall below the even
        /// share. Example: payments of 300 and three case receipts with fees of 50, 100 and 120
        /// give a share of 100 and total fees of 270. Only the 50 is below 100, so the 30 overpaid
        /// goes to one case receipt, giving 30.
        /// </summary>
        public decimal EvenOverageAmount()
        {
            decimal bal = Receipt.TotalPayments() - TotalFees();
            return (bal / NumberOfCasesLessThanEvenSplitAmount());
        }
        public decimal EvenPaymentAmount()
        {
            // Unlike TotalPaymentsSplitEvenlyByCaseReceipt, this has no null guard; an empty collection divides by one.
            return Receipt.TotalPayments() / Math.Max(1, CaseReceipts.Count);
        }
        public int NumberOfCasesLessThanEvenSplitAmount()
        {
            int c = 0;
            foreach (CaseReceipt cr in CaseReceipts)
                if (TotalFees(cr) < TotalPaymentsSplitEvenlyByCaseReceipt())
                    c++;
            
            // Floors the count at 1 so EvenOverageAmount never divides by zero when no case
            // receipt is below the share; fees exactly equal to the share are not counted.
            if (c == 0)
                c = 1;
            
            return c;
        }

        /// <summary>
        /// Returns 0 when Cases or Receipt is null; null cases and null CaseReceipts collections
        /// are skipped.
        /// </summary>
        public Decimal TotalFees()
        {
            Decimal r = 0;
            if(Cases != null && Receipt != null)
            {
            foreach(Case c in Cases)
                if(c != null)
                    if(c.CaseReceipts != null)
                    {
                        foreach (CaseReceipt cr in c.CaseReceipts.Where(t => t.ReceiptId == Receipt.Id))
                         r += c.TotalPaidForItems(cr);
                }
            }
            return r;
        }
        public decimal TotalPayments()
        {
            if (Receipt == null)
                return 0M;
            return Receipt.TotalPayments();
        }

        /// <summary>
        /// A positive result is a shortage and a negative one an overpayment; ShortageAmount
        /// returns the same value and OverPaymentAmount its negation.
        /// </summary>
        public decimal Balance()
        {
            return TotalFees() - TotalPayments();
        }

        public decimal ShortageAmount()
        {
            return Balance();
        }
        public decimal OverPaymentAmount()
        {
            return TotalPayments() - TotalFees();
        }
        /// <summary>
        /// Both comparisons are strict, so when payments equal fees neither HasShortage nor
        /// HasOverage is true.
        /// </summary>
        public bool HasShortage()
        {
            return TotalPayments() < TotalFees();
        }
        public bool HasOverage()
        {
            return TotalPayments() > TotalFees();
        }
        public string PostExceptionMessage { get; set; }
        public int RetriesPerformed { get; set; }
        public bool BadStateError { get; set; }
        public bool DataReloaded { get; set; }

        public bool SkipCaseSaves { get; set; }
    }
}
