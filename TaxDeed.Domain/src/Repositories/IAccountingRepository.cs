using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Accounting queries and posting operations spanning receipts, check requests, closeouts,
    /// auctions and mail.
    /// </summary>
    public interface IAccountingRepository
    {
        List<CloseOutItem> GetCloseOutId(Int64 cashierId, DateTime date);
        List<CloseOut> GetCloseOuts(DateTime date);
        List<CloseOutPayment> GetCloseOutPayments(CloseOut closeout);
        void Init(Int64 loggedinUserId);
        /// <summary>
        /// Looks up the GL entry for one fee and payment on a given closeout date.
        /// </summary>
        ReceiptGL GetDayShortGL(Int64 feeId, Int64 paymentId, DateTime closeoutDate);

        ObservableCollection<ReceiptGL> GetCheckRequestGLs(Int64 checkRequestId);
        /// <summary>
        /// True when the check request also covers cases other than the given one.
        /// </summary>
        Boolean OtherCasesExistOnCheckRequest(Int64 checkrequestId, Int64 caseId);
        List<AccountingLink> GetUnProcessedAccountingLinks();
        List<CaseCheckRequest> GetCaseCheckRequestsByCheckRequest(Int64 checkrequestId);
        Int64 GetCheckRequestIdByCheckRequestNumber(Int64 checkRequestNumber);
        /// <summary>
        /// Either end of the date range may be null.
        /// </summary>
        List<CheckRequest> GetCheckRequestHistory(Nullable<DateTime> start, Nullable<DateTime> end, Boolean IncludeCaseNumbers);
        List<Int64> GetCheckRequestIdsByBatchId(Int64 batchId);
        /// <summary>
        /// True when the receipt also covers cases other than the given one.
        /// </summary>
        Boolean OtherCasesExistOnReceipt(Int64 receiptId, Int64 caseId);
        List<CaseReceipt> GetCaseReceiptsByReceipt(Int64 receiptId);
        Int64 GetReceiptIdByReceiptNumber(Int64 receiptNumber);
        /// <summary>
        /// Either end of the date range may be null.
        /// </summary>
        List<Receipt> GetReceiptHistory(Nullable<DateTime> start, Nullable<DateTime> end, Boolean IncludeCaseNumbers);
       
        List<CaseAuctionDate> GetCasesForAuction(Int64 auctionDateId);
        List<Int64> GetSheriffsForAucton(Int64 auctionDateId);
        List<Int64> GetCasesForAucton(Int64 auctionDateId, Int64 sheriffId);
        /// <summary>
        /// Applies a new auction date; each advertising date may be null.
        /// </summary>
        void UpdateAuctionDate(AuctionDate auctionDate,
            DateTime newAuctionDate,
            Nullable<DateTime> newAdvertisingDate1,
            Nullable<DateTime> newAdvertisingDate2,
            Nullable<DateTime> newAdvertisingDate3,
            Nullable<DateTime> newAdvertisingDate4);

        ObservableCollection<MailNumber> GetMailNumbers(Int64 partyAddressId);

        /// <summary>
        /// caseIds is only for ones selected on grid
        /// if caseIds is an empty string returns no records
        /// if caseIds is null returns all recods
        /// </summary>
        /// <param name="caseIds"></param>
        /// <returns></returns>
        List<PartyAddress> GetPartyAddresses(String caseIds);

        /// <summary>
        /// parames "caseIds" is only for ones selected on grid
        /// if caseIds is an empty string returns no records
        /// if caseIds is null returns all recods
        /// This one is the "Any Mail" option doesn't filter by only payees with AddressCorrectionTypeId of 2
        /// </summary>
        /// <param name="caseIds"></param>
        /// <returns></returns>
        List<PartyAddress> GetAnyMailPartyAddresses(String caseIds);
        /// <summary>
        /// Overloaded for check-request and receipt posting parameters.
        /// </summary>
        void SaveCaseDataDuringPosting(CheckRequestPostParms entity);
        void SaveCaseDataDuringPosting(ReceiptPostParams entity);

        /// <summary>
        /// if entity.CaseId is set only search with that caseid
        /// </summary>
        List<CheckRequestQueue> SearchCheckRequestQueues(CheckRequestQueueSearchFilter filter);

        /// <summary>
        /// Overloaded for check-request and receipt posting parameters.
        /// </summary>
        void SaveCaseSurplusDataDuringPosting(CheckRequestPostParms entity);
        void SaveCaseSurplusDataDuringPosting(ReceiptPostParams entity);
        void UpdateCaseAuctionDateStatuses(List<CaseAuctionDate> cads);
        void CompleteTask(TaskSearchResult task);
        void SetDueDateTask(TaskSearchResult task);
        ObservableCollection<AccountingLink> GetCheckRequestAccountingLinks(Int64 checkRequestId);
        void UpdateOnLineAuctionStatus(Case caseItem);
        /// <summary>
        /// Takes a single case id, an array of case ids and a party type name.
        /// </summary>
        List<Int64> GetCaseIdsWithPartyType(string caseId, string[] caseIds, string partytype);
    }
}
