/*
 * Assigns mail tracking numbers to party addresses and keeps a case's fees and status in step with
 * actions identified by program-control codes. AssignMailNumber draws the next value from a stored
 * sequence inside a transaction scope, retrying on failure, and saves a MailNumber carrying a
 * generated bar code. AssignMailNumberForMailIntegration instead builds a composite identifier and
 * a PDF file name. Statuses and actions are found by comparing their ProgramControl text with enum
 * names through CompareValue. PerformAction adds the fees listed in an action's details,
 * optionally after RemoveUnPaidFees drops unpaid ones, and bid, sale and mailing actions chain
 * into further fee changes.
 */
namespace TaxDeed.Application.Custom {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using TaxDeed.Domain.Entities;
    using TaxDeed.Domain.Repositories;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.TimeDelay;
    using System.Transactions;

    public partial class CaseManagementService : ICaseManagementService {
        #region Public Members

        ///<param name="pa">Party Address Object</param>
        ///<param name="surplusMail">True For A Surplus Mailing</param>
        public void AssignMailNumber(PartyAddress pa, long auctionDateId, bool surplusMail) {
            TraceLogging.LogInfo("AssignMailNumber");
            // Mail numbers are loaded lazily, so the duplicate check below also sees numbers
            // already persisted for this address.
            if(pa.MailNumbers == null){
                LoadMailNumbers(pa);
            }
            // Regular mailings are keyed by auction date, so a zero id is rejected here; surplus
            // mailings are keyed only by their flag and need no auction date.
            if(!surplusMail && auctionDateId == 0)
                throw new Exception("Auction Date Id Missing When Surplus is false");
            // An existing number ends the call without creating another. With surplusMail true,
            // any existing number with SurplusMailing true matches. Otherwise a number for the
            // same auction date matches, so each address gets at most one per auction.
            foreach(var mailNumber in pa.MailNumbers){
                if(surplusMail){
                    if(mailNumber.SurplusMailing ?? false)
                        return;
                }
                else {
                    if(mailNumber.AuctonDateId == auctionDateId)
                        return;
                }
            }


            // The scope has a 15-minute timeout. Any return or throw before Complete disposes it
            // uncompleted, so the sequence advance and the mail number insert are rolled back
            // together.
            using (var ts = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, new TimeSpan(0,15,0)))
            {
                //If Mail Type Is Not Certified Or Foreign No Need To Create A Mail Number

                if (!(pa.CertifiedMail ?? false)) {
                    // Only certified or foreign addresses get a number; an address with neither
                    // flag returns here. When both flags are set, the certified branch below takes
                    // precedence.
                    if(!(pa.ForeignAddress ?? false)){
                        return;
                    }                    
                }

                //Find Sequence Number By Mail Type
                List<SequenceNumber> sequeceNumbers = _sequenceNumberRepository.GetAll().ToList();
                SequenceNumber seqNumber = null;
                if(pa.CertifiedMail ?? false){
                    foreach (var item in sequeceNumbers)
                    {
                        // Codes are matched after trimming and lowercasing both sides, so stored
                        // codes in any casing match.
                        if(item.Code.NullSafeTrim().ToLower() == "CertifiedMailNumber".ToLower()){
                            seqNumber = item;
                            break;
                        }
                    }
                }
                else if(pa.ForeignAddress ?? false){
                    foreach (var item in sequeceNumbers)
                    {
                        if(item.Code.NullSafeTrim().ToLower() == "RegisteredMailNumber".ToLower()){
                            seqNumber = item;
                            break;
                        }
                    }
                }

                // If no sequence row has the matching code, no number is created, but the scope
                // still completes.
                if (seqNumber != null)                
                {
                    Exception ex = null;
                    var hasAssignedMailnumber = false;
                    BarCodeNumber barCodeNumber = null;
                    var seqForMail = 0;
                    var duns = 0;
                    // If the DUNS setting doesn't parse as an integer, duns stays 0 and that value
                    // goes into the bar code.
                    Int32.TryParse(this.Setting.DUNSNumber, out duns);
                    // Each attempt refetches the sequence row, so a value advanced elsewhere since
                    // the last read is picked up. A failed attempt is captured in ex and the next
                    // attempt runs. The first success breaks out of the loop.
                    for (var iterator = 0; iterator < TimeDelay.DefaultNumberofRetries; iterator++)
                    {
                        try{
                            //Refetch Sequence Number
                            seqNumber = this._sequenceNumberRepository.ById(seqNumber.Id);
                            //Get and Advance The Sequence Number
                            decimal newSequenceNumber = seqNumber.GetAndAdvanceLargeSequenceNumber();
                            // The advanced sequence row and the new MailNumber are persisted
                            // together by the single Save below.
                            this._sequenceNumberRepository.Modify(seqNumber);
                            MailNumber newMailNumber = MailNumber.CreateNew();
                            newMailNumber.PartyAddressId = pa.Id;                            
                            
                            // The decimal is converted through its text. If that text doesn't
                            // parse as an Int32, for example a value above 2,147,483,647, TryParse
                            // leaves seqForMail at 0.
                            Int32.TryParse(newSequenceNumber.ToString(), out seqForMail);
                            
                            // The certified flag selects the bar code form. Its human-readable and
                            // bar-code strings then go into either the certified or the registered
                            // columns.
                            barCodeNumber = BarCodeNumber.CreateNew(pa.CertifiedMail ?? false, duns, seqForMail);
                            //fill sequence & number based on mail type
                            if(pa.CertifiedMail ?? false){
                                newMailNumber.CertifiedMailSeq = newSequenceNumber;
                                newMailNumber.CertifiedMailNumber = barCodeNumber.HumanNumber;
                                newMailNumber.CertifiedBarCodeNumber = barCodeNumber.BarCode;
                            }
                            else{
                                newMailNumber.RegisteredMailSeq = newSequenceNumber;
                                newMailNumber.RegisteredMailNumber = barCodeNumber.HumanNumber;
                                newMailNumber.RegisteredBarCodeNumber = barCodeNumber.BarCode;
                            }
                            // Surplus mailings leave the auction date unset; the surplus check
                            // above matches them by flag alone.
                            if(!surplusMail){
                                newMailNumber.AuctonDateId = auctionDateId;
                            }
                            newMailNumber.SurplusMailing = surplusMail;
                            // Adding the number to the in-memory collection lets later calls on
                            // the same address see it without reloading.
                            pa.MailNumbers.Add(newMailNumber);
                            _mailNumberRepository.Add(newMailNumber);
                            _sequenceNumberRepository.UnitofWork.Save();
                            hasAssignedMailnumber = true;
                            break;
                            
                        }
                        catch(Exception e)
                        {
                            // Only the last failure is kept; it becomes the inner exception if
                            // every retry fails.
                            ex = e;
                        }
                    }   
                    // Throwing here leaves the scope uncompleted, so nothing from the failed
                    // attempts is committed.
                    if(!hasAssignedMailnumber)
                        if (ex != null) {
                            throw new Exception("Could not assign mail number. For this reason : "+ex.ToString(), ex);
                        }
                        else {
                            throw new Exception("Could not assign mail number.");
                        }
                }
                ts.Complete();
            }
        }
        ///<param name="pa">Party Address Object</param>
        ///<param name="report">Report Object</param>
        public MailNumber AssignMailNumberForMailIntegration(PartyAddress pa, Report report, long auctionDateId){
            TraceLogging.LogInfo($"AssignMailNumberForMailIntegration pa.id={pa.Id} report.id={report.Id} auctiondateid={auctionDateId}");
            
            var hasMailTypeCheckBoxChecked = false;
            // A number is needed only if some mail type is enabled on both the report and the
            // address. For example, a report enabling only certified mail paired with an address
            // flagged only regular mail returns null.
            if(((report.MailIntegrationRegularMail ?? false) && (pa.RegularMail ?? false)) ||
               ((report.MailIntegrationCertifiedMail ?? false) && (pa.CertifiedMail ?? false)) ||
               ((report.MailIntegrationForeignMail ?? false) && (pa.ForeignAddress ?? false))) {
                   hasMailTypeCheckBoxChecked = true;
               }
            if(! hasMailTypeCheckBoxChecked){
                TraceLogging.LogInfo("Exit create mail number since no mail type is checked");
                return null;
            }
            if(pa.MailNumbers == null){
                LoadMailNumbers(pa);
            }
            // Once-per-auction numbers are keyed by auction date, so a zero id cannot be used to
            // find or tag one.
            if((report.MailIntegrationOncePerAuction ?? false) && auctionDateId == 0) {
                TraceLogging.LogInfo("Auction Date Id Missing When OncePerAuction is true");
                throw new Exception("Auction Date Id Missing When OncePerAuction is true");
            }
            // Only numbers from this report are reused. With OncePerCase, the first one found is
            // returned whatever its auction date; otherwise only one with the same auction date is
            // returned.
            foreach(var mailNumber in pa.MailNumbers.Where(t => t.ReportID.GetValueOrDefault() == report.Id)) {
                if(report.MailIntegrationOncePerCase){
                    TraceLogging.LogInfo($"Return existing mail number={mailNumber.Id}");
                    return mailNumber;
                }
                if(mailNumber.AuctonDateId == auctionDateId){
                    TraceLogging.LogInfo($"Return existing mail number={mailNumber.Id}");
                    return mailNumber;
                }
            }
            TraceLogging.LogInfo($"Create New Mail Number");
            //create new mail number
            MailNumber newMailNumber = MailNumber.CreateNew();
            newMailNumber.PartyAddressId = pa.Id;
            newMailNumber.ReportID = report.Id;
            // The new number starts out marked as not yet sent to mail integration.
            newMailNumber.SentToMailIntegration = false;
            var mailsentidstr = "0";
            // The document type is matched to the report by trimmed, lowercased code; without a
            // match, the id part of the key stays "0".
            var mailsentitem = this.DocumentTypes.FirstOrDefault(t=> t.Code.NullSafeTrimToLower() == report.Code.NullSafeTrimToLower());
            if(mailsentitem != null){
                mailsentidstr = mailsentitem.Id.ToString();
            }
            // CertifiedMailNumber holds a composite key here, not a postal number: case 12,
            // address 34 and document type 5 give "12_34_5".
            newMailNumber.CertifiedMailNumber = $"{pa.CaseID}_{pa.Id}_{mailsentidstr}";
            // RegisteredMailNumber holds a PDF file name made of the report's file-safe
            // description and the key above, shortened by Left(50).
            newMailNumber.RegisteredMailNumber = $"{report.SimpleFileSafeDescriptionNoSpace}_{newMailNumber.CertifiedMailNumber}.pdf".Left(50);
            if(report.MailIntegrationOncePerAuction ?? false) {
                newMailNumber.AuctonDateId = auctionDateId;
            }
            pa.MailNumbers.Add(newMailNumber);
            _mailNumberRepository.Add(newMailNumber);
            _mailNumberRepository.UnitofWork.Save();
            // UpdateDBCopy runs after Save, once the number has been persisted.
            newMailNumber.UpdateDBCopy();
            return newMailNumber;
        }

