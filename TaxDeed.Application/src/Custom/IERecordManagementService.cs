/*
 * Declares the electronic-recording contract. A tax deed is submitted with direct and reverse
 * names and a document type. ERecord entries waiting to be submitted or received are listed, then
 * each is submitted or checked together with its Document and Case. GetDocumentById and
 * GetSimpleCaseById supply those two companions.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;

namespace TaxDeed.Application.Custom
{
	public interface IERecordManagementService
	{
		void Init(long loggedinUserId, string serviceEndPoint);

		void SubmitTaxDeed(Case caseItem, Document doc,
			string directNames, string reverseNames,
			string docType, long documentTypeID);

		List<ERecord> GetDocumentsToSubmit();
		List<ERecord> GetDocumentsToReceive();
        Document GetDocumentById(long Id);
		Case GetSimpleCaseById(long Id);
		void SubmitDocument(ERecord erecord, Document doc, Case caseInfo);
		void CheckToReceiveDocument(ERecord erecord, Document doc, Case caseInfo);

		Retriever Setting { get; }
	}
}
