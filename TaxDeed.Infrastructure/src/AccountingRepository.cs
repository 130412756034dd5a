/*
 * Reads and updates accounting data for tax deed cases: cashier close-outs and their payments,
 * receipts, check requests and their queues, GL and accounting-link rows, auction scheduling,
 * party mailing addresses and tasks. Most methods build SQL text and run it through the injected
 * context. Reads go through DataBase.SqlQuery<T>, which maps result columns onto the properties of
 * T by name, and writes go through ExecuteSQL. The posting methods gather one update statement per
 * row into a single string, so a whole set of changes reaches the database in one ExecuteSQL call.
 * SearchCheckRequestQueues instead composes a LINQ query over CheckRequestQueues that runs once,
 * when it is listed. The history searches call GetStringValue per row to attach case number lists,
 * and the address and case-id queries pass their comma-separated ids through ToIdList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;
using System.Data.Entity;

namespace TaxDeed.Infrastructure.Repositories
{
    /// <summary>
    /// Its only state is the injected context and a user id; it keeps no cached results, so every
    /// call goes to the database.
    /// </summary>
    public class AccountingRepository : IAccountingRepository
    {
        /// <summary>
        /// Every raw SQL query, LINQ query and ExecuteSQL call in this class goes through this one
        /// context.
        /// </summary>
        private IDBContext _dbContext;
        private long _loggedinUserId;

        public AccountingRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }
        /// <summary>
        /// The context itself is returned as the unit of work, so a commit through this property
        /// applies to the same context this repository reads and writes.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        /// <summary>
        /// Only stores the caller's user id in _loggedinUserId; nothing is read or written in the
        /// database.
        /// </summary>
        public void Init(long loggedinUserId)
        {
            this._loggedinUserId = loggedinUserId;
        }

        /// <summary>
        /// Returns full close-out rows, not just ids, for one cashier on the calendar day of date,
        /// from midnight to 23:59:59 inclusive. Only the date part of date is formatted, so its
        /// time is ignored. A cashier with several close-outs that day yields several items, and
        /// one with none yields an empty list.
        /// </summary>
        public List<CloseOutItem> GetCloseOutId(long cashierId, DateTime date)
        {
            string sql = @"
                            SELECT Id, CashierUserId,  CloseOutDate, CloseoutSequence, CashierReconciled
                            FROM   CloseOut 
                            WHERE  CashierUserId = " + cashierId + @"    AND ( CloseOutDate>='" + date.ToString("MM/dd/yyyy 00:00:00")
                                                                 + @"' AND CloseOutDate<='" + date.ToString("MM/dd/yyyy 23:59:59") + @"' ) 
                         ";
            var qr = _dbContext.DataBase.SqlQuery<CloseOutItem>(sql);
            return qr.ToList<CloseOutItem>();
        }

        /// <summary>
        /// Uses the same single-day window as GetCloseOutId, but covers every cashier and returns
        /// full CloseOut entities.
        /// </summary>
        public List<CloseOut> GetCloseOuts(DateTime date)
        {
            string sql = @"select * from closeout where closeoutdate >='" + date.ToString("MM/dd/yyyy") + @" 00:00:00' and closeoutdate <='"
                                                                          + date.ToString("MM/dd/yyyy") + @" 23:59:59'";
            var qr = _dbContext.DataBase.SqlQuery<CloseOut>(sql);
            return qr.ToList<CloseOut>();
        }

        /// <summary>
        /// Flattens each payment of one close-out together with its receipt, payment type, first
        /// linked case and cashier name. A null closeout returns null rather than an empty list.
        /// </summary>
        public List<CloseOutPayment> GetCloseOutPayments(CloseOut closeout)
        {
            if (closeout == null)
            {
                return null;
            }

            // Left outer joins keep a payment even when its receipt, type, case or cashier is
            // missing, and isnull then supplies 0 or an empty string. The rc subquery reduces each
            // receipt to its lowest CaseId, so a receipt linked to three cases still gives one row
            // per payment, not three. CashierDate is not wrapped and can come back null.
            string sql = @"
                            select 
                               isnull(p.Closeoutid,0) as CloseOutId,
                               isnull(p.PaymentAmount,0) as PaymentAmount,
                               isnull(p.ReferenceNumber,'') as ReferenceNumber,
                               isnull(pt.Id,0) as PaymentTypeId,
                               isnull(pt.programcontrol,'') as PaymentCategory,
                               isnull(pt.Description,'') as PaymentType,
                               CONVERT(VARCHAR,isnull(r.ReceiptNumber,'')) as ReceiptNumber,
                               isnull(r.Id,0) as ReceiptId,
                               isnull(rc.CaseId,0) as CaseId,
                               isnull(c.CaseNumber,'') as CaseNumber,
                               r.CashierDate as CashierDate,
                               ISNULL(u.FullName,'') as CashierBy

                            from   ReceiptPayment p
                             left outer join Receipt     r  on r.Id= p.ReceiptId
                             left outer join PaymentType pt on p.PaymentTypeId=pt.Id
                             left outer join (SELECT RECEIPTID,MIN(CASEID) AS CASEID FROM CASERECEIPT GROUP BY RECEIPTID) rc    on  rc.ReceiptId=r.Id
                             left outer join [Case] c       on c.Id=rc.CaseId
                             left outer join [User]      u  on u.Id = r.CashierByUserId

                            where CloseOutId = " + closeout.Id;
            var qr = _dbContext.DataBase.SqlQuery<CloseOutPayment>(sql);
            return qr.ToList<CloseOutPayment>();
        }

        /// <summary>
        /// Finds the GL row for one fee and payment type whose receipt date falls on the close-out
        /// day, from midnight through 23:59:59. Returns the first row the query yields, or null
        /// when none match. When several rows match, which one is returned depends on the order the
        /// database returns them in.
        /// </summary>
        public ReceiptGL GetDayShortGL(long feeId, long paymentId, DateTime closeoutDate)
        {
            string sql = @"

                                select * from receiptGl where feeid=" + feeId + @" and paymenttypeid=" + paymentId + @" and receiptdate>= '" + closeoutDate.ToString("MM/dd/yyyy") + @" 00:00:00' and receiptdate<= '" + closeoutDate.ToString("MM/dd/yyyy") + @" 23:59:59'";
            var qr = _dbContext.DataBase.SqlQuery<ReceiptGL>(sql);
            if (qr == null || qr.Count() == 0)
            {
                return null;
            }
            return qr.ElementAt(0);
        }

        /// <summary>
        /// Picks the accounting links still awaiting processing. A null Processed or ProcessError
        /// counts as 0, so only rows with neither flag set are returned. The nolock hint lets the
        /// read go ahead without waiting on locks held by writers.
        /// </summary>
        public List<AccountingLink> GetUnProcessedAccountingLinks()
        {
            string sql = @"select * from accountinglink (nolock) where isnull(Processed,0)=0 and isnull(ProcessError,0)=0";
            var qr = _dbContext.DataBase.SqlQuery<AccountingLink>(sql);
            return qr.ToList<AccountingLink>();
        }

        /// <summary>
        /// Collects the accounting links of every check queued under one check request, joined
        /// through checkId to checkrequestqueue.id. With no matches the collection is empty.
        /// </summary>
        public ObservableCollection<AccountingLink> GetCheckRequestAccountingLinks(long checkRequestId)
        {
            string sql = string.Format("select * from accountinglink (nolock) where checkId in (select id from checkrequestqueue (nolock) where checkrequestid= {0})", checkRequestId);
            var qr = _dbContext.DataBase.SqlQuery<AccountingLink>(sql);
            var list = qr.ToList<AccountingLink>();
            if (list == null)
            {
                return new ObservableCollection<AccountingLink>();
            }
            else
            {
                return new ObservableCollection<AccountingLink>(list);
            }
        }

        /// <summary>
        /// Returns the GL rows that carry this check request id, wrapped in an
        /// ObservableCollection; an unknown id gives an empty collection.
        /// </summary>
        public ObservableCollection<ReceiptGL> GetCheckRequestGLs(long checkRequestId)
        {
            string sql = @"select * from receiptGl where checkrequestId=" + checkRequestId;

            var qr = _dbContext.DataBase.SqlQuery<ReceiptGL>(sql);
            var list = qr.ToList<ReceiptGL>();
            if (list == null)
            {
                return new ObservableCollection<ReceiptGL>();
            }
            else
            {
                return new ObservableCollection<ReceiptGL>(list);
            }
        }
        /// <summary>
        /// True when the check request is linked to at least one case other than caseId. For
        /// example, links to cases 5 and 9 with caseId 5 give true, and a link only to case 5 gives
        /// false.
        /// </summary>
        public bool OtherCasesExistOnCheckRequest(long checkrequestId, long caseId)
        {
            string sql = @"select caseid from CaseCheckRequest where CheckRequestId=" + checkrequestId + @" and caseid<>" + caseId;
            var qr = _dbContext.DataBase.SqlQuery<long>(sql);
            if (qr == null || qr.Count() == 0)
            {
                return false;
            }

            return true;
        }

        public List<CaseCheckRequest> GetCaseCheckRequestsByCheckRequest(long checkRequestId)
        {
            string sql = @"select * from casecheckrequest where checkrequestid=" + checkRequestId;
            var qr = _dbContext.DataBase.SqlQuery<CaseCheckRequest>(sql);
            return qr.ToList<CaseCheckRequest>();
        }
        /// <summary>
        /// Turns a check request number into its row id, with 0 meaning no row has that number. If
        /// several rows share the number, the first one the database returns is used.
        /// </summary>
        public long GetCheckRequestIdByCheckRequestNumber(long checkRequestNumber)
        {
            string sql = @"select Id from CheckRequest where CheckRequestNumber=" + checkRequestNumber;
            var qr = _dbContext.DataBase.SqlQuery<long>(sql);

            if (qr == null || qr.Count() == 0)
            {
                return 0;
            }

            return qr.ElementAt(0);
        }
        /// <summary>
        /// Lists check requests newest id first, optionally limited by create date. A null or
        /// DateTime.MinValue bound counts as absent. A start bound opens a where clause from
        /// midnight. An end bound runs to 23:59:59 of its day and is joined with "and" when a start
        /// was given, otherwise with "where". With neither bound, every row is returned.
        /// </summary>
        public List<CheckRequest> GetCheckRequestHistory(DateTime? start, DateTime? end, bool IncludeCaseNumbers)
        {
            string sql = @"select * from CheckRequest ";

            if (start != null && start.Value!=DateTime.MinValue)
            {
                sql = sql + " where createdate >='" + start.Value.ToString("MM/dd/yyyy 00:00:00") + "' ";
            }

            if (end != null && end.Value != DateTime.MinValue)
            {
                if ( start != null && start.Value != DateTime.MinValue)
                {
                    sql = sql + " and createdate <='" + end.Value.ToString("MM/dd/yyyy 23:59:59") + "' ";
                }
                else
                {
                    sql = sql + " where createdate <='" + end.Value.ToString("MM/dd/yyyy 23:59:59") + "' ";
                }

            }

            sql += " order by id desc";

            var qr = _dbContext.DataBase.SqlQuery<CheckRequest>(sql);
            List<CheckRequest> list = qr.ToList<CheckRequest>();

            // With IncludeCaseNumbers set, each request costs one more query, so N results take N
            // + 1 round trips; without it, SearchCases is left untouched.
            foreach (var item in list)
            {
                if (IncludeCaseNumbers)
                {
                    // The script joins the linked case numbers in case-number order, putting
                    // char(13), a carriage return, before every number after the first; cases A
                    // and B give A, a carriage return, then B. COALESCE keeps the first number
                    // from being prefixed. A request with no linked cases leaves @listStr null, so
                    // SearchCases becomes null.
                    item.SearchCases = GetStringValue(@"
                            DECLARE @listStr VARCHAR(MAX)
                            SELECT @listStr = COALESCE(@listStr+char(13) ,'') + casenumber FROM [case] where id in (
	                            select caseid from CaseCheckRequest where CheckRequestId=" + item.Id + @"
                            ) order by casenumber
                            SELECT @listStr
                             "
                                                        );
                }
            }
            return list;
        }

        /// <summary>
        /// Ids of every check request in one batch; an unknown batch gives an empty list.
        /// </summary>
        public List<long> GetCheckRequestIdsByBatchId(long batchId)
        {
            string sql = @"select Id from CheckRequest where batchid=" + batchId;
            var qr = _dbContext.DataBase.SqlQuery<long>(sql);
            return qr.ToList<long>();
        }
        /// <summary>
        /// Receipt counterpart of OtherCasesExistOnCheckRequest: true when CaseReceipt links the
        /// receipt to any case other than caseId.
        /// </summary>
        public bool OtherCasesExistOnReceipt(long receiptId, long caseId)
        {
            string sql = @"select caseid from CaseReceipt where ReceiptId=" + receiptId + @" and caseid<>" + caseId;
            var qr = _dbContext.DataBase.SqlQuery<long>(sql);
            if (qr == null || qr.Count() == 0)
            {
                return false;
            }

            return true;
        }

        public List<CaseReceipt> GetCaseReceiptsByReceipt(long receiptId)
        {
            string sql = @"select * from casereceipt where receiptid=" + receiptId;
            var qr = _dbContext.DataBase.SqlQuery<CaseReceipt>(sql);
            return qr.ToList<CaseReceipt>();
        }

        /// <summary>
        /// Returns the receipt id for a receipt number, or 0 when no receipt has that number.
        /// </summary>
        public long GetReceiptIdByReceiptNumber(long receiptNumber)
        {
            string sql = @"select Id from Receipt where ReceiptNumber=" + receiptNumber;
            var qr = _dbContext.DataBase.SqlQuery<long>(sql);

            if (qr == null || qr.Count() == 0)
            {
                return 0;
            }

            return qr.ElementAt(0);
        }

        /// <summary>
        /// Receipt counterpart of GetCheckRequestHistory, with the same date-bound rules and
        /// newest-first order; it also loads each receipt's payments.
        /// </summary>
        public List<Receipt> GetReceiptHistory(DateTime? start, DateTime? end, bool IncludeCaseNumbers)
        {
            string sql = @"select * from receipt ";

            if (start!=null && start.Value != DateTime.MinValue)
            {
                sql = sql + " where createdate >='" + start.Value.ToString("MM/dd/yyyy 00:00:00") + "' ";
            }

            if (end != null && end.Value != DateTime.MinValue)
            {
                if (start != null && start.Value != DateTime.MinValue)
                {
                    sql = sql + " and createdate <='" + end.Value.ToString("MM/dd/yyyy 23:59:59") + "' ";
                }
                else
                {
                    sql = sql + " where createdate <='" + end.Value.ToString("MM/dd/yyyy 23:59:59") + "' ";
                }
            }

            sql += " order by id desc";

            var qr = _dbContext.DataBase.SqlQuery<Receipt>(sql);
            List<Receipt> list = qr.ToList<Receipt>();

            // Each receipt triggers a payment query and, with IncludeCaseNumbers set, a
            // case-number query, so N receipts take up to 2N + 1 queries. ReceiptPayments is
            // replaced with a new collection every time, and it is empty when the receipt has no
            // payments.
            foreach (var r in list)
            {
                var paymentsQR = _dbContext.DataBase.SqlQuery<ReceiptPayment>(@"select * from receiptpayment where receiptid=" + r.Id);
                if (paymentsQR != null)
                {
                    r.ReceiptPayments = new ObservableCollection<ReceiptPayment>(paymentsQR.ToList<ReceiptPayment>());
                }
                else
                {
                    r.ReceiptPayments = new ObservableCollection<ReceiptPayment>();
                }

                if (IncludeCaseNumbers)
                {
                    r.SearchCases = GetStringValue(@"
                            DECLARE @listStr VARCHAR(MAX)
                            SELECT @listStr = COALESCE(@listStr+char(13) ,'') + casenumber FROM [case] where id in (
	                            select caseid from CaseReceipt where ReceiptId=" + r.Id + @"
                            ) order by casenumber
                            SELECT @listStr
                             "
                                                    );
                }
            }
            return list;
        }
        /// <summary>
        /// Runs the given SQL and returns the first column of the first row as a string, or null
        /// when no row comes back. In T-SQL an assigning SELECT produces no result set, so the
        /// case-number scripts return only their final SELECT.
        /// </summary>
        public string GetStringValue(string sql)
        {
            return _dbContext.DataBase.SqlQuery<string>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Scheduled rows for one auction date, skipping rows whose caseid is null or 0.
        /// </summary>
        public List<CaseAuctionDate> GetCasesForAuction(long auctionDateId)
        {
            string sql = @"select * from caseauctiondate where isnull(caseid,0)>0 and auctiondateid=" + auctionDateId;
            var qr = _dbContext.DataBase.SqlQuery<CaseAuctionDate>(sql);
            return qr.ToList<CaseAuctionDate>();
        }

        /// <summary>
        /// Distinct sheriff ids among the parties of cases scheduled for the auction date. The
        /// isnull test drops parties without a sheriff, and the inner join drops ids that have no
        /// matching sheriff row.
        /// </summary>
        public List<long> GetSheriffsForAucton(long auctionDateId)
        {
            string sql = @"select distinct p.sheriffid from party p inner join sheriff s on p.sheriffid=s.id where isnull(p.sheriffid,0)<>0 and p.caseid in (select caseid from CaseAuctionDate where AuctionDateId=" + auctionDateId + ")";
            var qr = _dbContext.DataBase.SqlQuery<long>(sql);
            return qr.ToList<long>();
        }

        /// <summary>
        /// Pairs with GetSheriffsForAucton: passing each returned sheriff id here splits the
        /// auction's cases by sheriff. A case with parties under two sheriffs appears in both
        /// lists.
        /// </summary>
        public List<long> GetCasesForAucton(long auctionDateId, long sheriffId)
        {
            string sql = @"select distinct p.CaseId 
                          from        party p 
                           inner join sheriff s on p.sheriffid=s.id
                          where isnull(p.sheriffid,0)=" + sheriffId + @" and   
                          p.caseid in (select caseid from CaseAuctionDate where AuctionDateId=" + auctionDateId + ")";
            var qr = _dbContext.DataBase.SqlQuery<long>(sql);
            return qr.ToList<long>();
        }

        /// <summary>
        /// Copies the sale date onto every case of this auction date, and the sale date plus four
        /// advertising dates onto every CaseAuctionDate row. The values are read by id from the
        /// AuctionDate row in the database, so that row must already be saved with the new dates
        /// before this runs. Both updates go in one ExecuteSQL call.
        /// </summary>
        public void UpdateAuctionDate(AuctionDate auctionDate, DateTime newAuctionDate, DateTime? newAdvertisingDate1, DateTime? newAdvertisingDate2, DateTime? newAdvertisingDate3, DateTime? newAdvertisingDate4)
        {
            var id = auctionDate.Id;
            string sql = string.Format(@"

                update [Case] set SaleDate = (select auctionsaledate from AuctionDate where ID={0}) where AuctionDateId={1}

                update [CaseAuctionDate] set 
				                AuctionSaleDate = (select auctionsaledate from AuctionDate where ID={2}),
				                AdvertisingDate1 = (select AdvertisingDate1 from AuctionDate where ID={3}),
				                AdvertisingDate2 = (select AdvertisingDate2 from AuctionDate where ID={4}),
				                AdvertisingDate3 = (select AdvertisingDate3 from AuctionDate where ID={5}),
				                AdvertisingDate4 = (select AdvertisingDate4 from AuctionDate where ID={6})
                 where AuctionDateId={7}

                           ", id, id, id, id, id, id, id, id);

            _dbContext.ExecuteSQL(sql);
        }

        /// <summary>
        /// Sets OnlineAuctionNeedToSend to 1; only caseItem.Id is used, and no other column
        /// changes.
        /// </summary>
        public void UpdateOnLineAuctionStatus(Case caseItem)
        {

            string sql = string.Format("Update [case] set OnlineAuctionNeedToSend=1 where id={0}", caseItem.Id);
            _dbContext.ExecuteSQL(sql);

        }

        /// <summary>
        /// Mail numbers recorded for one party address, or an empty collection when there are none.
        /// </summary>
        public ObservableCollection<MailNumber> GetMailNumbers(long partyAddressId)
        {
            string sql = @"select * from MailNumber where PartyAddressId=" + partyAddressId;
            var qr = _dbContext.DataBase.SqlQuery<MailNumber>(sql);
            var list = qr.ToList<MailNumber>();
            if (list == null)
            {
                return new ObservableCollection<MailNumber>();
            }
            else
            {
                return new ObservableCollection<MailNumber>(list);
            }
        }

        /// <summary>
        /// Addresses of parties on the listed cases that are marked for certified mail or as
        /// foreign; a null flag counts as 0. caseIds is a comma-separated string normalized by
        /// ToIdList, and a null string throws on Split before any query runs.
        /// </summary>
        public List<PartyAddress> GetPartyAddresses(string caseIds)
        {
            string sql = @"select pa.*

                            from        [case] c
                             inner join Party p         on p.CaseId=c.Id
                             inner join PartyAddress pa on pa.PartyId=p.Id and (isnull(pa.CertifiedMail,0)=1 or isnull(pa.ForeignAddress,0)=1)

                            where c.Id in (" + ToIdList(caseIds.Split(',')) + ")";

            var qr = _dbContext.DataBase.SqlQuery<PartyAddress>(sql);
            var list = qr.ToList<PartyAddress>();

            // pa.* does not fill CaseID, so each address triggers one more query for its party's
            // case id. FirstOrDefault leaves 0 if the party row is not found.
            foreach(var d in list)
            {
                d.CaseID=_dbContext.DataBase.SqlQuery<long>(string.Format("select top 1 caseid from party p with (nolock) where p.id={0}",d.PartyId)).FirstOrDefault();
            }

            return list;
        }

        /// <summary>
        /// Wider form of GetPartyAddresses that also accepts regular-mail addresses, so an address
        /// with any of the three flags set qualifies.
        /// </summary>
        public List<PartyAddress> GetAnyMailPartyAddresses(string caseIds)
        {
            string sql = @"select pa.*

                            from        [case] c
                             inner join Party p         on p.CaseId=c.Id
                             inner join PartyAddress pa on pa.PartyId=p.Id and ((isnull(pa.RegularMail,0)=1 or isnull(pa.CertifiedMail,0)=1 or isnull(pa.ForeignAddress,0)=1))

                            where c.Id in (" + ToIdList(caseIds.Split(',')) + ")";

            var qr = _dbContext.DataBase.SqlQuery<PartyAddress>(sql);
            var list = qr.ToList<PartyAddress>();

            // Two extra queries per address fill CaseID and PartyTypeID from the party row, so M
            // addresses take 2M + 1 queries.
            foreach (var d in list)
            {
                d.CaseID = _dbContext.DataBase.SqlQuery<long>(string.Format("select top 1 caseid from party p with (nolock) where p.id={0}", d.PartyId)).FirstOrDefault();
                d.PartyTypeID = _dbContext.DataBase.SqlQuery<long>(string.Format("select top 1 partytypeid from party p with (nolock) where p.id={0}", d.PartyId)).FirstOrDefault();
            }

            return list;
        }

        /// <summary>
        /// Writes the surplus figures of every posted case in one batch. Null amounts become 0
        /// through GetValueOrDefault. A null or DateTime.MinValue calculation date is stored as
        /// null rather than as that value.
        /// </summary>
        public void SaveCaseSurplusDataDuringPosting(CheckRequestPostParms entity)
        {
            string sql = @"";
            foreach (var item in entity.Cases)
            {

                // GetValueOrDefault turns a missing date into DateTime.MinValue, so this one test
                // covers both null and an explicit MinValue.
                if (item.SurplusLastCalculatedDate.GetValueOrDefault() == DateTime.MinValue)
                {
                    // Each statement ends with \n\r, so the next update starts on its own line of
                    // the batch.
                    sql = sql + string.Format(@"update [case] set  SurplusFundsToDisburse={0},
                                             SurplusFees={1},
                                             SurplusDisbursed={2},
                                             SurplusRemaining={3},
                                             SurplusLastCalculatedDate=null,
                                             modifydate=getdate() where id={4}", item.SurplusFundsToDisburse.GetValueOrDefault(), item.SurplusFees.GetValueOrDefault(), item.SurplusDisbursed.GetValueOrDefault(), item.SurplusRemaining.GetValueOrDefault(), item.Id) + "\n\r";
                }
                else
                {
                    sql = sql + string.Format(@"update [case] set  SurplusFundsToDisburse={0},
                                             SurplusFees={1},
                                             SurplusDisbursed={2},
                                             SurplusRemaining={3},
                                             SurplusLastCalculatedDate='{4}',
                                             modifydate=getdate() where id={5}", item.SurplusFundsToDisburse.GetValueOrDefault(), item.SurplusFees.GetValueOrDefault(), item.SurplusDisbursed.GetValueOrDefault(), item.SurplusRemaining.GetValueOrDefault(), item.SurplusLastCalculatedDate.GetValueOrDefault(), item.Id) + "\n\r";
                }
            }
            _dbContext.ExecuteSQL(sql);
        }

        /// <summary>
        /// Builds the same statements as the check-request overload, driven by the Cases of the
        /// receipt posting parameters.
        /// </summary>
        public void SaveCaseSurplusDataDuringPosting(ReceiptPostParams entity)
        {
            string sql = @"";
            foreach (var item in entity.Cases)
            {
                if (item.SurplusLastCalculatedDate.GetValueOrDefault() == DateTime.MinValue)
                {
                    sql = sql + string.Format(@"update [case] set  SurplusFundsToDisburse={0},
                                             SurplusFees={1},
                                             SurplusDisbursed={2},
                                             SurplusRemaining={3},
                                             SurplusLastCalculatedDate=null,
                                             modifydate=getdate() where id={4}", item.SurplusFundsToDisburse.GetValueOrDefault(), item.SurplusFees.GetValueOrDefault(), item.SurplusDisbursed.GetValueOrDefault(), item.SurplusRemaining.GetValueOrDefault(), item.Id) + "\n\r";
                }
                else
                {
                    sql = sql + string.Format(@"update [case] set  SurplusFundsToDisburse={0},
                                             SurplusFees={1},
                                             SurplusDisbursed={2},
                                             SurplusRemaining={3},
                                             SurplusLastCalculatedDate='{4}',
                                             modifydate=getdate() where id={5}", item.SurplusFundsToDisburse.GetValueOrDefault(), item.SurplusFees.GetValueOrDefault(), item.SurplusDisbursed.GetValueOrDefault(), item.SurplusRemaining.GetValueOrDefault(), item.SurplusLastCalculatedDate.GetValueOrDefault(), item.Id) + "\n\r";
                }

            }

            _dbContext.ExecuteSQL(sql);
        }

        /// <summary>
        /// Marks each scheduled case as POSTED with its bidder and new-owner details, bid, deposit
        /// and payment type, and clears NoBids, all in one batch. Single quotes in text are
        /// doubled, so a name containing an apostrophe stays inside its literal. The bidder fields
        /// call Replace directly, so each of them must be non-null; the new-owner fields pass
        /// through NullSafeTrim first. DepositPaymentBreakdown stores the item's ToXML output.
        /// </summary>
        public void UpdateCaseAuctionDateStatuses(List<CaseAuctionDate> cads)
        {
            string sql= "";
            foreach (var item in cads)
            {
                sql = sql + string.Format(@"update CaseAuctionDate set Status='POSTED',
                            BidderName='{0}',   
                            BidderAddress1='{1}',   
                            BidderAddress2='{2}',   
                            BidderCity='{3}',   
                            BidderState='{4}',   
                            BidderZip='{5}',   
                            BidderPhone='{6}',   

                            NewOwnerName='{7}',   
                            NewOwnerAddress1='{8}',   
                            NewOwnerAddress2='{9}',   
                            NewOwnerCity='{10}',   
                            NewOwnerState='{11}',   
                            NewOwnerZip='{12}',   
                            NewOwnerPhone='{13}',   

                            BidderBid='{14}',   
                            BidderDeposit={15},
                            DepositPaymentBreakdown='{16}',
                            NoBids=0,   
                            PaymentTypeId={17}
                         where id ={18} ", item.BidderName.Replace("'", "''"), item.BidderAddress1.Replace("'", "''"), item.BidderAddress2.Replace("'", "''"), item.BidderCity.Replace("'", "''"), item.BidderState.Replace("'", "''"), item.BidderZip.Replace("'", "''"), item.BidderPhone.Replace("'", "''"), item.NewOwnerName.NullSafeTrim().Replace("'", "''"), item.NewOwnerAddress1.NullSafeTrim().Replace("'", "''"), item.NewOwnerAddress2.NullSafeTrim().Replace("'", "''"), item.NewOwnerCity.NullSafeTrim().Replace("'", "''"), item.NewOwnerState.NullSafeTrim().Replace("'", "''"), item.NewOwnerZip.NullSafeTrim().Replace("'", "''"), item.NewOwnerPhone.NullSafeTrim().Replace("'", "''"), item.BidderBid.GetValueOrDefault(), item.BidderDeposit.GetValueOrDefault(), item.ToXML().Replace("'", "''"), item.PaymentTypeId.GetValueOrDefault(), item.Id) + "\n\r";
            }

            _dbContext.ExecuteSQL(sql);
        }

        /// <summary>
        /// Builds one batch that stores each case's surplus, each case check request's status, and
        /// the CR amounts of every disbursement flagged Dirty. Clean disbursements produce no
        /// statement, and a null status is stored as an empty string.
        /// </summary>
        public void SaveCaseDataDuringPosting(CheckRequestPostParms entity)
        {
            string sql = @"";
            foreach (var item in entity.Cases)
            {
                sql = sql + @"update [case] set surplus=" + item.Surplus + ", modifydate=getdate() where id=" + item.Id + "\n\r";
            }
            foreach (var item in entity.CaseCheckRequests)
            {
                sql = sql + @"update casecheckrequest set status='" + (item.Status ?? "").Replace("'", "''") + "', modifydate=getdate() where id=" + item.Id + "\n\r";
            }
            foreach (var c in entity.Cases)
            {
                foreach (var fee in c.CaseFees)
                {
                    foreach (var disbursment in fee.CaseFeeDisbursements)
                    {
                        if (disbursment.Dirty)
                        {
                            sql = sql + @"update casefeedisbursement set amountpaidcr=" + disbursment.AmountPaidCR + ", AmountOutstandingCR=" + disbursment.AmountOutstandingCR + ", modifydate=getdate() where id=" + disbursment.Id + "\n\r";
                        }
                    }
                }
            }
            // The whole batch goes in one ExecuteSQL call; with no cases and no links the string
            // stays empty.
            _dbContext.ExecuteSQL(sql);
        }

        /// <summary>
        /// Receipt posting version: writes surplus and, for Dirty disbursements, AmountPaid and
        /// AmountOutstanding instead of the CR columns. It updates no link statuses.
        /// </summary>
        public void SaveCaseDataDuringPosting(ReceiptPostParams entity)
        {
            string sql = @"";
            foreach (var item in entity.Cases)
            {
                sql = sql + @"update [case] set surplus=" + item.Surplus + ", modifydate=getdate() where id=" + item.Id + "\n\r";
            }

            foreach (var c in entity.Cases)
            {
                foreach (var fee in c.CaseFees)
                {
                    foreach (var disbursment in fee.CaseFeeDisbursements)
                    {
                        if (disbursment.Dirty)
                        {
                            sql = sql + @"update casefeedisbursement set amountpaid=" + disbursment.AmountPaid + ", AmountOutstanding=" + disbursment.AmountOutstanding + ", modifydate=getdate() where id=" + disbursment.Id + "\n\r";
                        }
                    }
                }
            }

            _dbContext.ExecuteSQL(sql);
        }

        /// <summary>
        /// Builds one query over check request queues with their approvals loaded eagerly, adding a
        /// Where for each filter value supplied. All conditions are combined with AND, and the
        /// database runs the query only at ToList.
        /// </summary>
        public List<CheckRequestQueue> SearchCheckRequestQueues(CheckRequestQueueSearchFilter filter)
        {
            IQueryable<CheckRequestQueue> qr = _dbContext.CheckRequestQueues.Include("CheckRequestQueueApprovals");

            if (!string.IsNullOrEmpty(filter.CheckName))
            {
                qr = qr.Where(x => x.CheckName.Contains(filter.CheckName));
            }

            // Only one of these four branches can match a given value; any other ApproveType value
            // leaves approval state unfiltered.
            if (filter.ApproveType == ApproveType.Approved)
            {
                qr = qr.Where(x => x.Approved.HasValue && x.Approved.Value);
            }
            if (filter.ApproveType == ApproveType.Denied)
            {
                qr = qr.Where(x => x.Denied.HasValue && x.Denied.Value);
            }
            if (filter.ApproveType == ApproveType.Void)
            {
                qr = qr.Where(x => (x.VoidDate.HasValue));
            }
            if (filter.ApproveType == ApproveType.Active)
            {
                // Active means not voided and neither approved nor denied, with a null Approved or
                // Denied counting as false.
                qr = qr.Where(x => x.VoidDate == null
                                   && (x.Approved.HasValue == false || (x.Approved.HasValue && x.Approved.Value == false))
                                   && (x.Denied.HasValue == false || (x.Denied.HasValue && x.Denied.Value == false)));
            }
            
            if (!string.IsNullOrEmpty(filter.CaseNumber))
            {
                qr = qr.Where(x => x.CaseNumber.Contains(filter.CaseNumber));
            }
            // Type and number filters of zero or below are ignored rather than matched.
            if (filter.CheckRequestTypeId > 0)
            {
                qr = qr.Where(x => x.CheckRequestTypeId.HasValue && x.CheckRequestTypeId.Value == filter.CheckRequestTypeId);
            }
            if (filter.CheckRequestNumber > 0)
            {
                qr = qr.Where(x => x.CheckRequestNumber.HasValue && x.CheckRequestNumber.Value == filter.CheckRequestNumber);
            }

            // TruncateTime drops the time part in the database, so a row posted late on the end
            // day still passes the inclusive <= test.
            if (filter.PostDateStart != null)
            {
                qr = qr.Where(x => DbFunctions.TruncateTime(x.PostDate) >= filter.PostDateStart);
            }

            if (filter.PostDateEnd != null)
            {
                qr = qr.Where(x => DbFunctions.TruncateTime(x.PostDate)  <= filter.PostDateEnd);
            }

            if (filter.CreateDateStart != null)
            {
                qr = qr.Where(x => DbFunctions.TruncateTime(x.CreateDate ) >= filter.CreateDateStart);
            }

            if (filter.CreateDateEnd != null)
            {
                qr = qr.Where(x => DbFunctions.TruncateTime(x.CreateDate)  <= filter.CreateDateEnd);
            }

            if (filter.ExportDateStart != null)
            {
                qr = qr.Where(x => DbFunctions.TruncateTime(x.ExportDate) >= filter.ExportDateStart);
            }

            if (filter.ExportDateEnd != null)
            {
                qr = qr.Where(x => DbFunctions.TruncateTime(x.ExportDate) <= filter.ExportDateEnd);
            }

            if (filter.VoidDateStart != null)
            {
                qr = qr.Where(x => DbFunctions.TruncateTime(x.VoidDate) >= filter.VoidDateStart);
            }

            if (filter.VoidDateEnd != null)
            {
                qr = qr.Where(x => DbFunctions.TruncateTime(x.VoidDate) <= filter.VoidDateEnd);
            }

            // Amount bounds apply only when above zero, so a bound of 0 means no bound. Once a
            // bound applies, rows with a null Amount are excluded.
            if (filter.CheckAmountFrom.GetValueOrDefault() > 0)
            {
                qr = qr.Where(x => x.Amount.HasValue && x.Amount.Value >= filter.CheckAmountFrom.Value);
            }

            if (filter.CheckAmountTo.GetValueOrDefault() > 0)
            {
                qr = qr.Where(x => x.Amount.HasValue && x.Amount.Value <= filter.CheckAmountTo.Value);
            }

            if (!filter.CheckNumber.IsEmpty())
            {
                qr = qr.Where(x => x.CheckNumber == filter.CheckNumber);
            }

            // Address fields need an exact match, unlike CheckName and CaseNumber, which match
            // substrings.
            if (!string.IsNullOrEmpty(filter.Address1))
            {
                qr = qr.Where(x => x.Address1 == filter.Address1);
            }

            if (!string.IsNullOrEmpty(filter.Address2))
            {
                qr = qr.Where(x => x.Address2 == filter.Address2);
            }

            if (!string.IsNullOrEmpty(filter.City))
            {
                qr = qr.Where(x => x.City == filter.City);
            }

            if (!string.IsNullOrEmpty(filter.State))
            {
                qr = qr.Where(x => x.State == filter.State);
            }

            if (!string.IsNullOrEmpty(filter.Zip))
            {
                qr = qr.Where(x => x.Zip == filter.Zip);
            }




            return qr.ToList();
        }

        /// <summary>
        /// Saves only the task's due date: a null or DateTime.MinValue TaskDate clears the column,
        /// and any other value is written as quoted text.
        /// </summary>
        public void SetDueDateTask(TaskSearchResult task)
        {
            string sql;
            
            if (task.TaskDate.GetValueOrDefault() == DateTime.MinValue)
            {
                sql = string.Format(@"update [task] set TaskDate = null  where id = {0}", task.TaskId);
            }
            else
            {
                sql = string.Format(@"update [task] set TaskDate = '{0}'  where id = {1}", task.TaskDate.GetValueOrDefault(), task.TaskId);
            }
            _dbContext.ExecuteSQL(sql);
        }

        /// <summary>
        /// When Completed is true, the completion date and user are stamped, with null values
        /// becoming DateTime.MinValue and 0 through GetValueOrDefault. When it is false or null,
        /// completion and both stamps are cleared.
        /// </summary>
        public void CompleteTask(TaskSearchResult task)
        {
            string sql;
            if (task.Completed.GetValueOrDefault())
            {
                sql = string.Format(@"update [task] set completed=1,
                       CompletedByDate = '{0}', CompletedByUserId={1} where id = {2}", task.CompletedByDate.GetValueOrDefault(), task.CompletedByUserId.GetValueOrDefault(), task.TaskId);
            }
            else
            {
                sql = string.Format(@"update [task] set completed=0,
                       CompletedByDate = null, CompletedByUserId=null where id = {0}", task.TaskId);
            }
            _dbContext.ExecuteSQL(sql);
        }
        /// <summary>
        /// Returns the ids among caseIds whose parties share a PartyLookupId with a party on case
        /// caseId whose party type has ProgramControl equal to partytype. distinct keeps each case
        /// id once even when several of its parties match.
        /// </summary>
        public List<long> GetCaseIdsWithPartyType(string caseId, string[] caseIds, string partytype)
        {
            string sql = string.Format(@"

                        select distinct c.Id

                        from [case] c with (nolock)

                        where id in ({0})
                          and exists(select id 
                                     from party p with(nolock) 
			                         where p.caseid=c.id 
			                           and p.PartyLookupId in(select PartyLookupId from party where PartyTypeId=(select id from PartyType where ProgramControl=@p0) and  CaseId=@p1)
			                         )

                        ", ToIdList(caseIds));

            // partytype and caseId are bound in that order to @p0 and @p1, so their positions must
            // match the placeholders. A null caseId is sent as an empty string.
            var qr = _dbContext.DataBase.SqlQuery<long>(sql, partytype.NullSafeTrimToLower() ?? "", caseId ?? "");
            return qr.ToList<long>();

        }

        /// <summary>
        /// Turns split id strings into a comma list for IN clauses. Blank pieces are dropped, and
        /// each remaining piece is trimmed and parsed as a long: " 12, ,7" split on commas gives
        /// "12,7". A non-numeric piece throws FormatException, and an all-blank input gives an
        /// empty string.
        /// </summary>
        private static string ToIdList(IEnumerable<string> ids)
        {
            return string.Join(",", ids
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(s => long.Parse(s.Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }

    }
}
