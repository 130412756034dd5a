/*
 * Declares the application layer's contract for case work. It covers creating cases, moving them
 * through actions and statuses, and handling fees, receipts and check requests. It also covers
 * auction scheduling, mail numbers, tasks, and a few parameterless CheckTo... members. Most
 * members take a Case and return void, so their effect lands on that Case or in storage rather
 * than in a return value. Lookups by number come in pairs: an Exists check returning bool and a
 * GetIdBy... returning long. Init is the only member that takes the logged-in user id and a
 * service endpoint.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;

namespace TaxDeed.Application.Custom
{


	public interface ICaseManagementService
	{
		void Init(long loggedinUserId, string serviceEndPoint);

		/// <summary>
		/// A case can be created without a number or with a caller-supplied one; the escrow and
		/// misc variants take a case number in every overload.
		/// </summary>
		Case CreateNewCase();
		Case CreateNewCase(string caseNumber);
		Case CreateNewEscrowCase(string caseNumber);

		Case CreateNewMiscCase(string caseNumber);
		/// <summary>
		/// Retriever resolves through the static import of Setting, so this is the
		/// Setting.Retriever type.
		/// </summary>
		Retriever Setting { get; }

		void Save(Case caseItem);

		/// <summary>
		/// The action can be given as an ActionHeader, an ActionProgramControls value or a plain
		/// string. removeOldFeeIfExists defaults to false in all three overloads, so callers must
		/// pass true explicitly.
		/// </summary>
		void PerformAction(Case caseItem, ActionHeader action, bool removeOldFeeIfExists = false);
		void PerformAction(Case caseItem, ActionProgramControls programControl, bool removeOldFeeIfExists = false);
		void PerformAction(Case caseItem, string programControl, bool removeOldFeeIfExists = false);

		/// <summary>
		/// Status can be given as a StatusProgramControl value or as a string;
		/// GetStatusByProgramControl returns the Status entity for such a value.
		/// </summary>
		void SetCaseStatus(Case caseItem, StatusProgramControl status);
		void SetCaseStatus(Case caseItem, string status);
		Status GetStatusByProgramControl(StatusProgramControl status);
		bool IsCaseRedeemed(Case caseItem);
		bool IsCaseLandsAvailable(Case caseItem);
		void HighBidChanged(Case caseItem);
		void SetHighBid(Case caseItem, decimal highBid);

		CheckRequestQueue GetCheckRequestQueue(long id);

		void AddDefaultFees(Case caseItem);
		void AddActiveFees(Case caseItem);
		void AddExistingFees(Case caseItem);
		void AutoSetAuctionDate(Case caseItem);
		void SetCaseInfo(Case caseItem);
		void SetStatusInfo(Case caseItem);
		void SetPartyInfo(Case caseItem);
		void SetLinkInfo(Case caseItem);
		/// <summary>
		/// AutoDisburse, VoidAutoDisburse and UnVoidAutoDisburse all take a receipt id and a
		/// PostDateOverride; this variant takes only the case and the override.
		/// </summary>
		void AutoDisburseSurplusClerkFeeCheckRequests(Case caseItem, PostDateOverride postDateOverride);
		void LoadReceipts(Case caseItem);

		CheckRequest CreateCheckRequest();
		/// <summary>
		/// The parameterless overload returns a bare CheckRequest, while the Case overloads return
		/// a CaseCheckRequest.
		/// </summary>
		CaseCheckRequest CreateCheckRequest(Case caseItem);
		CaseCheckRequest CreateCheckRequest(Case caseItem, CheckRequest checkRequest);
		/// <summary>
		/// Both flags default to false, and the bool return is the only result reported to the
		/// caller.
		/// </summary>
		bool UpdateCheckRequestPaidByFeeLink(Case caseItem, CaseCheckRequest caseCheckRequest, bool paidFeesOnly = false, bool forceIgnorePaidFeesOnly = false);

		void LoadCheckRequests(Case caseItem);
		CheckRequestPostParms GetFullLoadedCheckRequest(long id);
		bool CheckRequestExists(long checkrequestNumber);
		long GetCheckRequestIdByCheckRequestNumber(long checkrequestNumber);
		/// <summary>
		/// start and end are nullable, so either bound of the date range may be passed as null.
		/// </summary>
		List<CheckRequest> GetCheckRequestHistory(System.DateTime? start, System.DateTime? end, bool IncludeCaseNumbers);
		List<long> GetCheckRequestIdsByBatchId(long batchId);

		Case GetCaseAndReceiptsById(long id);
		void ProcessReceipt(ReceiptPostParams entity);
		void ProcessCheckRequest(CheckRequestPostParms entity);

		void AutoDisburseCheckRequests(Domain.Entities.Case caseItem, long receiptId, PostDateOverride postDateOverride);

		void VoidAutoDisburseCheckRequests(Domain.Entities.Case caseItem, long receiptId, PostDateOverride postDateOverride);

		void UnVoidAutoDisburseCheckRequests(Domain.Entities.Case caseItem, long receiptId, PostDateOverride postDateOverride);

		List<CaseAuctionDate> GetCasesForAuction(long auctionDateId);


		Receipt CreateReceipt();
		CaseReceipt CreateReceipt(Case caseItem);
		CaseReceipt CreateCaseReceipt(Case caseItem, Receipt receipt);
		bool AddFeesToCaseReceipt(CaseReceipt cr, Case caseItem, Receipt receipt);
		ReceiptPostParams GetFullLoadedReceipt(long id);
		bool ReceiptExists(long receiptNumber);
		long GetReceiptIdByReceiptNumber(long receiptNumber);
		List<Receipt> GetReceiptHistory(System.DateTime? start, System.DateTime? end, bool IncludeCaseNumbers);

		/// <summary>
		/// GetCasesIdsForAucton takes one sheriff id from this list together with the same auction
		/// date id, so cases can be gathered sheriff by sheriff.
		/// </summary>
		List<long> GetSheriffsForAucton(long auctionDateId);
		List<long> GetCasesIdsForAucton(long auctionDateId, long sheriffId);

		/// <summary>
		/// The mail-integration variant also takes a Report and returns the MailNumber it assigned;
		/// this one returns nothing and takes a surplusMail flag instead.
		/// </summary>
		void AssignMailNumber(PartyAddress pa, long auctionDateId, bool surplusMail);
		MailNumber AssignMailNumberForMailIntegration(PartyAddress pa, Report report, long auctionDateId);
		void LoadMailNumbers(PartyAddress pa);

		/// <summary>
		/// Case ids arrive as a single string rather than a collection.
		/// </summary>
		List<PartyAddress> GetPartyAddresses(string caseIds);
		List<PartyAddress> GetAnyMailPartyAddresses(string caseIds);

		/// <summary>
		/// The new auction date is required, while all four advertising dates are nullable.
		/// </summary>
		void UpdateAuctionDate(AuctionDate auctionDate, System.DateTime newAuctionDate, System.DateTime? newAdvertisingDate1, System.DateTime? newAdvertisingDate2, System.DateTime? newAdvertisingDate3, System.DateTime? newAdvertisingDate4);

		List<CheckRequestQueue> SearchCheckRequestQueues(CheckRequestQueueSearchFilter filter);
		/// <summary>
		/// Both take an ObservableCollection of TaskSearchResult, the same element type
		/// ISearchService.GetTaskSearchResults returns as a List.
		/// </summary>
		void CompleteCaseTasks(ObservableCollection<TaskSearchResult> tasks);
		void SetDueDatesOnCaseTasks(ObservableCollection<TaskSearchResult> tasks, System.DateTime? date);

		List<AccountingLink> GetUnProcessedAccountingLinks();
		void CheckToProcessAccountingLinks();

		void CheckToImportTaxCollectorCases();
		void CheckToDoMailIntegrationWork();

		string GetCaseIdsWithPartyType(string caseId, string[] caseIds, string partytype);
	}
}
