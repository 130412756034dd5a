/*
 * Creates, posts, voids and un-voids check requests that pay out a case's fees, each
 * auto-disbursed request being tagged with the receipt id that triggered it.
 * AutoDisburseCheckRequests walks the active check request types in Sequence order and, for each
 * auto-disburse type, keeps building one request at a time while
 * DoesCheckRequestTypeHaveFeesToDisburse finds a matching fee. Each new request gets payee details
 * from a SetPartyOnCasesForCheckRequest overload and its fee lines and amount from
 * UpdateCheckRequestPaidByFeeLink, then goes to ProcessCheckRequest with a Post operation.
 * VoidAutoDisburseCheckRequests and UnVoidAutoDisburseCheckRequests find the requests tagged with
 * a receipt, send each back through ProcessCheckRequest with a Void or UnVoid operation, then
 * recompute and save the case's surplus amounts once. When the case's UseFastAutoDisburseCall is
 * set, per-request case saves are skipped and the new case check request row is saved directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using System.Transactions;

namespace TaxDeed.Application.Custom
{
    public partial class CaseManagementService : ICaseManagementService
    {

        /// <summary>
        /// Fills the payee fields from the case party whose Id equals partyID. If no party on the
        /// case has that id, including when partyID is 0, the payee fields are blanked and both
        /// party ids set to 0. The overpayment path uses this overload with the party taken from
        /// the receipt.
        /// </summary>
        private void SetPartyOnCasesForCheckRequest(CaseCheckRequest SelectedCaseCheckRequest, long partyID)
        {
            //get the party on the case
            Party crParty = SelectedCaseCheckRequest.CaseObject.Parties.FirstOrDefault(t => t.Id == partyID);
            if (crParty != null)
            {
                SelectedCaseCheckRequest.PartyId = crParty.Id;
                // Name, care-of and address parts are stored trimmed and in upper case.
                SelectedCaseCheckRequest.CheckRequest.ReceiptName = crParty.PartyName.NullSafeTrim().ToUpper();
                SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = crParty.CareOf.NullSafeTrim().ToUpper();
                // With the field-length setting on, both address lines are merged into Address1
                // and Address2 is emptied. For example "12 MAIN ST" and "APT 4" give "12 MAIN ST
                // APT 4", and the outer trim drops the joining space when the second line is
                // empty.
                if (EnforcePeopleSoftFields)
                {
                    SelectedCaseCheckRequest.CheckRequest.Address1 = (crParty.FirstAddress1.NullSafeTrim().ToUpper() + " " + crParty.FirstAddress2.NullSafeTrim().ToUpper()).NullSafeTrim();
                    SelectedCaseCheckRequest.CheckRequest.Address2 = "";
                }
                else
                {
                    SelectedCaseCheckRequest.CheckRequest.Address1 = crParty.FirstAddress1.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.Address2 = crParty.FirstAddress2.NullSafeTrim().ToUpper();
                }
                
                SelectedCaseCheckRequest.CheckRequest.City = crParty.FirstCity.NullSafeTrim().ToUpper();
                SelectedCaseCheckRequest.CheckRequest.State = crParty.FirstState.NullSafeTrim().ToUpper();
                SelectedCaseCheckRequest.CheckRequest.Zip = crParty.FirstZip.NullSafeTrim().ToUpper();
                SelectedCaseCheckRequest.CheckRequest.PartyLookupId = crParty.PartyLookupId.GetValueOrDefault();
                SelectedCaseCheckRequest.CheckRequest.PartyId = crParty.Id;
                //Apply sheriff id when appropirate.
                if (IsCheckRequestSheriffType(SelectedCaseCheckRequest.CheckRequest))
                {
                    // Only sheriff-type requests carry the party's SheriffId; every other type
                    // gets 0.
                    SelectedCaseCheckRequest.CheckRequest.SheriffId = crParty.SheriffId;
                }
                else
                {
                    SelectedCaseCheckRequest.CheckRequest.SheriffId = 0;
                }

            }
            else
            {
                // No matching party: every payee field is reset so nothing from a previously
                // chosen party stays on the request.
                SelectedCaseCheckRequest.PartyId = 0;
                SelectedCaseCheckRequest.CheckRequest.ReceiptName = "";
                SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = "";
                SelectedCaseCheckRequest.CheckRequest.Address1 = "";
                SelectedCaseCheckRequest.CheckRequest.Address2 = "";
                SelectedCaseCheckRequest.CheckRequest.City = "";
                SelectedCaseCheckRequest.CheckRequest.State = "";
                SelectedCaseCheckRequest.CheckRequest.Zip = "";
                SelectedCaseCheckRequest.CheckRequest.PartyLookupId = 0;
                SelectedCaseCheckRequest.CheckRequest.PartyId = 0;
                SelectedCaseCheckRequest.CheckRequest.SheriffId = 0;
            }
        }

        /// <summary>
        /// Reads the setting on every access, so a changed value applies to the next request
        /// filled.
        /// </summary>
        public bool EnforcePeopleSoftFields { get { return Setting.EnforcePeopleSoftFieldLengths; } }

        /// <summary>
        /// Chooses the payee from the party type mapped to the request's type. For a sheriff type
        /// it takes, in Parties order, the first party with SheriffId &gt; 0 that has no posted
        /// sheriff-type request on this case. For example, if A (sheriff 5) is already posted and B
        /// (sheriff 7) is not, B is chosen. Otherwise it takes the last party of the mapped type. A
        /// mapped id of 0 or less blanks the payee fields.
        /// </summary>
        private void SetPartyOnCasesForCheckRequest(CaseCheckRequest SelectedCaseCheckRequest)
        {
            //find the party type for the check request's type.
            long ptID = GetPartyTypeForCheckRequest(SelectedCaseCheckRequest.CheckRequest);
            if (ptID > 0)
            {
                Party crParty = null;
                if (IsCheckRequestSheriffType(SelectedCaseCheckRequest.CheckRequest))
                {
                    //get the party on the case
                    foreach (Party p in SelectedCaseCheckRequest.CaseObject.Parties.Where(t => t.SheriffId > 0))
                    {
                        // Set when this party already has a posted sheriff-type request on the
                        // case.
                        bool itemPartyIsPostedWithSheriffId = false;
                        foreach (CaseCheckRequest itemCCR in SelectedCaseCheckRequest.CaseObject.CaseCheckRequests)
                        {
                            // The PartyId > 0 test keeps a request with party id 0 from matching a
                            // party whose Id is also 0.
                            if (IsCheckRequestSheriffType(itemCCR.CheckRequest) &&
                                itemCCR.CheckRequest.IsPosted() &&
                                itemCCR.PartyId == p.Id &&
                                (itemCCR.PartyId.GetValueOrDefault() > 0))
                            {
                                itemPartyIsPostedWithSheriffId = true;
                                break;
                            }
                        }
                        if (!itemPartyIsPostedWithSheriffId)
                        {
                            crParty = p;
                        }
                        // Stops at the first sheriff party without a posted request. Parties
                        // already posted leave crParty null and the loop moves on.
                        if (crParty != null)
                        {
                            break;
                        }
                    }
                    if (crParty == null)
                    {
                        // Fallback when every sheriff party is already posted or none has a
                        // SheriffId: the last party of the mapped type, even if it already has a
                        // posted request.
                        crParty = SelectedCaseCheckRequest.CaseObject.Parties.LastOrDefault(t => t.PartyTypeId == ptID);
                    }
                }
                else
                {
                    // When several parties share the type, the last one in the Parties collection
                    // wins.
                    crParty = SelectedCaseCheckRequest.CaseObject.Parties.LastOrDefault(t => t.PartyTypeId == ptID);
                }
                
                // Same field copying as the id-based overload above.
                if (crParty != null)
                {
                    SelectedCaseCheckRequest.PartyId = crParty.Id;
                    SelectedCaseCheckRequest.CheckRequest.ReceiptName = crParty.PartyName.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = crParty.CareOf.NullSafeTrim().ToUpper();
                    if (EnforcePeopleSoftFields)
                    {
                        SelectedCaseCheckRequest.CheckRequest.Address1 = (crParty.FirstAddress1.NullSafeTrim().ToUpper() + " " + crParty.FirstAddress2.NullSafeTrim().ToUpper()).NullSafeTrim();
                        SelectedCaseCheckRequest.CheckRequest.Address2 = "";
                    }
                    else
                    {
                        SelectedCaseCheckRequest.CheckRequest.Address1 = crParty.FirstAddress1.NullSafeTrim().ToUpper();
                        SelectedCaseCheckRequest.CheckRequest.Address2 = crParty.FirstAddress2.NullSafeTrim().ToUpper();
                    }

                    SelectedCaseCheckRequest.CheckRequest.City = crParty.FirstCity.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.State = crParty.FirstState.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.Zip = crParty.FirstZip.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.PartyLookupId = crParty.PartyLookupId.GetValueOrDefault();
                    SelectedCaseCheckRequest.CheckRequest.PartyId = crParty.Id;
                    //Apply sheriff id when appropirate.
                    if (IsCheckRequestSheriffType(SelectedCaseCheckRequest.CheckRequest))
                    {
                        SelectedCaseCheckRequest.CheckRequest.SheriffId = crParty.SheriffId;
                    }
                    else
                    {
                        SelectedCaseCheckRequest.CheckRequest.SheriffId = 0;
                    }

                }
                else
                {
                    SelectedCaseCheckRequest.PartyId = 0;
                    SelectedCaseCheckRequest.CheckRequest.ReceiptName = "";
                    SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = "";
                    SelectedCaseCheckRequest.CheckRequest.Address1 = "";
                    SelectedCaseCheckRequest.CheckRequest.Address2 = "";
                    SelectedCaseCheckRequest.CheckRequest.City = "";
                    SelectedCaseCheckRequest.CheckRequest.State = "";
                    SelectedCaseCheckRequest.CheckRequest.Zip = "";
                    SelectedCaseCheckRequest.CheckRequest.PartyLookupId = 0;
                    SelectedCaseCheckRequest.CheckRequest.PartyId = 0;
                    SelectedCaseCheckRequest.CheckRequest.SheriffId = 0;
                }
            }
            else
            {
                // The request's type has no party type mapped, so the payee is left empty.
                SelectedCaseCheckRequest.PartyId = 0;
                SelectedCaseCheckRequest.CheckRequest.ReceiptName = "";
                SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = "";
                SelectedCaseCheckRequest.CheckRequest.Address1 = "";
                SelectedCaseCheckRequest.CheckRequest.Address2 = "";
                SelectedCaseCheckRequest.CheckRequest.City = "";
                SelectedCaseCheckRequest.CheckRequest.State = "";
                SelectedCaseCheckRequest.CheckRequest.Zip = "";
                SelectedCaseCheckRequest.CheckRequest.PartyLookupId = 0;
                SelectedCaseCheckRequest.CheckRequest.PartyId = 0;
                SelectedCaseCheckRequest.CheckRequest.SheriffId = 0;
            }

        }

        /// <summary>
        /// Reverses voids for requests auto-disbursed from receiptId. Only requests that are
        /// currently voided are touched. Each one is rebuilt into posting params and sent through
        /// ProcessCheckRequest with an UnVoid operation.
        /// </summary>
        public void UnVoidAutoDisburseCheckRequests(Case caseItem, long receiptId, PostDateOverride postDateOverride)
        {
            bool caseWasChanged = false;
            foreach (var crp in caseItem.CaseCheckRequests)
            {
                // A request with no auto-disburse receipt reads as 0 and matches only when
                // receiptId is 0.
                if (crp.CheckRequest.AutoDisburseReceiptID.GetValueOrDefault() == receiptId)
                {
                    if (crp.CheckRequest.IsVoided())
                    {
                        //Apply the CheckRequestPostingParams
                        CheckRequestPostParms itemStopCheck = GetCheckRequestEntity(caseItem, crp);
                        CheckRequestQueue itemCRQ = null;
                        //Check whether the check request is in the queue.
                        if (crp.CheckRequest.CheckRequestQueues.Count > 0)
                        {
                            var queueinfo = crp.CheckRequest.CheckRequestQueues.LastOrDefault();
                            if (Setting.AllowReviseAndVoidingItemsInApprovalQueue)
                            {
                                // Loads the newest queue entry from the repository; UpdateDBCopy
                                // runs before IsApprovedAndValid is read below.
                                itemCRQ = _checkRequestQueueRepository.ById(queueinfo.Id);
                                itemCRQ.UpdateDBCopy();
                            }

                            // itemCRQ stays null when the setting is off, so QueueItemAction keeps
                            // whatever GetCheckRequestEntity set.
                            if (itemCRQ != null && !itemCRQ.IsApprovedAndValid)
                            {
                                itemStopCheck.QueueItemAction = QItemAction.MoveOut;
                            }
                        }
                        // In fast mode ProcessCheckRequest skips case saves; the surplus save
                        // after the loop still runs.
                        if (caseItem.UseFastAutoDisburseCall)
                        {
                            itemStopCheck.SkipCaseSaves = true;
                        }
                        itemStopCheck.GLOperation = CheckRequestGLOperation.UnVoid;
                        itemStopCheck.PostDateOverride = postDateOverride;

                        //We do a check adjustment here.
                        ProcessCheckRequest(itemStopCheck, false);
                        caseWasChanged = true;
                    }
                }
            }
            //update the case's counters when the above code had records to process for posting
            if (caseWasChanged)
            {

                // Surplus amounts are recomputed and saved once per call, after all matching
                // requests are processed. The save takes a one-case collection inside fresh
                // posting params. If no request matched, nothing is saved.
                UpdateSurplusAmounts(caseItem);
                CheckRequestPostParms crappm = new CheckRequestPostParms();
                ObservableCollection<Case> Cases = new ObservableCollection<Case>();
                Cases.Add(caseItem);
                crappm.Cases = Cases;
                this._accountingRepository.SaveCaseSurplusDataDuringPosting(crappm);
            }
        }

        /// <summary>
        /// Same flow as UnVoidAutoDisburseCheckRequests, but it selects posted requests tagged with
        /// receiptId and sends them with a Void operation.
        /// </summary>
        public void VoidAutoDisburseCheckRequests(Case caseItem, long receiptId, PostDateOverride postDateOverride)
        {
            bool caseWasChanged = false;
            foreach (var crp in caseItem.CaseCheckRequests)
            {
                if (crp.CheckRequest.AutoDisburseReceiptID.GetValueOrDefault() == receiptId)
                {
                    if (crp.CheckRequest.IsPosted())
                    {
                        CheckRequestQueue itemCRQ = null;
                        //Apply the CheckRequestPostingParams
                        CheckRequestPostParms itemStopCheck = GetCheckRequestEntity(caseItem, crp);

                        //Check whether the check request is in the queue.
                        if (crp.CheckRequest.CheckRequestQueues.Count > 0)
                        {
                            var queueinfo = crp.CheckRequest.CheckRequestQueues.LastOrDefault();
                            if (Setting.AllowReviseAndVoidingItemsInApprovalQueue)
                            {
                                itemCRQ = _checkRequestQueueRepository.ById(queueinfo.Id);
                                itemCRQ.UpdateDBCopy();
                            }

                            if (itemCRQ != null && !itemCRQ.IsApprovedAndValid)
                            {
                                // An unapproved queue item is moved in and out of the queue here,
                                // where the un-void path only moves it out.
                                itemStopCheck.QueueItemAction = QItemAction.MoveInAndOut;
                            }
                        }
                        if (caseItem.UseFastAutoDisburseCall)
                        {
                            itemStopCheck.SkipCaseSaves = true;
                        }

                        itemStopCheck.GLOperation = CheckRequestGLOperation.Void;
                        itemStopCheck.PostDateOverride = postDateOverride;

                        ProcessCheckRequest(itemStopCheck, false);
                        caseWasChanged = true;
                    }
                }
            }
            //update the case's counters when the above code had records to process for posting
            if (caseWasChanged)
            {

                // Recompute and save surplus once, only when at least one request was voided.
                UpdateSurplusAmounts(caseItem);
                CheckRequestPostParms crappm = new CheckRequestPostParms();
                ObservableCollection<Case> Cases = new ObservableCollection<Case>();
                Cases.Add(caseItem);
                crappm.Cases = Cases;
                this._accountingRepository.SaveCaseSurplusDataDuringPosting(crappm);
            }

        }

        /// <summary>
        /// Types are filtered to Active and ordered by Sequence, with null counting as 0. The inner
        /// loop ends only once posting leaves no matching fee that
        /// DoesCheckRequestTypeHaveFeesToDisburse accepts, so each posted request has to use up the
        /// fees it matched.
        /// </summary>
        public void AutoDisburseCheckRequests(Case caseItem, long receiptId, PostDateOverride postDateOverride)
        {
            foreach (var itemType in _checkRequestTypeRepository.GetAll().Where(t => t.Active.GetValueOrDefault()).OrderBy(t => t.Sequence.GetValueOrDefault()))
            {
                if (itemType.AutoDisburse.GetValueOrDefault())
                {
                    while (DoesCheckRequestTypeHaveFeesToDisburse(itemType, caseItem))
                    {
                        AutoDisburseSingleCheckRequest(caseItem, receiptId, postDateOverride, itemType);
                    }
                }
            }

        }

        /// <summary>
        /// Builds one request for the given type, fills it and posts it.
        /// </summary>
        private void AutoDisburseSingleCheckRequest(Case caseItem, long receiptId, PostDateOverride postDateOverride, CheckRequestType checkRequestType)
        {
            //Create an ad-hoc CheckRequest.
            CaseCheckRequest crp = CreateCheckRequest(caseItem);

            //create a combined date concept.
            if (postDateOverride.Overriden)
            {
                // An overridden post date also becomes the request date.
                crp.CheckRequest.RequestDate = postDateOverride.PostDate;
            }

            crp.CheckRequest.CheckRequestTypeId = checkRequestType.Id;

            // The receipt tag is what the void and un-void methods later match on.
            crp.CheckRequest.AutoDisburseReceiptID = receiptId;

            //Apply details not part of default CheckRequest type
            CheckRequestPostParms entityforCR;
            // Overpayment requests pay the party linked to this receipt on the case. With no
            // CaseReceipt for the receipt, or no party on it, ptID stays 0 and the payee fields
            // are cleared.
            if (IsCheckRequestOverpaymentType(crp.CheckRequest))
            {
                long ptID = 0;
                //query the receipt associations entered.
                CaseReceipt itemCR = caseItem.CaseReceipts.FirstOrDefault(t => t.ReceiptId.GetValueOrDefault() == receiptId);
                if (itemCR != null)
                {
                    ptID = itemCR.PartyId.GetValueOrDefault();
                }


                SetPartyOnCasesForCheckRequest(crp, ptID);
            }
            else
            {
                SetPartyOnCasesForCheckRequest(crp);
            }

            //Check request's amount is updated here too.
            UpdateCheckRequestPaidByFeeLink(caseItem, crp, true, false);
            // The call above rebuilds crp's fee lines and crp.Amount from paid fees, still
            // honouring the type's own flag. The total is then copied onto the CheckRequest.
            crp.CheckRequest.Amount = crp.Amount;

            // Fast mode stores the case link row right away: Add when it has no Id yet, otherwise
            // Modify, then save the unit of work before posting with case saves skipped.
            if (caseItem.UseFastAutoDisburseCall)
            {
                crp.CaseId = caseItem.Id;

                if (crp.Id == 0)
                {
                    _caseCheckRequestRepository.Add(crp);
                }
                else
                {
                    _caseCheckRequestRepository.Modify(crp);
                }
                _caseCheckRequestRepository.UnitofWork.Save();
            }

            // Posting params are built after the fields above are set, so they reflect the chosen
            // payee and amount.
            entityforCR = GetCheckRequestEntity(caseItem, crp);
            if (caseItem.UseFastAutoDisburseCall)
            {
                entityforCR.SkipCaseSaves = true;
            }
            entityforCR.GLOperation = CheckRequestGLOperation.Post;
            entityforCR.PostDateOverride = postDateOverride;
            ProcessCheckRequest(entityforCR);
        }

        /// <summary>
        /// Creates at most one request per call for each active type whose ProgramControl is
        /// surplusclerkfee or surplusmailfee, in Sequence order. A type qualifies only if one of
        /// its fee links points to a fee flagged Surplus and the case still has a matching fee to
        /// disburse. This method doesn't set AutoDisburseReceiptID and doesn't use the fast-mode
        /// saves.
        /// </summary>
        public void AutoDisburseSurplusClerkFeeCheckRequests(Case caseItem, PostDateOverride postDateOverride)
        {
            //The system must ensure that the surplus clerk fee and the mail fee amounts were not disbursed by existing surplus claims
            //We need to check whether the case itself has surplus clerk fee or mail fee before creating them, so they are not disbursed multiple times

            foreach (var itemType in _checkRequestTypeRepository.GetAll().Where(t => ((t.ProgramControl.CompareValue() == "surplusclerkfee") || (t.ProgramControl.CompareValue() == "surplusmailfee")) && (t.Active.GetValueOrDefault())).OrderBy(t => t.Sequence.GetValueOrDefault()))
            {
                // True when any fee link with FeeId > 0 resolves in FeeCalculation.Fees to a fee
                // with Surplus set; unknown fee ids are skipped.
                bool hassurplusclerkfee = false;
                foreach (CheckRequestTypeFee crFee in itemType.CheckRequestTypeFees)
                {
                    if (crFee.FeeId.GetValueOrDefault() > 0)
                    {
                        Fee itemClerkFee = FeeCalculation.Fees.FirstOrDefault(t => t.Id == crFee.FeeId.GetValueOrDefault());
                        if (itemClerkFee != null)
                        {
                            if (itemClerkFee.Surplus.GetValueOrDefault())
                            {
                                hassurplusclerkfee = true;
                            }
                        }
                    }
                }
                // Both checks are required; a surplus-flagged type with nothing left on the case
                // creates no request.
                if ((hassurplusclerkfee) && (DoesCheckRequestTypeHaveFeesToDisburse(itemType, caseItem)))
                {
                    CaseCheckRequest crp = CreateCheckRequest(caseItem);

                    //create a combined date concept.
                    if (postDateOverride.Overriden)
                    {
                        crp.CheckRequest.RequestDate = postDateOverride.PostDate;
                    }

                    crp.CheckRequest.CheckRequestTypeId = itemType.Id;

                    SetPartyOnCasesForCheckRequest(crp);

                    //Check request's amount is updated here too.
                    UpdateCheckRequestPaidByFeeLink(caseItem, crp, true);

                    // Fees were filled by the call above with paidFeesOnly true; the request is
                    // then posted with the given date override.
                    CheckRequestPostParms entityforCR = GetCheckRequestEntity(caseItem, crp);
                    entityforCR.GLOperation = CheckRequestGLOperation.Post;
                    entityforCR.PostDateOverride = postDateOverride;
                    ProcessCheckRequest(entityforCR);
                }
            }
        }

        #region Custom CaseManagementService funcs
        /// <summary>
        /// Returns the ProgramControl compare value of the request's type. It returns "" for a null
        /// request, a type id of 0 or less, or a type id not found in the repository.
        /// </summary>
        private string GetCheckRequestType(CheckRequest checkRequest)
        {
            if (checkRequest == null || checkRequest.CheckRequestTypeId.GetValueOrDefault() <= 0)
            {
                return "";
            }
            var checkRequestType = _checkRequestTypeRepository.GetAll().FirstOrDefault(t => (t.Id == checkRequest.CheckRequestTypeId.GetValueOrDefault()));

            if (checkRequestType == null || checkRequestType.Id <= 0)
            {
                return "";
            }

            return checkRequestType.ProgramControl.CompareValue();
        }
        // This is sort of a 'compute Sheriff Sale Fees' function
        //V2.0 added a flag to see if we need only paid fees in the calculation
        public bool UpdateCheckRequestPaidByFeeLink(Case caseItem, CaseCheckRequest caseCheckRequest, bool paidFeesOnly = false, bool forceIgnorePaidFeesOnly = false)
        {
            // A request with no type id looks up id 0.
            var CheckRequestType = _checkRequestTypeRepository.ById(caseCheckRequest.CheckRequest.CheckRequestTypeId.GetValueOrDefault());
            //Clear prior fees
            caseCheckRequest.CaseCheckRequestFees.Clear();
            // Fee lines and amount are reset before the type check. A request whose type isn't
            // found therefore ends with no fees, amount 0 and an empty note, and the method
            // returns false.
            caseCheckRequest.Amount = 0;
            bool feesAdded = false;
            if (CheckRequestType == null)
            {
                caseCheckRequest.CheckRequest.Note = "";
                return false;
            }

            //Overlay with 'master' setting.
            if (CheckRequestType.IncludePaidFeesOnly.GetValueOrDefault() && !forceIgnorePaidFeesOnly)
            {
                // The type's IncludePaidFeesOnly flag overrides the caller unless
                // forceIgnorePaidFeesOnly is set. For example, caller false, type flag true and
                // force false give true; with force true the caller's value stands.
                paidFeesOnly = true;
            }

            // The note is rebuilt from the configured template, with stamp variables filled from
            // the case and the type.
            caseCheckRequest.CheckRequest.Note = Stamps.ReplaceStampVariables(Setting.CheckRequestNote, caseItem, null, null, null, Setting.Prefs, null, null, null, null, CheckRequestType, null);

            
            //Evaluate fees
            foreach (var req in CheckRequestType.CheckRequestTypeFees.Where(t => t.FeeId.GetValueOrDefault() > 0).OrderBy(t => t.Sequence))
            {
                // Fee links are applied in Sequence order, skipping links with no fee id. The
                // method returns true whenever the type exists, whether or not feesAdded was set.
                AddFeeToCheckRequest(caseItem, caseCheckRequest, CheckRequestType, req, paidFeesOnly, ref feesAdded);
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Returns true on the first case fee whose FeeId matches one of the type's fee links,
        /// whose AmountLeftToDisburseToCheckRequest(true) is above 0 and whose
        /// AmountLeftToDisburse(true) is exactly 0. For example, a linked fee with 50 and 0 gives
        /// true, while 50 and 10 does not.
        /// </summary>
        private bool DoesCheckRequestTypeHaveFeesToDisburse(CheckRequestType checkRequestType, Case caseItem)
        {
            foreach (CheckRequestTypeFee crf in checkRequestType.CheckRequestTypeFees)
            {
                foreach (CaseFee itemFee in caseItem.CaseFees)
                {
                    if (itemFee.AmountLeftToDisburseToCheckRequest(true) > 0)
                    {
                        if (itemFee.AmountLeftToDisburse(true) == 0)
                        {
                            if (itemFee.FeeId == crf.FeeId)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            // No fee link or case fee met all three conditions, including when either collection
            // is empty.
            return false;
        }
    }
}
