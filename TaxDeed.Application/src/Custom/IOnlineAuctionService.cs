/*
 * Declares the online-auction exchange: listing case ids to submit or receive, submitting cases,
 * and reading auction result, payment and deposit files. Each file kind has a Get method returning
 * a list and a Remove method taking one item of that list. Applying results, a payment or a
 * deposit to a case returns ReceiptPostParams, the type ICaseManagementService.ProcessReceipt
 * accepts.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using static TaxDeed.Domain.Entities.Setting;

namespace TaxDeed.Application.Custom
{
	public interface IOnlineAuctionService
	{
		void Init(long loggedinUserId, string serviceEndPoint);
		List<long> GetCasesToSubmit();
		List<long> GetCaseToReceive();
		Retriever Setting { get; }
		Case GetCaseAndReceiptsById(long Id);
		Case GetCaseAndReceiptsByCaseNumber(string caseNumber);
		Case CreateNewEscrowCase(string caseNumber);
		void SubmitCase(Case caseInfo);
		ReceiptPostParams UpdateCaseWithAuctionResults(Case caseInfo, CaseAuctionDate cad, CaseResult caseResult);
		ReceiptPostParams ApplyPaymentToCase(Case caseInfo, OnlineAuctionPaymentData caseResult);
		ReceiptPostParams ApplyDeposit(Case caseInfo, OnlineAuctionDeposit depositData);

		List<OnlineAuctionResultData> GetAuctionResults();
		List<OnlineAuctionPaymentData> GetPaymentFiles();
		List<OnlineAuctionDeposit> GetDepositFiles();

		void RemoveAuctionResultsFile(OnlineAuctionResultData data);
		void RemovePaymentFile(OnlineAuctionPaymentData data);
		void RemoveDepositFile(OnlineAuctionDeposit data);

		string GetAlerts();
		void HideAlerts();
		void LogInfoMessageIfNotExists(string message);
	}
}
