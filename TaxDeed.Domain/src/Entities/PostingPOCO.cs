/*
 * Bundles the inputs for a posting operation: CheckRequestPostParms carries a GL operation, a
 * queue item action, a check request, a date override and collections of cases and case check
 * requests, plus an event that passes plain message strings to subscribers. The singular Case and
 * CaseCheckRequest properties are views onto the first element of their collections and return
 * null when that collection is null or empty. CloseOutItem and CloseOutPayment are plain data
 * holders with no behavior.
 */
namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Just a POCO
    /// </summary>
    public class CheckRequestPostParms
    {
        public delegate void MessageHandler(string message);
        public event MessageHandler TheMessage;
        /// <summary>
        /// Each string passed here goes to every TheMessage subscriber; with none attached the
        /// message is dropped.
        /// </summary>
        public void RaiseMessage(string message)
        {
            if (TheMessage != null)
            {
                TheMessage(message);
            }
        }
        /// <summary>
        /// Both collections start empty rather than null, so Case and CaseCheckRequest return null
        /// until items are added.
        /// </summary>
        public CheckRequestPostParms()
        {
            Cases = new System.Collections.ObjectModel.ObservableCollection<Case>();
            CaseCheckRequests = new System.Collections.ObjectModel.ObservableCollection<CaseCheckRequest>();
        }
        /// <summary>
        /// Replaces Cases with a new one-item collection instead of clearing the old one, so
        /// earlier cases are dropped and anyone holding the previous collection no longer sees
        /// changes; afterwards Case returns the new object.
        /// </summary>
        public Entities.Case GetNewCase()
        {
            var c = TaxDeed.Domain.Entities.Case.CreateNew();
            var f = new System.Collections.ObjectModel.ObservableCollection<Case>();
            f.Add(c);
            Cases = f;
            return c;
        }
        public CheckRequestGLOperation GLOperation { get; set; } 
        public QItemAction QueueItemAction { get; set; }
        public Entities.Case Case
        {
            get
            {
                // Only the first case is exposed; with three cases, Case returns Cases[0] and the
                // other two are reachable only through Cases.
                if (Cases == null || Cases.Count == 0)
                {
                    return null;
                }
                return Cases[0]; 
            }
        }
        public Entities.CaseCheckRequest CaseCheckRequest
        {
            get
            {
                if (CaseCheckRequests == null || CaseCheckRequests.Count == 0)
                {
                    return null;
                }
                return CaseCheckRequests[0];
            }
        }
        public PostDateOverride PostDateOverride { get; set; }
        public CheckRequest CheckRequest { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Case> Cases { get; set; }

        // CaseCheckRequest
        public System.Collections.ObjectModel.ObservableCollection<CaseCheckRequest> CaseCheckRequests { get; set; }

        /// <summary>
        /// on the web only
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// user only
        /// </summary>
        public long LoggedInUser { get; set; }


        /// <summary>
        /// Used for post with cash only case save is not required during gl post
        /// </summary>
        public bool SkipCaseSaves { get; set; }
    }

    public class CloseOutItem
    {
        public long Id { get; set; }
        public long? CashierUserId { get; set; }
        public System.DateTime? CloseoutDate { get; set; }
        public System.Nullable<int> CloseoutSequence { get; set; }
        public System.Nullable<bool> CashierReconciled { get; set; }
    }

    public class CloseOutPayment
    {
        public long CloseOutId { get; set; }
        public string CashierBy { get; set; }
        public string PaymentType { get; set; }
        public string ReferenceNumber { get; set; }
        public decimal PaymentAmount { get; set; }
        public System.Nullable<System.DateTime> CashierDate { get; set; }
        public string ReceiptNumber { get; set; }
        public long ReceiptId { get; set; }
        public long CaseId { get; set; }
        public string CaseNumber { get; set; }
        public long PaymentTypeId { get; set; }
        public string PaymentCategory { get; set; }
    }
}