        /// <summary>
        /// Both address queries pass the case id string straight to the accounting repository.
        /// </summary>
        public List<PartyAddress> GetPartyAddresses(string caseIds){
            return this._accountingRepository.GetPartyAddresses(caseIds);
        }

        public List<PartyAddress> GetAnyMailPartyAddresses(string caseIds){
            return this._accountingRepository.GetAnyMailPartyAddresses(caseIds);
        }

        /// <summary>
        /// The bid is set first, so HighBidChanged sees it; status and fee changes are then
        /// persisted in one Save.
        /// </summary>
        public void SetHighBid(Case caseItem, decimal highBid) {
            caseItem.HighBid = highBid;
            this.HighBidChanged(caseItem);
            this.Save(caseItem);
        }

        public void HighBidChanged(Case caseItem){
            bool caseLandsAvailable =  ((caseItem.StatusId == this.GetStatusByProgramControl(StatusProgramControl.LandsAvailable).Id));
            // A positive bid sets the status to SoldToThirdParty, drops unpaid lands-sale fees and
            // re-adds the bid action's fees in place of its unpaid ones. A zero or negative bid
            // drops unpaid bid and lands-sale fees. In both cases UpdateFees recalculates
            // afterwards.
            if(caseItem.HighBid > 0){
                this.SetCaseStatus(caseItem, StatusProgramControl.SoldToThirdParty);
                this.RemoveUnPaidFees(caseItem, ActionProgramControls.LandsSale);
                this.PerformAction(caseItem,  ActionProgramControls.Bid, true);
            }
            else{
                this.RemoveUnPaidFees(caseItem, ActionProgramControls.Bid);
                this.RemoveUnPaidFees(caseItem,  ActionProgramControls.LandsSale);
            }
            caseItem.UpdateFees();
        }

