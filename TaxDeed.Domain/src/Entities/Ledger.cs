/*
 * Represents one display row of a ledger, with text properties formatted for a grid or report. It
 * raises no change notifications. Create fills it from an ILedger and leaves Balance, Seq and
 * SummaryRow at their defaults.
 */
using System;
using System.Collections.ObjectModel;

namespace TaxDeed.Domain.Entities
{
    public class Ledger
    {
        public DateTime Date { get; set; }
        public string Party { get; set; }
        public string Note { get; set; }
        public decimal Credit { get; set; }
        public decimal Debit { get; set; }
        public decimal Balance { get; set; }
        public int Type { get; set; }
        public int Seq { get; set; }
        public bool SummaryRow { get; set; }
        public string Description { get; set; }
        public ObservableCollection<ReceiptGL> GLs { get; set; }
        public string DateFormated
        {
            get
            {
                // Summary rows show no date. Other rows use month/day/year.
                if (SummaryRow) return "";
                return Date.ToString("MM/dd/yyyy");
            }
        }
        public string BalanceFormated
        {
            get
            {
                // A summary row is blank only when balance, credit and debit are all zero. Any
                // nonzero value still shows the balance as currency.
                if (SummaryRow && Balance == 0 && Credit == 0 && Debit == 0) return "";
                return Balance.ToString("c");
            }
        }
        public decimal BalanceAdjustment
        {
            get
            {
                // Receipts add their Credit, and every other type subtracts its Debit. For
                // example, a non-receipt with Debit 40 gives -40, and a receipt's Debit is
                // ignored.
                if (Type == (int)LedgerType.Receipt) return Credit;
                else return (Debit * -1);
            }
        }
        public string CreditFormated
        {
            get
            {
                // A zero amount shows as blank rather than as zero currency; DebitFormated below
                // does the same.
                if (Credit == 0) return "";
                return Credit.ToString("c");
            }
        }
        public string DebitFormated
        {
            get
            {
                if (Debit == 0) return "";
                return Debit.ToString("c");
            }
        }
        public string FormattedAmount
        {
            get
            {
                return BalanceAdjustment.ToString("c");
            }

        }

        public static Ledger Create(ILedger iLedger)
        {
            var r = new Ledger();

            r.Date = iLedger.LedgerDate;
            r.Party = iLedger.LedgerParty;
            r.Credit = iLedger.LedgerCredit;
            r.Debit = iLedger.LedgerDebit;
            r.Type = iLedger.LedgerType;
            r.Note = iLedger.LedgerNote;
            // GLs is assigned by reference, so the row and the source share one collection.
            r.GLs = iLedger.GLs;
            r.Description = iLedger.LedgerDescription;

            return r;
        }
    }
}
