/*
 * Holds a payment receipt and turns its payments into general-ledger rows that pay down case fee
 * disbursements, with change notification and a dirty flag for editing. PostGL spreads each
 * non-NSF payment across the disbursements reached through the receipt's case links, adding
 * ReceiptGL rows and raising each disbursement's AmountPaid. ReviseGL walks existing rows newest
 * first and either deletes them or adds negated reversal rows, rolling AmountPaid back through
 * UpdateFeeDisbursementAmounts. VoidGL and UnVoidGL run ReviseGL, then change payment amounts,
 * then run PostGL, in that order. The cashier dates are state shared between these calls: ReviseGL
 * moves CashierDate into PriorCashierDate and clears it, and the next PostGL picks a date back up.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ExpressMath;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Each notifying property setter goes through OnPropertyChanged, which also sets Dirty, so any
    /// edit through a public setter marks the receipt changed; SetId and the computed properties
    /// bypass this.
    /// </summary>
    public class Receipt : System.ComponentModel.INotifyPropertyChanged, ICoreLib
    {
        public string ProcessMessage { get; set; }
        
        public override string ToString()
        {
            // Gives text such as "Receipt (5) 1234"; a null ReceiptNumber adds nothing after the
            // space.
            return "Receipt (" + Id + ") " + ReceiptNumber;
        }

        public string SearchCases { get; set; }

        /// <summary>
        /// Writes the backing field directly, so unlike the Id setter it raises no PropertyChanged
        /// and leaves Dirty untouched.
        /// </summary>
        public void SetId(long id)
        {
            _id = id;
        }

        public bool IsMultiCase { get; set; }

        /// <summary>
        /// Static, so one display format applies to every Receipt in the process;
        /// ReceiptNumberFormatted reads it on each get.
        /// </summary>
        public static ReceiptNumberDisplayFormat ReceiptNumberDisplayFormat { get; set; }

        /// <summary>
        /// ReceiptNumberFormatted has no setter, and the ReceiptNumber and PostCount setters only
        /// announce their own names, so callers invoke this after changing either for bound views
        /// to refresh. It does not set Dirty.
        /// </summary>
        public void OnReceiptNumberPostedCountChange()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ReceiptNumberFormatted"));
        }
        public string ReceiptNumberFormatted
        {
            get { 
                // A null or zero receipt number, as set by CreateNew, shows as an empty string
                // whatever the format.
                if (ReceiptNumber == null || ReceiptNumber == 0)
                {
                    return "";
                }
                switch (ReceiptNumberDisplayFormat)
                {
                    // Example: receipt 1234 with PostCount 3 gives "1234.3"; a null PostCount
                    // gives "1234.0".
                    case ReceiptNumberDisplayFormat.ReceiptNumberDotPostedCount:
                        return ReceiptNumber.GetValueOrDefault().ToString() + "."+ PostCount.GetValueOrDefault();
                    case ReceiptNumberDisplayFormat.ReceiptNumberAlpha:
                        // One post or none shows the bare number; later posts get a letter suffix
                        // from PostCount - 1, so PostCount 2 gives "1234A", 3 gives "1234B" and 28
                        // gives "1234AA".
                        if (PostCount.GetValueOrDefault() <= 1)
                        {
                            return ReceiptNumber.GetValueOrDefault().ToString();
                        }else
                        {
                            return ReceiptNumber.GetValueOrDefault().ToString() + Receipt.IntToLetters(PostCount.GetValueOrDefault()-1);
                        }
                    default:
                        return ReceiptNumber.GetValueOrDefault().ToString();
                }
            }
        }

    /// <summary>
    /// Converts a positive count to letters in bijective base 26, where 1 is A, 26 is Z and 27 is
    /// AA. Zero or a negative value returns an empty string because the loop never runs. Trace for
    /// 28: value drops to 27, 27 % 26 = 1 gives "B" and 27 / 26 = 1; value drops to 0 and puts "A"
    /// in front; then it drops to -1 and the loop ends with "AB".
    /// </summary>
    public static string IntToLetters(int value)
    {
        string result = string.Empty;
        // Decrementing before each digit makes the digits run 1..26 rather than 0..25, so there is
        // no zero letter.
        while (--value >= 0)
        {
          result = (char)('A' + value % 26) + result;
          value /= 26;
        }
        return result;
    }

        /// <summary>
        /// Returns a pending receipt with ids zeroed and text fields set to empty strings. Every
        /// assignment goes through a setter, so the new receipt is already Dirty; ReceiptNumber 0
        /// keeps ReceiptNumberFormatted empty until a number is assigned.
        /// </summary>
        public static Receipt CreateNew()
        {
            Receipt r = new Receipt();
            r.AgentId = 0;
            r.CashierByUserId = 0;
            r.VoidedReceiptId = 0;
            r.LockByUserId = 0;
            // Status values written in this class are upper case ("PENDING", "POSTED", "REVISED",
            // "VOIDED"); the Is* checks lower-case before comparing.
            r.Status = "PENDING";
            r.ReceiptNumber = 0;
            r.ReceiptName = "";
            r.Address1 = "";
            r.Address2 = "";
            r.City = "";
            r.State = "";
            r.Zip = "";
            r.WillCall = "";
            r.AttentionTo = "";
            r.AllowOneTimeOrigDayRevision = false;
            r.PartyLookupId = 0;
            return r;
        }

        /// <summary>
        /// Computed on every read from TotalPayments, so it leaves out NSF payments; raise
        /// OnReceiptAmountChange after editing payments, since nothing else announces this
        /// property.
        /// </summary>
        public decimal ReceiptAmount
        {
            get
            {
                return TotalPayments();
            }
        }

        public void OnReceiptAmountChange()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ReceiptAmount"));
        }

        public bool AssignReceiptNumberOnNextSave { get; set; }

        /// <summary>
        /// Sums PaymentAmount over payments whose NSF flag is not true; a null NSF counts as good
        /// money and a null amount adds nothing. Example: payments of 40, 60 marked NSF, and a null
        /// amount give 40.
        /// </summary>
        public decimal TotalPayments()
        {
            decimal payments = 0.0M;
            foreach (ReceiptPayment rp in ReceiptPayments.Where(t => t.NSF != true))
            {
                if (rp.PaymentAmount != null)
                {
                    payments += (decimal)rp.PaymentAmount;
                }
            }
            return payments;
        }

        /// <summary>
        /// Sums UVPaymentAmount across all payments, NSF ones included. VoidGL fills
        /// UVPaymentAmount with each payment's amount from before the void, so after a void this is
        /// the receipt's pre-void value.
        /// </summary>
        public decimal TotalVoidedPayments()
        {
            decimal payments = 0.0M;
            foreach (ReceiptPayment rp in ReceiptPayments)
            {
                if (rp.UVPaymentAmount != null)
                {
                    payments += (decimal)rp.UVPaymentAmount;
                }
            }
            return payments;
        }

        /// <summary>
        /// The new payment takes its type id and GL number from the payment type; PostGL later
        /// copies that GL number onto each ledger row the payment produces as PaymentGLId.
        /// </summary>
        public void AddPayment(PaymentType pt, decimal amount, string refNum = "")
        {
            ReceiptPayment p = ReceiptPayment.CreateNew();
            p.PaymentTypeId = pt.Id;
            p.GLNumberId = pt.GLNumberId;
            p.PaymentAmount = amount;
            p.ReferenceNumber = refNum;
            this.ReceiptPayments.Add(p);
        }

        /// <summary>
        /// Throws before anything is attached when the case has no Id, so an unsaved case is left
        /// untouched. The link added to Case.CaseReceipts gets only CaseId here, and PostGL follows
        /// only links whose ReceiptId equals this receipt's Id.
        /// </summary>
        public static Receipt CreateNew(Case Case)
        {
            Receipt r = Receipt.CreateNew();
            CaseReceipt cr = new CaseReceipt();
            if (Case.Id == 0)
            {
                throw new Exception("Case Must Be Saved Before Creating Receipt");
            }
            cr.CaseId = Case.Id;
            Case.CaseReceipts.Add(cr);
            return r;
        }

        /// <summary>
        /// Returns the first positive CloseOutId in payment order, or 0 when no payment has one;
        /// PostGL stamps its closeoutId on payments that lack one.
        /// </summary>
        public long GetCloseOutIdFromPayments()
        {
            foreach(ReceiptPayment rp in ReceiptPayments)
            {
                if(rp.CloseOutId != null)
                {
                    if (rp.CloseOutId.Value > 0)
                    {
                        return rp.CloseOutId.Value;
                    }
                }
            }
            return 0;
        }

        public bool IsPosted()
        {
            // NullSafeTrim then ToLower makes the test case-insensitive, matching the upper-case
            // values written by PostGL, ReviseGL and VoidGL.
            return this.Status.NullSafeTrim().ToLower() == "posted";
        }

        public bool IsRevised()
        {
            return this.Status.NullSafeTrim().ToLower() == "revised";
        }

        public bool IsVoided()
        {
            return this.Status.NullSafeTrim().ToLower() == "voided";
        }

        /// <summary>
        /// Returns the first case, or null for a null or empty collection; the result is passed as
        /// the second argument to TraceLogging.LogInfo throughout.
        /// </summary>
        private Case GetSingleCase(ObservableCollection<Case> Cases)
        {
            Case Case = null;
            if(Cases != null)
            {
                if(Cases.Count > 0)
                {
                    Case = Cases[0];
                }
            }
            return Case;
        }

        /// <summary>
        /// Builds one trace line from the row's fields. Every nullable field is read with .Value,
        /// so each must be set before logging; Id is 0 for rows not yet saved. logOnly picks the "
        /// GL Info" prefix, used for selection notes in ReviseGL, over the "GL Entry" prefix used
        /// when a row is created or deleted.
        /// </summary>
        private void LogGLEntry(ReceiptGL gl,string extra="",bool logOnly=false)
        {
            string msg = "";

            msg = msg + extra;

            msg = msg + "CaseId = " + gl.CaseId.Value.ToString();
            msg = msg + " FeeId = " + gl.FeeId.Value.ToString();
            msg = msg + " CaseFeeId = " + gl.CaseFeeId.Value.ToString();
            msg = msg + " CaseFeeDisbId = " + gl.CaseFeeDisbursementId.Value.ToString();
            msg = msg + " ReceiptPaymentId = " + gl.ReceiptPaymentId.Value.ToString();
            msg = msg + " Amount = " + gl.Amount.Value.ToString("c");
            msg = msg + " ReceiptDate = " + gl.ReceiptDate.Value.ToString("MM/dd/yyyy hh:mm:ss tt");
            msg = msg + " ReceiptByUserId = " + gl.ReceiptByUserId.Value.ToString();
            msg = msg + " ReverseEntry = " + gl.ReverseEntry.Value.ToString();
            msg = msg + " Id = " + gl.Id.ToString();

            if (logOnly)
            {
                TraceLogging.LogInfo("  GL Info: " + msg);
            }else
            {
                TraceLogging.LogInfo("GL Entry: " + msg);
            }
        }

        /// <summary>
        /// Records the escrow figures on the receipt and then on every ledger row with Id 0, that
        /// is, rows not yet saved; saved rows keep their figures. Call it after PostGL or ReviseGL
        /// so the rows those calls create are included.
        /// </summary>
        public void UpdateEscrowBalances(ObservableCollection<Case> Cases, decimal amountBefore, decimal amountApplied, decimal amountAfter,long partyLookupId, string PartyName)
        {
            this.EscrowBalanceBefore = amountBefore;
            this.EscrowAmountApplied = amountApplied;
            this.EscrowBalanceAfter = amountAfter;
            TraceLogging.LogInfo("UpdateEscrowBalances - PartyLookup = " + PartyName + " ID = " + partyLookupId, GetSingleCase(Cases));
            TraceLogging.LogInfo("UpdateEscrowBalances - EscrowBalanceBefore = " + amountBefore.ToString("c"), GetSingleCase(Cases));
            TraceLogging.LogInfo("UpdateEscrowBalances - EscrowAmountApplied = " + amountApplied.ToString("c"), GetSingleCase(Cases));
            TraceLogging.LogInfo("UpdateEscrowBalances - EscrowBalanceAfter = " + amountAfter.ToString("c"), GetSingleCase(Cases));
            foreach (ReceiptGL gl in ReceiptGLs)
            {
                if(gl.Id == 0)
                {
                    //new entry update the escrow balances
                    gl.EscrowBalanceBefore = this.EscrowBalanceBefore;
                    gl.EscrowAmountApplied = this.EscrowAmountApplied;
                    gl.EscrowBalanceAfter = this.EscrowBalanceAfter;
                }
            }
        }

        /// <summary>
        /// Marks the receipt POSTED, settles CashierDate and CashierByUserId, then allocates each
        /// non-NSF payment to outstanding fee disbursements, creating one ReceiptGL per payment and
        /// disbursement that receives money. It reads the PriorCashierDate left by ReviseGL and
        /// consumes AllowOneTimeOrigDayRevision. Disbursement AmountPaid and AmountOutstanding
        /// change in place on the passed case objects as well as on the receipt.
        /// </summary>
        public void PostGL(ObservableCollection<Case> Cases, DateTime cashierDate, long cashierById, long closeoutId, bool closeoutReconciled, PostDateOverride postDateOverride)
        {
            TraceLogging.LogInfo("PostGL - Start", GetSingleCase(Cases));
            TraceLogging.LogInfo("- closeoutId=" + closeoutId.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- closeourreconciled=" + closeoutReconciled.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- AllowOneTimeOrigDayRevision=" + this.AllowOneTimeOrigDayRevision.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- cashierDate=" + cashierDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
            TraceLogging.LogInfo("- cashierById=" + cashierById.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.Overriden=" + postDateOverride.Overriden.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.PostDate=" + postDateOverride.PostDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.CashierID=" + postDateOverride.CashierID.ToString(), GetSingleCase(Cases));

            ReceiptGL gl = null;
            Decimal AmountLeftFromPayment = 0.0M;

            this.Status = "POSTED";

            // Date selection has three routes: an override wins outright; PostingRule 0 takes
            // today's cashier date and user; any other rule may reuse the earlier date as worked
            // out below.
            if (postDateOverride.Overriden)
            {
                CashierDate = postDateOverride.PostDate;
                CashierByUserId = postDateOverride.CashierID;
            }
            else
            {
                if (postDateOverride.PostingRule == 0)
                {
                    CashierDate = cashierDate;
                    CashierByUserId = cashierById;
                }
                else
                {
                    // The one-time flag is copied into a local and cleared on the receipt, so it
                    // affects this post only.
                    bool tempAllowOneTimeOrigDayRevision = false;
                    DateTime glDate;
                    if (this.AllowOneTimeOrigDayRevision != null)
                    {
                        if (this.AllowOneTimeOrigDayRevision == true)
                        {
                            tempAllowOneTimeOrigDayRevision = true;
                            this.AllowOneTimeOrigDayRevision = false;
                        }
                    }
                    // A reconciled closeout without the one-time flag posts to today. Otherwise
                    // the date from before the last revision is reused, since ReviseGL copied
                    // CashierDate into PriorCashierDate. With no prior date, today is used and the
                    // flag is treated as off, which also governs the cashier choice below.
                    if (closeoutReconciled == true && tempAllowOneTimeOrigDayRevision == false)
                    {
                        glDate = cashierDate;
                    }
                    else
                    {
                        //use the original cashier date in the reconcilation date is today...
                        if (this.PriorCashierDate != null)
                        {
                            glDate = this.PriorCashierDate.Value;
                        }
                        else
                        {
                            glDate = cashierDate;
                            tempAllowOneTimeOrigDayRevision = false;
                        }
                    }

                    // Same test as for the date: a reconciled closeout takes the current cashier;
                    // otherwise the receipt's existing cashier is kept and only a 0 id is
                    // replaced.
                    if (closeoutReconciled == true && tempAllowOneTimeOrigDayRevision == false)
                    {
                        CashierByUserId = cashierById;
                    }
                    else
                    {
                        if (this.CashierByUserId == 0)
                        {
                            CashierByUserId = cashierById;
                        }
                    }
                    TraceLogging.LogInfo("- useOriginaldate=" + tempAllowOneTimeOrigDayRevision.ToString(), GetSingleCase(Cases));
                    TraceLogging.LogInfo("- glDate=" + glDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
                    CashierDate = glDate;
                }
            }

            // OriginalCashierDate is filled once, on a post with neither an original nor a prior
            // date, which is the first post; posts after revisions leave it alone. Null and
            // MinValue both count as unset.
            if (this.OriginalCashierDate.GetValueOrDefault() == DateTime.MinValue)
            {
                if (this.PriorCashierDate.GetValueOrDefault() == DateTime.MinValue)
                {
                    this.OriginalCashierDate = CashierDate;
                }
            }

            // Every branch above assigns CashierDate, so it has a value here.
            TraceLogging.LogInfo("- CashierDate=" + CashierDate.Value.ToString("MM/dd/yyyy"), GetSingleCase(Cases));

            //Process payments that aren't nsf
            foreach (ReceiptPayment rp in ReceiptPayments.Where(t => t.NSF != true))
            {
                // NSF payments are skipped entirely, producing no rows and keeping their closeout.
                // A payment without a closeout (null or 0) is stamped with the one passed in; one
                // already closed keeps its id, and that id rather than the argument goes on its
                // rows.
                if (rp.CloseOutId == null || rp.CloseOutId == 0)
                {
                    rp.CloseOutId = closeoutId;
                    TraceLogging.LogInfo("Payment CloseutId Changed to: " + closeoutId.ToString() + " , paymentid= " + rp.Id.ToString());
                }

                if (rp.PaymentAmount != null)
                {
                    // Each payment starts with its full amount; disbursements already paid by an
                    // earlier payment in this loop have less left, so payments fill disbursements
                    // in sequence. A null or zero amount creates no rows because allocation only
                    // runs while money remains.
                    AmountLeftFromPayment = rp.PaymentAmount.Value;
                }
                else
                {
                    AmountLeftFromPayment = 0.0M;
                }
                TraceLogging.LogInfo("Payment Amount: " + AmountLeftFromPayment.ToString("c") + " Id= " + rp.Id.ToString());
                // Walks cases in collection order, then this receipt's links on each case, their
                // fee links, the matching case fees and their disbursements, so money reaches
                // disbursements in that order.
                foreach (Case Case in Cases)
                {
                    foreach (CaseReceipt cr in Case.CaseReceipts.Where(t => t.ReceiptId == this.Id))
                    {
                        foreach (CaseReceiptFee crf in cr.CaseReceiptFees)
                        {
                            if (AmountLeftFromPayment > 0.0M)
                            {
                                foreach (CaseFee cf in Case.CaseFees.Where(t => t.Id == crf.CaseFeeId))
                                {
                                    if (AmountLeftFromPayment <= 0.0M)
                                    {
                                        break;
                                    }
                                    foreach (CaseFeeDisbursement cfd in cf.CaseFeeDisbursements)
                                    {
                                        if (AmountLeftFromPayment <= 0.0M)
                                        {
                                            break;
                                        }
                                        // AmountLeftToDisburse(true) is read afresh at each use; a
                                        // disbursement with nothing left gets no row.
                                        if (cfd.AmountLeftToDisburse(true) > 0.0M)
                                        {
                                            TraceLogging.LogInfo("Fee Amount: " + cfd.AmountLeftToDisburse(true).ToString("c") + " Id= " + cfd.Id.ToString());
                                            gl = ReceiptGL.CreateNew();
                                            gl.Location = Location;
                                            gl.PartyLookupId = PartyLookupId ?? 0;
                                            gl.CaseId = Case.Id;
                                            gl.CaseFeeId = cf.Id;
                                            gl.CaseFeeDisbursementId = cfd.Id;
                                            gl.FeeId = cf.FeeId;
                                            gl.FeeDisbursementId = cfd.FeeDisbursementId;
                                            gl.FeeGLId = cfd.GLNumberId;

                                            gl.ReceiptPaymentId = rp.Id;
                                            gl.PaymentTypeId = rp.PaymentTypeId;
                                            gl.PaymentRefNum = rp.ReferenceNumber.Left(50);
                                            gl.CloseOutId = rp.CloseOutId;
                                            gl.PaymentGLId = rp.GLNumberId;

                                            // The row takes the smaller of what is left of the
                                            // payment and what is left on the disbursement.
                                            // Example: a 100 payment against disbursements with 60
                                            // and 70 left gives a 60 row, then a 40 row; the
                                            // second disbursement's AmountPaid rises by 40 and
                                            // AmountOutstanding becomes OverridenAmount minus the
                                            // new AmountPaid.
                                            if (AmountLeftFromPayment >= cfd.AmountLeftToDisburse(true))
                                            {
                                                gl.Amount = cfd.AmountLeftToDisburse(true);
                                            }
                                            else
                                            {
                                                gl.Amount = AmountLeftFromPayment;
                                            }
                                            AmountLeftFromPayment = AmountLeftFromPayment - (decimal)gl.Amount;
                                            cfd.AmountPaid += (decimal)gl.Amount;
                                            cfd.AmountOutstanding = cfd.OverridenAmount - cfd.AmountPaid;

                                            // ReceiptDate and ReceiptByUserId come from the
                                            // receipt values settled above, which may be an
                                            // earlier day and cashier, while CreateByUserId and
                                            // ModifyByUserId record the user running this post.
                                            gl.ReceiptDate = CashierDate;
                                            gl.ReceiptByUserId = CashierByUserId;
                                            gl.ReverseEntry = false;
                                            gl.CreateByUserId = cashierById;
                                            gl.ModifyByUserId = cashierById;

                                            // New rows keep Id 0 until saved, which is how
                                            // UpdateEscrowBalances picks them out.
                                            this.ReceiptGLs.Add(gl);
                                            LogGLEntry(gl);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Catch Payment remainder in case of no fees attached.
                foreach (Case Case in Cases)
                {
                    // A second pass over the same path takes any money still left after the first
                    // pass while some disbursement still has an amount left to disburse. Rows made
                    // here carry no PartyLookupId, unlike those of the first pass.
                    foreach (CaseReceipt cr in Case.CaseReceipts.Where(t => t.ReceiptId == this.Id))
                    {
                        foreach (CaseReceiptFee crf in cr.CaseReceiptFees)
                        {
                            // Here the loop over fee links stops as soon as the payment is used
                            // up, where the first pass keeps looping but skips each link.
                            if (AmountLeftFromPayment <= 0.0M)
                            {
                                //Payment fully disbursed
                                break;
                            }
                            foreach (CaseFee cf in Case.CaseFees.Where(t => t.Id == crf.CaseFeeId))
                            {
                                if (AmountLeftFromPayment <= 0.0M)
                                {
                                    break;
                                }
                                foreach (CaseFeeDisbursement cfd in cf.CaseFeeDisbursements)
                                {
                                    if (AmountLeftFromPayment <= 0.0M)
                                    {
                                        break;
                                    }
                                    if (cfd.AmountLeftToDisburse(true) > 0.0M)
                                    {
                                        TraceLogging.LogInfo("Fee Amount: " + cfd.AmountLeftToDisburse(true).ToString("c") + " Id= " + cfd.Id.ToString());
                                        gl = ReceiptGL.CreateNew();
                                        gl.Location = Location;
                                        gl.CaseId = Case.Id;
                                        gl.CaseFeeId = cf.Id;
                                        gl.CaseFeeDisbursementId = cfd.Id;
                                        gl.FeeId = cf.FeeId;
                                        gl.FeeDisbursementId = cfd.FeeDisbursementId;
                                        gl.FeeGLId = cfd.GLNumberId;

                                        gl.ReceiptPaymentId = rp.Id;
                                        gl.PaymentTypeId = rp.PaymentTypeId;
                                        gl.PaymentRefNum = rp.ReferenceNumber.Left(50);
                                        gl.CloseOutId = rp.CloseOutId;
                                        gl.PaymentGLId = rp.GLNumberId;

                                        if (AmountLeftFromPayment >= cfd.AmountLeftToDisburse(true))
                                        {
                                            gl.Amount = cfd.AmountLeftToDisburse(true);
                                        }
                                        else
                                        {
                                            gl.Amount = AmountLeftFromPayment;
                                        }
                                        AmountLeftFromPayment = AmountLeftFromPayment - (decimal)gl.Amount;
                                        cfd.AmountPaid += (decimal)gl.Amount;
                                        cfd.AmountOutstanding = cfd.OverridenAmount - cfd.AmountPaid;

                                        gl.ReceiptDate = CashierDate;
                                        gl.ReceiptByUserId = CashierByUserId;
                                        gl.ReverseEntry = false;
                                        gl.CreateByUserId = cashierById;
                                        gl.ModifyByUserId = cashierById;

                                        this.ReceiptGLs.Add(gl);
                                        LogGLEntry(gl);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            TraceLogging.LogInfo("PostGL - End", GetSingleCase(Cases));
        }

        /// <summary>
        /// Revises the whole receipt: paymentID 0, not NSF, AllowAndUseOrigDate, and a local escrow
        /// total that the caller never sees.
        /// </summary>
        public void ReviseGL(ObservableCollection<Case> Cases, DateTime cashierDate, long cashierById, bool closeoutReconciled, bool deleteSameDayNonClosedGLEntries, PostDateOverride postDateOverride)
        {
            decimal nsfEscrowTotal = 0.0M;
            ReviseGL(Cases, cashierDate, cashierById, closeoutReconciled, deleteSameDayNonClosedGLEntries, postDateOverride,0,false, NSFOption.AllowAndUseOrigDate,ref nsfEscrowTotal);
        }

        /// <summary>
        /// Reverses ledger rows, newest first, in one of two modes. With paymentID 0 it revises the
        /// whole receipt: rows back to the most recent ordinary reversal are undone, CashierDate
        /// moves to PriorCashierDate and is cleared, and Status becomes REVISED. With a payment id
        /// it reverses (nsf true) or restores (nsf false) only that payment's rows, leaving dates
        /// and status alone. nsfEscrowTotal accumulates the escrow effect of the rows it creates.
        /// </summary>
        public void ReviseGL(ObservableCollection<Case> Cases, DateTime cashierDate,long cashierById, bool closeoutReconciled, bool deleteSameDayNonClosedGLEntries, PostDateOverride postDateOverride, long paymentID, bool nsf, NSFOption nsfOption, ref decimal nsfEscrowTotal)
        {
            // Every row added or rolled back here carries the source amount times -1.
            int multiplier = -1;
            TraceLogging.LogInfo("ReviseGL - Start", GetSingleCase(Cases));
            TraceLogging.LogInfo("- closeourreconciled=" + closeoutReconciled.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- AllowOneTimeOrigDayRevision=" + this.AllowOneTimeOrigDayRevision.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- deleteSameDayNonClosedGLEntries=" + deleteSameDayNonClosedGLEntries.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- cashierDate=" + cashierDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
            TraceLogging.LogInfo("- cashierById=" + cashierById.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.Overriden=" + postDateOverride.Overriden.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.PostDate=" + postDateOverride.PostDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.CashierID=" + postDateOverride.CashierID.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- paymentID=" + paymentID, GetSingleCase(Cases));
            TraceLogging.LogInfo("- nsfOption=" + nsfOption.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- nsfEscrowTotal=" + nsfEscrowTotal, GetSingleCase(Cases));

            bool origDayRevision = false;
            DateTime glDate;

            // Same date rule as PostGL's non-zero posting rule, except that the one-time flag is
            // only read, not cleared, and the fallback is the current CashierDate rather than
            // PriorCashierDate, because CashierDate is still set at this point.
            if (paymentID == 0)
            {
                if (this.AllowOneTimeOrigDayRevision != null)
                {
                    if (this.AllowOneTimeOrigDayRevision == true)
                    {
                        origDayRevision = true;
                    }
                }
                if (closeoutReconciled == true && origDayRevision == false)
                {
                    glDate = cashierDate;
                }
                else
                {
                    //use the original cashier date in the reconcilation date is today...
                    if (this.CashierDate != null)
                    {
                        glDate = this.CashierDate.Value;
                    }
                    else
                    {
                        glDate = cashierDate;
                        origDayRevision = false;
                    }
                }
            }
            else
            {
                //old method for NSF posting did 2 posts.  Now one post can be done for both.
                if (nsfOption == NSFOption.AllowAndUseOrigDate)
                {
                    // For a single payment, AllowAndUseOrigDate dates the rows on the receipt's
                    // CashierDate, which must have a value; any other option uses today's cashier
                    // date.
                    glDate = this.CashierDate.Value;
                    origDayRevision = true;
                }
                else
                {
                    glDate = cashierDate;
                    origDayRevision = false;
                }
            }

            TraceLogging.LogInfo("- useOriginaldate=" + origDayRevision.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- glDate=" + glDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));

            if (paymentID == 0)
            {
                // Only a whole-receipt revision moves CashierDate aside: PostGL later reads
                // PriorCashierDate to pick its posting date and sets CashierDate again. The
                // 2000-01-01 default only fills the log line when no prior date exists.
                if (this.CashierDate != null)
                {
                    if (this.CashierDate != null)
                    {
                        PriorCashierDate = CashierDate;
                    }
                }
                TraceLogging.LogInfo("- PriorCashierDate=" + (PriorCashierDate.GetValueOrDefault(new DateTime(2000, 1, 1)).ToString("MM/dd/yyyy")), GetSingleCase(Cases));
                CashierDate = null;//New Cashier Date is always set at Posting Time...
            }

            //Now what needs to be Revised
            List<ReceiptGL> processGL = new List<ReceiptGL>();
            // skipTheseGL collects original posting rows that a later NSF restore row stands in
            // for, so they are not reversed a second time.
            List<long> skipTheseGL = new List<long>();
            // Only rows with a positive ReceiptId are considered, taken in descending Id order so
            // the newest row is met first and the breaks below stop at the latest reversal.
            foreach (ReceiptGL gl in ReceiptGLs.Where(t => t.ReceiptId > 0)
                .OrderByDescending(t => t.Id))
            {
                if (paymentID > 0)//only process certain payment items...
                {
                    // Payment mode: rows from other payments are ignored, not treated as a stop.
                    if (paymentID != gl.ReceiptPaymentId.GetValueOrDefault())
                    {
                        continue;
                    };
                }
                else
                {
                    //not nsf'ing currently nsf'ed entries.
                    if (gl.NSF.GetValueOrDefault() == true && gl.ReverseEntry.GetValueOrDefault() == true)
                    {
                        // Whole-receipt mode passes over NSF reversal rows (NSF and ReverseEntry
                        // both true) rather than stopping at them, so an earlier NSF does not end
                        // the walk.
                        continue;
                    }
                }
                // Rows placed on the skip list by a newer restore row are logged and passed over.
                if (skipTheseGL.Contains(gl.Id))
                {
                    LogGLEntry(gl, " Skipping Item on SkipList",true);
                    continue; //Skip this one already handled it...
                }
                if (paymentID == 0)
                {
                    //Payment Revisions or voids break when reverire flags are seen
                    if (gl.ReverseEntry == true)
                    {
                        // In whole-receipt mode the first remaining reversal row ends the walk,
                        // since everything older was undone by that earlier revision; NSF
                        // reversals never reach this test because of the skip above.
                        LogGLEntry(gl, " Reversal Flagging Stopped by: ",true);
                        break; //Already been reversed
                    }
                    // Rows of a payment whose NSF flag is currently set are not reversed here.
                    if (ReceiptPayments.Any(t => t.Id == gl.ReceiptPaymentId.GetValueOrDefault() && t.NSF.GetValueOrDefault()))
                    {
                        //Skip NSF'd Receipts
                        LogGLEntry(gl, " Skipping Currently NSF'd Payment",true);
                        continue;
                    }
                    processGL.Add(gl);
                    LogGLEntry(gl, " Flagged For Reversal: ",true);


                    if (gl.NSF.GetValueOrDefault())
                    {
                        // An NSF row reaching this point is not a reversal (NSF reversals were
                        // skipped above), so it is a restore made by a payment-mode call with nsf
                        // false. Its ReverseId chain leads back through the NSF reversal to the
                        // original posting, which goes on the skip list because reversing this
                        // restore row already nets it out.
                        if (gl.ReverseId.GetValueOrDefault() > 0)
                        {
                            //Find the orginal NSF GL to get the orginal posting blocked...

                            //Find The Reverse GL
                            LogGLEntry(gl, " Finding Reverse NSF Item for SkipList", true);
                            ReceiptGL reverseNSF = ReceiptGLs.FirstOrDefault(t => t.Id == gl.ReverseId.GetValueOrDefault());

                            // Example: posting 10 (amount 50), NSF reversal 11 (ReverseId 10, -50)
                            // and restore 12 (ReverseId 11, +50). Meeting 12 first, reverseNSF is
                            // 11, whose ReverseId 10 leads to row 10, and row 10 joins the skip
                            // list. Row 11 is then passed over as an NSF reversal and row 10 via
                            // the skip list, so of the three only 12 is reversed, and 50 - 50 + 50
                            // - 50 nets to zero.
                            while (reverseNSF != null && reverseNSF.ReverseId.GetValueOrDefault() > 0)
                            {
                                //Find the Orig Post
                                LogGLEntry(reverseNSF, " Finding Orig Item for SkipList", true);
                                var origItem = ReceiptGLs.FirstOrDefault(t => t.Id == reverseNSF.ReverseId.GetValueOrDefault());
                                if (origItem != null && origItem.Id > 0)
                                {
                                    LogGLEntry(origItem, " Adding Orig Item to SkipList", true);
                                    skipTheseGL.Add(origItem.Id);
                                    //Find the next reverse item in the chain
                                    reverseNSF = ReceiptGLs.FirstOrDefault(t => t.Id == origItem.ReverseId.GetValueOrDefault());
                                }
                                else
                                {
                                    // A missing link in the chain ends the search.
                                    reverseNSF = null;//get out of look, this shouldn't happen...
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Payment mode with nsf true gathers rows back to the payment's most recent
                    // reversal. With nsf false only the run of reversal rows at the top is
                    // gathered, stopping at the first ordinary row, so the latest NSF reversal is
                    // what gets undone.
                    if (nsf == true)
                    {
                        if (gl.ReverseEntry.GetValueOrDefault())
                        {
                            LogGLEntry(gl, " Reversal Flagging Stopped by: ", true);
                            break;
                        }
                    }
                    else
                    {
                        if (!gl.ReverseEntry.GetValueOrDefault())
                        {
                            LogGLEntry(gl, " Reversal Flagging Stopped by: ", true);
                            break;
                        }
                    }
                    //We may have filtered out NSF records for Reversals.
                    processGL.Add(gl);
                }
            }
            TraceLogging.LogInfo("Process GL Count="+processGL.Count, GetSingleCase(Cases));
            foreach (ReceiptGL sourceGL in processGL)
            {
                // With deletion allowed and the closeout not yet reconciled, the row is dropped
                // from ReceiptGLs instead of reversed, and a negated row that is never added to
                // the receipt carries the amount into UpdateFeeDisbursementAmounts to roll the
                // disbursement back. Example: deleting a 60 row lowers that disbursement's
                // AmountPaid by 60.
                if (deleteSameDayNonClosedGLEntries && closeoutReconciled == false)
                {
                    LogGLEntry(sourceGL, "DELETED: ",false);
                    ReceiptGLs.Remove(sourceGL);
                    ReceiptGL undoGL = ReceiptGL.CreateNew();
                    undoGL.CaseFeeDisbursementId = sourceGL.CaseFeeDisbursementId;
                    undoGL.Amount = sourceGL.Amount * multiplier;
                    UpdateFeeDisbursementAmounts(undoGL, Cases);
                }else
                {
                    // Otherwise a reversal row copies every allocation field from the source and
                    // links to it by ReverseId, leaving the source in place. NSF marks rows made
                    // in payment mode, which is how the whole-receipt walk recognises them later.
                    ReceiptGL ngl = ReceiptGL.CreateNew();
                    ngl.ReverseId = sourceGL.Id;
                    ngl.NSF = paymentID > 0 ? true: false;
                    
                    ngl.Location = Location;
                    ngl.PartyLookupId = sourceGL.PartyLookupId;
                    ngl.CaseId = sourceGL.CaseId;
                    ngl.CaseFeeId = sourceGL.CaseFeeId;
                    ngl.CaseFeeDisbursementId = sourceGL.CaseFeeDisbursementId;
                    ngl.FeeId = sourceGL.FeeId;
                    ngl.FeeDisbursementId = sourceGL.FeeDisbursementId;
                    ngl.FeeGLId = sourceGL.FeeGLId;
                    ngl.ReceiptPaymentId = sourceGL.ReceiptPaymentId;
                    ngl.PaymentTypeId = sourceGL.PaymentTypeId;
                    ngl.PaymentRefNum = sourceGL.PaymentRefNum;
                    ngl.PaymentGLId = sourceGL.PaymentGLId;
                    ngl.CloseOutId = sourceGL.CloseOutId;
                    ngl.ReverseEntry = true;
                    // A payment-mode restore (nsf false) is written as an ordinary row with
                    // ReverseEntry false and the source's negated amount, so reversing an NSF
                    // reversal of -50 gives +50; later walks treat it as a posting, not a stop.
                    if (paymentID > 0 && nsf == false)
                    {
                        ngl.ReverseEntry = false;//Unblocking Post to Orig Date
                    }
                    ngl.Amount = sourceGL.Amount * multiplier;
                    
                    // Whole-receipt dating follows PostGL's three routes; with a non-zero posting
                    // rule the source's cashier is kept unless the closeout is reconciled without
                    // the one-time flag.
                    if (paymentID == 0)
                    {
                        if (postDateOverride.Overriden)
                        {
                            ngl.ReceiptDate = postDateOverride.PostDate;
                            ngl.ReceiptByUserId = postDateOverride.CashierID;
                        }
                        else
                        {
                            if (postDateOverride.PostingRule == 0)
                            {
                                ngl.ReceiptDate = cashierDate;
                                ngl.ReceiptByUserId = cashierById;
                            }
                            else
                            {
                                ngl.ReceiptDate = glDate;
                                if (closeoutReconciled == true && origDayRevision == false)
                                {
                                    ngl.ReceiptByUserId = cashierById;
                                }
                                else
                                {
                                    ngl.ReceiptByUserId = sourceGL.ReceiptByUserId;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (postDateOverride.Overriden)
                        {
                            ngl.ReceiptDate = postDateOverride.PostDate;
                            ngl.ReceiptByUserId = postDateOverride.CashierID;
                        }
                        else
                        {
                            // Payment mode without an override uses the current user and the date
                            // chosen earlier, except that a restore under AllowAndUseTodaysDate
                            // goes back to the source row's own date.
                            ngl.ReceiptByUserId = cashierById;
                            ngl.ReceiptDate = glDate;
                            
                            //Added to handle revise nsf when day not allowed and closeout not reconciled
                            if (!nsf)
                            {
                                if (nsfOption == NSFOption.AllowAndUseTodaysDate)
                                {
                                    ngl.ReceiptDate = sourceGL.ReceiptDate;
                                }
                            }
                        }
                    }
                    // Escrow effect of the new row: an escrow deposit refund fee adds its amount
                    // and an ESCROW payment type subtracts it. Example: reversing a 50 row paid
                    // from escrow gives -50, so the total rises by 50; reversing a 30 refund fee
                    // row gives -30, so it falls by 30. A row matching both checks contributes
                    // zero.
                    if (FeeCalculation.CheckFeeType(ngl.FeeId ?? 0, FeeProgramControl.ESCROWDEPOSITREFUNDFEE.ToString()))
                    {
                        nsfEscrowTotal += ngl.Amount ?? 0;
                    }
                    if (FeeCalculation.CheckPaymentType(ngl.PaymentTypeId ?? 0, "ESCROW"))
                    {
                        nsfEscrowTotal += (ngl.Amount ?? 0) * -1;
                    }
                    ngl.CreateByUserId = cashierById;
                    ngl.ModifyByUserId = cashierById;
                    // ReviseGL iterates processGL, a separate list, so adding to and removing from
                    // ReceiptGLs inside this loop is allowed; the negative amount then lowers the
                    // matched disbursement's AmountPaid.
                    ReceiptGLs.Add(ngl);
                    UpdateFeeDisbursementAmounts(ngl, Cases);
                    LogGLEntry(ngl);
                }
            }
            // Only a whole-receipt revision changes Status; payment-mode calls leave it at
            // whatever PostGL set.
            if (paymentID == 0)
            {
                this.Status = "REVISED";
            }
            TraceLogging.LogInfo("- nsfEscrowTotal=" + nsfEscrowTotal, GetSingleCase(Cases));
            TraceLogging.LogInfo("ReviseGL - End", GetSingleCase(Cases));
        }

        /// <summary>
        /// Adds the row's amount, negative for reversals, to AmountPaid on each disbursement whose
        /// Id matches, reached by the same case, link and fee path PostGL uses, and recomputes
        /// AmountOutstanding as OverridenAmount minus AmountPaid. Example: OverridenAmount 100,
        /// AmountPaid 100, row -60 gives AmountPaid 40 and AmountOutstanding 60. Rows without a
        /// disbursement id change nothing.
        /// </summary>
        private void UpdateFeeDisbursementAmounts(ReceiptGL gl, ObservableCollection<Case> Cases)
        {
            if (gl.CaseFeeDisbursementId == null || gl.CaseFeeDisbursementId <= 0)
            {
                return;
            }
            foreach (Case Case in Cases)
            {
                foreach (CaseReceipt cr in Case.CaseReceipts.Where(t => t.ReceiptId == this.Id))
                {
                    foreach (CaseReceiptFee crf in cr.CaseReceiptFees)
                    {
                        foreach (CaseFee cf in Case.CaseFees.Where(t => t.Id == crf.CaseFeeId))
                        {
                            foreach (CaseFeeDisbursement cfd in cf.CaseFeeDisbursements)
                            {
                                if (cfd.Id == gl.CaseFeeDisbursementId)
                                {
                                    cfd.AmountPaid += (decimal)gl.Amount;
                                    cfd.AmountOutstanding = cfd.OverridenAmount - cfd.AmountPaid;
                                }
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Voids by reversing the current rows, moving each payment's amount into UVPaymentAmount
        /// and zeroing it, then posting again. With every amount at zero that post creates no rows,
        /// but it sets CashierDate again after ReviseGL cleared it and stamps closeouts on
        /// payments. Status ends VOIDED, overwriting the POSTED that PostGL set.
        /// </summary>
        public void VoidGL(ObservableCollection<Case> Cases, DateTime cashierDate, long cashierById, bool closeoutReconciled, bool deleteSameDayNonClosedGLEntries, long closeoutId, PostDateOverride postDateOverride)
        {
            TraceLogging.LogInfo("VoidGL - Start", GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.Overriden=" + postDateOverride.Overriden.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.PostDate=" + postDateOverride.PostDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.CashierID=" + postDateOverride.CashierID.ToString(), GetSingleCase(Cases));
            ReviseGL(Cases, cashierDate, cashierById, closeoutReconciled, deleteSameDayNonClosedGLEntries, postDateOverride);

            // Every payment, NSF ones included, has its amount moved; TotalVoidedPayments later
            // sums these.
            foreach (ReceiptPayment rp in ReceiptPayments)
            {
                rp.UVPaymentAmount = rp.PaymentAmount;
                rp.PaymentAmount = 0.0M;
            }
            PostGL(Cases, cashierDate, cashierById, closeoutId, closeoutReconciled, postDateOverride);
            // VoidDate is today's cashier date, but VoidByUserId is the cashier PostGL just
            // settled, which under a non-zero posting rule may be the earlier cashier rather than
            // cashierById.
            this.VoidDate = cashierDate;
            this.VoidByUserId = CashierByUserId;
            this.Status = "VOIDED";
            TraceLogging.LogInfo("VoidGL - End", GetSingleCase(Cases));
        }

        /// <summary>
        /// Undoes a void in the same order: ReviseGL, then PaymentAmount restored from
        /// UVPaymentAmount, then PostGL, which reallocates the money and leaves Status POSTED. When
        /// the newest row is a reversal from the void, the whole-receipt walk stops there and adds
        /// nothing, but ReviseGL still moves CashierDate aside for PostGL.
        /// </summary>
        public void UnVoidGL(ObservableCollection<Case> Cases, DateTime cashierDate, long cashierById, bool closeoutReconciled, bool deleteSameDayNonClosedGLEntries, long closeoutId, PostDateOverride postDateOverride)
        {
            TraceLogging.LogInfo("UnVoidGL - Start", GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.Overriden=" + postDateOverride.Overriden.ToString(), GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.PostDate=" + postDateOverride.PostDate.ToString("MM/dd/yyyy"), GetSingleCase(Cases));
            TraceLogging.LogInfo("- postDateOverride.CashierID=" + postDateOverride.CashierID.ToString(), GetSingleCase(Cases));
            ReviseGL(Cases, cashierDate, cashierById, closeoutReconciled, deleteSameDayNonClosedGLEntries, postDateOverride);
            foreach (ReceiptPayment rp in ReceiptPayments)
            {
                // UVPaymentAmount is left as it was, so TotalVoidedPayments still reports the
                // pre-void amounts.
                rp.PaymentAmount = rp.UVPaymentAmount;
            }
            PostGL(Cases, cashierDate, cashierById, closeoutId, closeoutReconciled, postDateOverride);
            // VoidDate is cleared while VoidByUserId is overwritten with the posting cashier
            // rather than cleared.
            this.VoidDate = null;
            this.VoidByUserId = CashierByUserId;
            TraceLogging.LogInfo("UnVoidGL - End", GetSingleCase(Cases));
        }





        /// <summary>
        /// Raised by OnPropertyChanged for stored properties and by the two On...Change methods for
        /// computed ones.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public Guid InstanceID { get; set; }

        // this sets it so when we're updating a parent entity, it doesn't wipe out the child's db snapshot
        public bool DontResetDBSynch { get; set; }

        // this is a copy of the database version that the UI doesn't update
        // so we can do datadeds later on
        public Receipt DBSynch { get; set; }

        /// <summary>
        /// Stores a separate Receipt built through the DTO as the snapshot, so setter edits on this
        /// one leave it unchanged; what it holds depends on the DTO conversion.
        /// </summary>
        public void UpdateDBCopy()
        {
            this.DBSynch = this.Copy();
        }

        /// <summary>
        /// Reads a public instance property by name through reflection and returns its ToString
        /// text. Unknown names, indexers, null values and any exception all give an empty string,
        /// so a missing property looks the same as an empty one.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return string.Empty;
                }
                var indexParams = prop.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                {
                    return string.Empty;
                }
                var val = prop.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }

                return val.ToString();
            }
            catch
            {
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Same lookup, but the value is unboxed as DateTime and formatted "MM/dd/yyyy
        /// HH:mm:ss.fff" with 24-hour time and milliseconds. A set Nullable&lt;DateTime&gt; boxes
        /// as DateTime and works; a property of another type throws InvalidCastException, which
        /// ends up as an empty string.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return string.Empty;
                }
                var indexParams = prop.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                {
                    return string.Empty;
                }
                var val = prop.GetValue(this, null);
                if (val == null)
                {
                    return string.Empty;
                }

                var theDate = (DateTime)val;

                return theDate.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Sets a public property by name; an unknown name or an indexer is ignored, and a
        /// wrong-typed value or read-only property throws inside the try and is swallowed, so
        /// failures are silent. A successful set runs the setter, which for notifying properties
        /// marks Dirty.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var prop = GetType().GetProperty(name);
                if (prop == null)
                {
                    return;
                }
                var indexParams = prop.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                {
                    return;
                }
                prop.SetValue(this, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts to a ReceiptDTO and back, giving a new Receipt built from whatever the DTO
        /// carries.
        /// </summary>
        public Receipt Copy()
        {
            ReceiptDTO dto = ReceiptDTO.GetDTOFromDomainEntity(this);
            return ReceiptDTO.GetDomainEntityFromDTO(dto);
        }

        /// <summary>
        /// Collections start empty, so TotalPayments, PostGL and the loops over ReceiptGLs work on
        /// a new receipt; these auto-properties do not touch Dirty.
        /// </summary>
        public Receipt()
        {
            this.InstanceID = Guid.NewGuid();
            ReceiptGLs = new ObservableCollection<ReceiptGL>();
            ReceiptPayments = new ObservableCollection<ReceiptPayment>();
        }

        
        /// <summary>
        /// The setter raises PropertyChanged and marks Dirty, while SetId changes the same field
        /// silently. PostGL, ReviseGL and UpdateFeeDisbursementAmounts match case links against
        /// this value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        
        public long Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
                this.OnPropertyChanged("Id");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<long> AgentId
        {
            get
            {
                return this._agentId;
            }
            set
            {
                this._agentId = value;
                this.OnPropertyChanged("AgentId");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string ReceiptName
        {
            get
            {
                return this._receiptName;
            }
            set
            {
                this._receiptName = value;
                this.OnPropertyChanged("ReceiptName");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string Address1
        {
            get
            {
                return this._address1;
            }
            set
            {
                this._address1 = value;
                this.OnPropertyChanged("Address1");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string Address2
        {
            get
            {
                return this._address2;
            }
            set
            {
                this._address2 = value;
                this.OnPropertyChanged("Address2");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string City
        {
            get
            {
                return this._city;
            }
            set
            {
                this._city = value;
                this.OnPropertyChanged("City");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string State
        {
            get
            {
                return this._state;
            }
            set
            {
                this._state = value;
                this.OnPropertyChanged("State");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string Zip
        {
            get
            {
                return this._zip;
            }
            set
            {
                this._zip = value;
                this.OnPropertyChanged("Zip");
            }
        }
        
        /// <summary>
        /// Written by CreateNew, PostGL, ReviseGL and VoidGL; IsPosted, IsRevised and IsVoided
        /// compare it case-insensitively.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        
        public string Status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
                this.OnPropertyChanged("Status");
            }
        }
        
        /// <summary>
        /// Zero or null renders ReceiptNumberFormatted as empty; changing it does not announce
        /// ReceiptNumberFormatted.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<long> ReceiptNumber
        {
            get
            {
                return this._receiptNumber;
            }
            set
            {
                this._receiptNumber = value;
                this.OnPropertyChanged("ReceiptNumber");
            }
        }
        
        /// <summary>
        /// Set by PostGL; under a non-zero posting rule an existing non-zero value survives later
        /// posts unless the closeout is reconciled.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<long> CashierByUserId
        {
            get
            {
                return this._cashierByUserId;
            }
            set
            {
                this._cashierByUserId = value;
                this.OnPropertyChanged("CashierByUserId");
            }
        }
        
        /// <summary>
        /// Cleared by a whole-receipt ReviseGL and set again by the next PostGL, so it is null
        /// between those two calls.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<System.DateTime> CashierDate
        {
            get
            {
                return this._cashierDate;
            }
            set
            {
                this._cashierDate = value;
                this.OnPropertyChanged("CashierDate");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<long> VoidByUserId
        {
            get
            {
                return this._voidByUserId;
            }
            set
            {
                this._voidByUserId = value;
                this.OnPropertyChanged("VoidByUserId");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<System.DateTime> VoidDate
        {
            get
            {
                return this._voidDate;
            }
            set
            {
                this._voidDate = value;
                this.OnPropertyChanged("VoidDate");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<long> VoidedReceiptId
        {
            get
            {
                return this._voidedReceiptId;
            }
            set
            {
                this._voidedReceiptId = value;
                this.OnPropertyChanged("VoidedReceiptId");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<long> LockByUserId
        {
            get
            {
                return this._lockByUserId;
            }
            set
            {
                this._lockByUserId = value;
                this.OnPropertyChanged("LockByUserId");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<System.DateTime> LockDate
        {
            get
            {
                return this._lockDate;
            }
            set
            {
                this._lockDate = value;
                this.OnPropertyChanged("LockDate");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public long CreateByUserId
        {
            get
            {
                return this._createByUserId;
            }
            set
            {
                this._createByUserId = value;
                this.OnPropertyChanged("CreateByUserId");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public System.DateTime CreateDate
        {
            get
            {
                return this._createDate;
            }
            set
            {
                this._createDate = value;
                this.OnPropertyChanged("CreateDate");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<long> ModifyByUserId
        {
            get
            {
                return this._modifyByUserId;
            }
            set
            {
                this._modifyByUserId = value;
                this.OnPropertyChanged("ModifyByUserId");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<System.DateTime> ModifyDate
        {
            get
            {
                return this._modifyDate;
            }
            set
            {
                this._modifyDate = value;
                this.OnPropertyChanged("ModifyDate");
            }
        }
        
        /// <summary>
        /// Holds CashierDate from before the last whole-receipt revision; PostGL posts on it when
        /// the closeout is unreconciled or the one-time flag is set.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<System.DateTime> PriorCashierDate
        {
            get
            {
                return this._priorCashierDate;
            }
            set
            {
                this._priorCashierDate = value;
                this.OnPropertyChanged("PriorCashierDate");
            }
        }
        
        /// <summary>
        /// PostGL clears it after reading it, so it affects one post; ReviseGL only reads it. Null
        /// behaves as false.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<bool> AllowOneTimeOrigDayRevision
        {
            get
            {
                return this._allowOneTimeOrigDayRevision;
            }
            set
            {
                this._allowOneTimeOrigDayRevision = value;
                this.OnPropertyChanged("AllowOneTimeOrigDayRevision");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string WillCall
        {
            get
            {
                return this._willCall;
            }
            set
            {
                this._willCall = value;
                this.OnPropertyChanged("WillCall");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string AttentionTo
        {
            get
            {
                return this._attentionTo;
            }
            set
            {
                this._attentionTo = value;
                this.OnPropertyChanged("AttentionTo");
            }
        }
        
        /// <summary>
        /// This and the next two escrow fields are set together by UpdateEscrowBalances, which
        /// copies them onto unsaved ledger rows.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<decimal> EscrowBalanceBefore
        {
            get
            {
                return this._escrowBalanceBefore;
            }
            set
            {
                this._escrowBalanceBefore = value;
                this.OnPropertyChanged("EscrowBalanceBefore");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<decimal> EscrowAmountApplied
        {
            get
            {
                return this._escrowAmountApplied;
            }
            set
            {
                this._escrowAmountApplied = value;
                this.OnPropertyChanged("EscrowAmountApplied");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<decimal> EscrowBalanceAfter
        {
            get
            {
                return this._escrowBalanceAfter;
            }
            set
            {
                this._escrowBalanceAfter = value;
                this.OnPropertyChanged("EscrowBalanceAfter");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string Location
        {
            get
            {
                return this._location;
            }
            set
            {
                this._location = value;
                this.OnPropertyChanged("Location");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string Note
        {
            get
            {
                return this._note;
            }
            set
            {
                this._note = value;
                this.OnPropertyChanged("Note");
            }
        }
        
        [System.Runtime.Serialization.DataMember()]
        
        public string ReceiptType
        {
            get
            {
                return this._receiptType;
            }
            set
            {
                this._receiptType = value;
                this.OnPropertyChanged("ReceiptType");
            }
        }

        [System.Runtime.Serialization.DataMember()]

        public Nullable<long> ReceiptTypeId
        {
            get
            {
                return this._receiptTypeId;
            }
            set
            {
                this._receiptTypeId = value;
                this.OnPropertyChanged("ReceiptTypeId");
            }
        }
        
        /// <summary>
        /// Copied onto first-pass ledger rows in PostGL, with null stored as 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        
        public Nullable<long> PartyLookupId
        {
            get
            {
                return this._partyLookupId;
            }
            set
            {
                this._partyLookupId = value;
                this.OnPropertyChanged("PartyLookupId");
            }
        }

        /// <summary>
        /// Drives the suffix in ReceiptNumberFormatted; call OnReceiptNumberPostedCountChange after
        /// changing it so the formatted value refreshes.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]

        public Nullable<int> PostCount
        {
            get
            {
                return this._postCount;
            }
            set
            {
                this._postCount = value;
                this.OnPropertyChanged("PostCount");
            }
        }

        /// <summary>
        /// Written only by PostGL, on the first post.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]

        public Nullable<System.DateTime> OriginalCashierDate
        {
            get
            {
                return this._originalCashierDate;
            }
            set
            {
                this._originalCashierDate = value;
                this.OnPropertyChanged("OriginalCashierDate");
            }
        }
        
        /// <summary>
        /// Declared as ICollection but filled by the constructor with ObservableCollection
        /// instances; PostGL and ReviseGL add rows and ReviseGL removes them.
        /// </summary>
        public virtual ICollection<ReceiptGL> ReceiptGLs {get;set;}
        public virtual ICollection<ReceiptPayment> ReceiptPayments {get;set;}
	    
        private long _id; 
        private Nullable<long> _agentId; 
        private string _receiptName; 
        private string _address1; 
        private string _address2; 
        private string _city; 
        private string _state; 
        private string _zip; 
        private string _status; 
        private Nullable<long> _receiptNumber; 
        private Nullable<long> _cashierByUserId; 
        private Nullable<System.DateTime> _cashierDate; 
        private Nullable<long> _voidByUserId; 
        private Nullable<System.DateTime> _voidDate; 
        private Nullable<long> _voidedReceiptId; 
        private Nullable<long> _lockByUserId; 
        private Nullable<System.DateTime> _lockDate; 
        private long _createByUserId; 
        private System.DateTime _createDate; 
        private Nullable<long> _modifyByUserId; 
        private Nullable<System.DateTime> _modifyDate; 
        private Nullable<System.DateTime> _priorCashierDate; 
        private Nullable<bool> _allowOneTimeOrigDayRevision; 
        private string _willCall; 
        private string _attentionTo; 
        private Nullable<decimal> _escrowBalanceBefore; 
        private Nullable<decimal> _escrowAmountApplied; 
        private Nullable<decimal> _escrowBalanceAfter; 
        private string _location; 
        private string _note; 
        private string _receiptType; 
        private Nullable<long> _receiptTypeId; 
        private Nullable<long> _partyLookupId; 
        private Nullable<int> _postCount; 
        private Nullable<System.DateTime> _originalCashierDate; 
        /// <summary>
        /// Set true by every notifying setter through OnPropertyChanged and never reset in this
        /// class, so clearing it is left to callers.
        /// </summary>
        private bool _dirty;
        public bool Dirty
        {
            get 
            {
                return _dirty;
            }
            set 
            {
                _dirty = value;
            }
        }
	

	    
        /// <summary>
        /// Marks the receipt Dirty before notifying, so the flag is set even when nothing is
        /// listening.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.Dirty = true;
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
	    
    		
        public string ToXML()
        {
            // Serializes with the runtime type, so an instance of a subclass is written as that
            // subclass.
            return Serializer.SerializeResponse(this,this.GetType());
        }
        /// <summary>
        /// The XML is written to a temp file first, then copied into place, replacing any existing
        /// target file.
        /// </summary>
        public void SaveToXML(string file)
        {
            // GetTempFileName creates the temp file; Copy with overwrite true replaces any target,
            // and the temp file is deleted only after the copy returns.
            string xml = this.ToXML();
            string tmpFilePath = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmpFilePath,xml);
            System.IO.File.Copy(tmpFilePath, file, true);
            System.IO.File.Delete(tmpFilePath);
        }
        public static Receipt LoadXML(string xml)
        {
            // Inverse of ToXML, with the result type fixed to Receipt.
            return Serializer.DeserializeResponse<Receipt>(xml);
        }
        public static Receipt LoadXMLFromFile(string file)
        {
            // Reads the whole file as text and parses it with LoadXML.
            string xml = System.IO.File.ReadAllText(file);
            return Receipt.LoadXML(xml);
        }
    }
}