        /// <summary>
        /// Lands-sale fees are added, replacing unpaid ones, only when the initial surplus is
        /// positive. A zero or negative surplus leaves the fees unchanged.
        /// </summary>
        private void AddSurplusFeesIfNeeded(Case caseItem){
            bool hasSurplus = false;
            if(caseItem.InitialSurplusAmount > 0)
                hasSurplus = true;
            if(hasSurplus){
                this.PerformAction(caseItem, ActionProgramControls.LandsSale, true);
            }
            
        }

        /// <summary>
        /// Returns false when no LandsAvailable status is configured, instead of comparing against
        /// a missing status.
        /// </summary>
        public bool IsCaseLandsAvailable(Case caseItem) {
            var sts = this.GetStatusByProgramControl(StatusProgramControl.LandsAvailable);
            return sts != null && caseItem.StatusId == sts.Id;
        }
        public bool IsCaseRedeemed(Case caseItem) {
            var sts = this.GetStatusByProgramControl(StatusProgramControl.Redeemed);
            return sts != null && caseItem.StatusId == sts.Id;
        }
        /// <summary>
        /// Loads every status and returns the first whose ProgramControl matches the enum name
        /// under CompareValue, or null when none matches.
        /// </summary>
        public Status GetStatusByProgramControl(StatusProgramControl status) {
            return this._statusRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == status.ToString().CompareValue());
        }
        public void SetCaseStatus(Case caseItem, StatusProgramControl status) {
            this.SetCaseStatus(caseItem, status.ToString());
        }
        /// <summary>
        /// An unknown status code leaves the case's status unchanged without any error.
        /// </summary>
        public void SetCaseStatus(Case caseItem, string status){
            var sts = this._statusRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == status.CompareValue());
            if(sts != null){
                caseItem.StatusId = sts.Id;
            }
        }
        public void PerformAction(Case caseItem, ActionProgramControls programControl, bool removeOldFeeIfExists = false) {
            this.PerformAction(caseItem, programControl.ToString(), removeOldFeeIfExists);
        }
        /// <summary>
        /// An unknown action code makes this a no-op; no fees are added or removed.
        /// </summary>
        public void PerformAction(Case caseItem, string programControl, bool removeOldFeeIfExists = false) {
            var action = this._actionHeaderRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == programControl.CompareValue());
            if(action == null){
                return;
            }

            this.PerformAction(caseItem,action, removeOldFeeIfExists);
        }


        /// <summary>
        /// An unknown action code leaves the fees unchanged.
        /// </summary>
        public void RemoveUnPaidFees(Case caseItem, ActionProgramControls programControl){
            var action = this._actionHeaderRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == programControl.ToString().CompareValue());
            if(action == null){
                return;
            }
            this.RemoveUnPaidFees(caseItem, action);
        }


        /// <summary>
        /// This Must Be Called before Saving Case
        /// </summary>
        public void RemoveUnPaidFees(Case caseItem, ActionHeader action) {
            // Fees are removed below by Id. If any fee is still unsaved with Id 0, the case is
            // saved first so that every fee has a distinct id.
            foreach(var caseFee in caseItem.CaseFees) {
                if(caseFee.Id == 0) {
                    this.Save(caseItem);
                    break;
                }
            }
            var hasToBeRemoved = false;
            // For each action detail, the candidates are fees with the same FeeId, null counted as
            // 0. Their ids are collected first, so removal never changes the collection being
            // enumerated.
            foreach (var detail in action.ActionDetails.OrderBy(t => t.Sequence ?? 0)) {
                var caseFeeIds = new List <long> ();
                foreach (var caseFee in caseItem.CaseFees.Where(t => (t.FeeId ?? 0) == (detail.FeeId ?? 0))) {
                    caseFeeIds.Add (caseFee.Id);
                }
                foreach(var caseFeeId in caseFeeIds){
                    hasToBeRemoved = true;
                    // A fee referenced by any receipt fee is kept. The break leaves only the
                    // innermost loop; the remaining receipts are still scanned, but the flag stays
                    // false.
                    foreach(var caseReceipt in caseItem.CaseReceipts){
                        foreach(var caseReceiptFee in caseReceipt.CaseReceiptFees){
                            if(caseReceiptFee.CaseFeeId == caseFeeId){
                                hasToBeRemoved = false;
                                break;
                            }
                        }
                    }
                    if(hasToBeRemoved){
                        // A fee that is still removable is also kept if any check request fee
                        // references it.
                        foreach(var caseCheckRequest in caseItem.CaseCheckRequests){
                            foreach(var caseCheckRequestFee in caseCheckRequest.CaseCheckRequestFees){
                                if(caseCheckRequestFee.CaseFeeId == caseFeeId){
                                    hasToBeRemoved = false;
                                    break;
                                }
                            }
                        }
                    }
                    if(hasToBeRemoved){
                        caseItem.CaseFees.Remove(caseItem.CaseFees.FirstOrDefault(t => t.Id == caseFeeId));
                    }
                }
                
            }

        }

        /// <summary>
        /// With removeOldFeeIfExists, unpaid fees of this action are dropped first, so the loop
        /// below re-adds them with fresh calculations.
        /// </summary>
        public void PerformAction(Case caseItem, ActionHeader action, bool removeOldFeeIfExists = false) {
            CaseFee claseFee = null;
            if (removeOldFeeIfExists) {
                RemoveUnPaidFees (caseItem, action);
            }

            var add = false;
            var addedFeeBefore = false;
            foreach(var actionDetail in action.ActionDetails.OrderBy(t => t.Sequence ?? 0)) {
                add = true;
                addedFeeBefore = false;
                foreach (var caseFee in caseItem.CaseFees) {
                    // A detail is skipped when the case already has a fee of that type that has
                    // not been paid or disbursed, which keeps unpaid duplicates out.
                    if (caseFee.FeeId == actionDetail.FeeId && caseFee.HasNotBeenPaidOrDisbursed) {
                        add = false;
                        break;
                    }
                }
                // -999 marks "no paid fee found". Because the loop doesn't break, the values kept
                // come from the matching paid fee with the lowest Id.
                var oldFeeValue = new decimal(-999);
                var oldFeeValueTotal = new decimal(0);
                foreach (var oldCaseFee in caseItem.CaseFees.OrderByDescending(t => t.Id)) {
                    if (oldCaseFee.FeeId == actionDetail.FeeId && oldCaseFee.HasBeenPaid) {
                        oldFeeValue = oldCaseFee.Quantity;
                        oldFeeValueTotal = oldCaseFee.QuantityTotal;
                    }
                }
                if (add) {
                    claseFee = CaseFee.CreateNew();
                    this.UpdateAddedFeeDate(claseFee, caseItem);
                    claseFee.FeeId = actionDetail.FeeId;
                    claseFee.Sequence = actionDetail.Sequence;
                    // The lands-available-interest fee is dated now, after UpdateAddedFeeDate has
                    // set its date.
                    if (claseFee.FeeId == FeeCalculation.Fees.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "landsavailableinterest").Id) {
                        claseFee.FeeDate = DateTime.Now;
                    }
                    this._feeCalculationService.CheckCaseFee (claseFee);

                    // For mailing, published and postponed-date-posted actions, when the setting
                    // is on and a paid fee exists, a new fee whose total differs takes the paid
                    // fee's quantity and total. For example, a previous paid total of 50 against a
                    // newly calculated 60 makes the new fee 50.
                    if(action.ProgramControl.CompareValue() == ActionProgramControls.TaxDeedMailing.ToString().CompareValue() || action.ProgramControl.CompareValue() == ActionProgramControls.Published.ToString().CompareValue() || action.ProgramControl.CompareValue() == ActionProgramControls.PostponedDatePostedOnWebsite.ToString().CompareValue()){
                        if(oldFeeValue != (new decimal(-999)) && oldFeeValueTotal != claseFee.QuantityTotal && this.Setting.SetNewFeesToPreviousValues){
                            claseFee.Quantity = oldFeeValue;
                            claseFee.QuantityTotal = oldFeeValueTotal;    
                        }
                    }
                    caseItem.AddFee(claseFee);
                }
            }
            // Mailing or publishing drops any unpaid bid and lands-sale fees.
            if(action.ProgramControl.CompareValue() == ActionProgramControls.TaxDeedMailing.ToString().CompareValue() || action.ProgramControl.CompareValue() == ActionProgramControls.Published.ToString().CompareValue()){
                RemoveUnPaidFees(caseItem, ActionProgramControls.Bid);
                RemoveUnPaidFees(caseItem, ActionProgramControls.LandsSale);
            }
            // Bid, Redeemed and SatisfiedInFull actions add lands-sale fees when the case has a
            // positive initial surplus.
            if(action.ProgramControl.CompareValue() == ActionProgramControls.Bid.ToString().CompareValue() || action.ProgramControl.CompareValue() == ActionProgramControls.Redeemed.ToString().CompareValue() || action.ProgramControl.CompareValue() == ActionProgramControls.SatisfiedInFull.ToString().CompareValue()){
                //if there are surplus fees, we need to add them here
                this.AddSurplusFeesIfNeeded(caseItem);
            }
            
        }

        /// <summary>
        /// Clears every existing fee, paid or not, then adds each fee flagged AddWithNewCase in
        /// Sequence order, with a null sequence counted as 0.
        /// </summary>
        public void AddDefaultFees(Case caseItem) {
            caseItem.CaseFees.Clear();
            CaseFee claseFee = null;
            foreach (var fee in this._feeRepository.GetAll().Where(t => t.AddWithNewCase ?? false).OrderBy(t => t.Sequence ?? 0)) {
                claseFee = CaseFee.CreateNew();
                this.UpdateAddedFeeDate(claseFee, caseItem);
                claseFee.FeeId = fee.Id;
                claseFee.Sequence = fee.Sequence;
                this._feeCalculationService.CheckCaseFee (claseFee);
                caseItem.AddFee(claseFee);
            }
        }

        /// <summary>
        /// Same rebuild as AddDefaultFees, but it takes every fee marked Active instead.
        /// </summary>
        public void AddActiveFees(Case caseItem) {
            caseItem.CaseFees.Clear();
            CaseFee claseFee = null;
            foreach (var fee in this._feeRepository.GetAll().Where(t => t.Active ?? false).OrderBy(t => t.Sequence ?? 0)) {
                claseFee = CaseFee.CreateNew();
                this.UpdateAddedFeeDate(claseFee, caseItem);
                claseFee.FeeId = fee.Id;
                claseFee.Sequence = fee.Sequence;
                this._feeCalculationService.CheckCaseFee (claseFee);
                caseItem.AddFee(claseFee);
            }
        }

        /// <summary>
        /// Fees are cloned before the list is cleared, so their ids and quantities survive to
        /// rebuild from.
        /// </summary>
        public void AddExistingFees(Case caseItem) {
            var listOfExistingFees = new List<CaseFee>();
            foreach(var caseFee in caseItem.CaseFees) {
                listOfExistingFees.Add(caseFee.Clone(false));
            }
            caseItem.CaseFees.Clear();
            CaseFee claseFee = null;
            foreach(var fee in listOfExistingFees) {
                claseFee = CaseFee.CreateNew();
                this.UpdateAddedFeeDate(claseFee, caseItem);
                claseFee.FeeId = fee.FeeId;
                claseFee.Sequence = fee.Sequence;
                this._feeCalculationService.CheckCaseFee (claseFee);
                caseItem.AddFee(claseFee);
                // Overridden quantities are applied after CheckCaseFee and AddFee, so they replace
                // the freshly calculated values.
                if(fee.IsFeeOverriden()){
                    claseFee.Quantity = fee.Quantity;
                    claseFee.QuantityTotal = fee.QuantityTotal;
                }
            }
        }

        /// <summary>
        /// These auction queries pass their ids straight to the accounting repository.
        /// </summary>
        public List<CaseAuctionDate> GetCasesForAuction(long auctionDateId){
            return this._accountingRepository.GetCasesForAuction(auctionDateId);
        }

        public List<long> GetSheriffsForAucton(long auctionDateId){
            return this._accountingRepository.GetSheriffsForAucton(auctionDateId);
        }

        public List<long> GetCasesIdsForAucton(long auctionDateId, long sheriffId){
            return this._accountingRepository.GetCasesForAucton(auctionDateId, sheriffId);
        }
        #endregion Public Members
    }
}
