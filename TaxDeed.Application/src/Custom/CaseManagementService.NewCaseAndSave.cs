/*
 * Builds a new tax-deed case, saves cases and their linked receipts and check requests, and runs a
 * few task and lookup helpers for the same partial service. CreateNewCase sets the status by case
 * type and, except for Misc cases, seeds documents, tasks, notes, parties and fees from lookup
 * types flagged AddWithNewCase, ordering those that have a Sequence by it. It then assigns a case
 * number through FormatCaseNumber and calls Save, both inside one TransactionScope. Save writes
 * the case graph with optional retries and then refreshes each entity's database copy before
 * saving document images.
 */
using System;
using TaxDeed.Domain.Entities;
using System.Linq;
using System.Transactions;
using System.Collections.Generic;
using static TaxDeed.Domain.Entities.Setting;
using System.Collections.ObjectModel;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.TimeDelay;


namespace TaxDeed.Application.Custom
{
    public partial class CaseManagementService : ICaseManagementService
    {
        /// <summary>
        /// The int caseType goes through Case.GetCaseTypeFromInt before it is stored, and the later
        /// branches read TypeofCase. A non-empty caseNumber is used as given; an empty one makes
        /// FormatCaseNumber generate one.
        /// </summary>
        public Case CreateNewCase(string caseNumber, int caseType)
        {
            Case newCase = Case.CreateNew();
            newCase.CaseType = (int)Case.GetCaseTypeFromInt(caseType);

            SetCaseProgramControlIds(newCase);

            // The initial status is the Status row whose ProgramControl is "new", "escrowdeposit"
            // or "misc", depending on the case type.
            switch (newCase.TypeofCase)
            {
                case TheCaseType.Deed:
                    newCase.StatusId = _statusRepository.GetAll().Where(t => t.ProgramControl == "new").FirstOrDefault().Id;
                    break;
                case TheCaseType.Escrow:
                    newCase.StatusId = _statusRepository.GetAll().Where(t => t.ProgramControl == "escrowdeposit").FirstOrDefault().Id;
                    break;
                case TheCaseType.Misc:
                    newCase.StatusId = _statusRepository.GetAll().Where(t => t.ProgramControl == "misc").FirstOrDefault().Id;
                    break;
            }

            //not gooing to add anything to misc cases
            if (newCase.TypeofCase != TheCaseType.Misc)
            {
                // Misc cases skip this whole block and get only a status and a case number.
                newCase.ShowInSurplusList = Setting.GetShowInSurplusDefault();

                newCase.PagesToRecord = Setting.GetDefaultPagesToRecord();
                newCase.PropertyState = Setting.GetDefaultPropertyState();
                //Documents

                Document newDocument = null;
                // Only document types flagged AddWithNewCase are copied, in Sequence order, with a
                // missing Sequence sorted as 0.
                foreach (DocumentType item in _documentTypeRepository.GetAll().Where(t => t.AddWithNewCase.GetValueOrDefault(false)).OrderBy(t=> t.Sequence.GetValueOrDefault(0)))
                {
                    newDocument = new Document();
                    newDocument.DocumentTypeId = item.Id;
                    newDocument.Description = item.Description;
                    newDocument.Sequence = item.Sequence;
                    newCase.Documents.Add(newDocument);
                }

                //Tasks

                Task newTask = null;
                // Every seeded note gets this one timestamp, taken from the repository rather than
                // the local clock.
                DateTime noteDate = _taskTypeRepository.GetCurrentDateTime();
                // The sorted list is kept because the due-date loop further down looks up each
                // task's TaskType in it again.
                List<TaskType> sortedtask = _taskTypeRepository.GetAll().Where(t => t.AddWithNewCase.GetValueOrDefault(false)).OrderBy(t => t.Sequence.GetValueOrDefault(0)).ToList();
                foreach (TaskType item in sortedtask)
                {
                    newTask = new Task();
                    newTask.Description = item.Description;
                    newTask.TaskTypeId = item.Id;
                    newTask.Sequence = item.Sequence;
                    newTask.Completed = false;
                    newCase.Tasks.Add(newTask);
                }


                //Notes

                Note newNote = null;
                List<NoteType> sortedNote = _noteTypeRepository.GetAll().Where(t => t.AddWithNewCase.GetValueOrDefault(false)).OrderBy(t => t.Sequence.GetValueOrDefault(0)).ToList();
                foreach (NoteType item in sortedNote)
                {
                    newNote = new Note();
                    newNote.NoteDate = noteDate;
                    newNote.DisplayOnWeb = false;
                    newNote.Description = item.Description;
                    newNote.NoteTypeId = item.Id;
                    newNote.Sequence = item.Sequence;
                    newCase.Notes.Add(newNote);
                }

                //Parties


                Retriever retriever = new Retriever(_settingRepository.GetAll());
                
                Party newParty = null;
                // Each flagged party type adds a blank-named party with one address whose regular
                // and certified mail flags come from the type's defaults, false when unset.
                foreach (PartyType item in _partyTypeRepository.GetAll().Where(t => t.AddWithNewCase.GetValueOrDefault(false)).OrderBy(t=> t.Sequence.GetValueOrDefault(0)))
                {
                    newParty = Party.CreateNew();
                    newParty.PartyName = "";
                    newParty.PartyTypeId = item.Id;
                    newCase.Parties.Add(newParty);
                    PartyAddress newPartyAddress = PartyAddress.CreateNew(newCase);
                    newParty.PartyAddresses.Add(newPartyAddress);
                    newPartyAddress.RegularMail = item.DefaultRegularMail.GetValueOrDefault();
                    newPartyAddress.CertifiedMail = item.DefaultCertifiedMail.GetValueOrDefault();
                }


                // Each flagged party lookup is copied into a new party and its address. Text
                // fields are trimmed and upper-cased, while fax, phone, tax number and the flags
                // are copied as they are.
                foreach (PartyLookup item in _partyLookupRepository.GetAll().Where(t => t.AddWithNewCase.GetValueOrDefault(false)))
                {
                    newParty = Party.CreateNew();
                    newCase.Parties.Add(newParty);
                    newParty.PartyTypeId = item.PartyTypeId;
                    newParty.PartyLookupId = item.Id;
                    newParty.Address1 = item.Address1.NullSafeTrim().ToUpper();
                    newParty.Address2 = item.Address2.NullSafeTrim().ToUpper();
                    newParty.Business = item.Business;
                    newParty.CareOf = item.CareOf.NullSafeTrim().ToUpper();
                    newParty.City = item.City.NullSafeTrim().ToUpper();
                    newParty.Email = item.Email.NullSafeTrim().ToUpper();
                    newParty.Fax = item.Fax;
                    newParty.PartyName = item.PartyName.NullSafeTrim().ToUpper();
                    newParty.Phone = item.Phone;
                    newParty.State = item.State.NullSafeTrim().ToUpper();
                    newParty.TaxNumber = item.TaxNumber;
                    newParty.OnLineAuctionNumber = item.OnLineAuctionNumber;
                    newParty.Zip = item.Zip.NullSafeTrim().ToUpper();
                    newParty.BadCheck = item.BadCheck;

                    PartyAddress newPartyAddress = PartyAddress.CreateNew(newCase);
                    newParty.PartyAddresses.Add(newPartyAddress);
                    newPartyAddress.Address1 = item.Address1.NullSafeTrim().ToUpper();
                    newPartyAddress.Address2 = item.Address2.NullSafeTrim().ToUpper();
                    newPartyAddress.City = item.City.NullSafeTrim().ToUpper();
                    newPartyAddress.State = item.State.NullSafeTrim().ToUpper();
                    newPartyAddress.Zip = item.Zip.NullSafeTrim().ToUpper();
                    newPartyAddress.Country = item.Country;
                }


                // This filter only yields rows for Escrow cases. It adds bidder party types that
                // the first loop did not add already, so no type is added twice.
                foreach (PartyType item in _partyTypeRepository.GetAll().Where(t => !t.AddWithNewCase.GetValueOrDefault(false) && newCase.TypeofCase == TheCaseType.Escrow && t.ProgramControl.CompareValue() == "bidder").OrderBy(t => t.Sequence.GetValueOrDefault(0)))
                {
                    newParty = Party.CreateNew();
                    newParty.PartyName = "";
                    newParty.PartyTypeId = item.Id;
                    newCase.Parties.Add(newParty);
                    PartyAddress newPartyAddress = PartyAddress.CreateNew(newCase);
                    newParty.PartyAddresses.Add(newPartyAddress);
                    newPartyAddress.RegularMail = item.DefaultRegularMail.GetValueOrDefault();
                    newPartyAddress.CertifiedMail = item.DefaultCertifiedMail.GetValueOrDefault();
                }


                // The auction date is set only when the setting is exactly "1". It has to run
                // before the loop below, because task due dates are computed from SaleDate.
                if (retriever.GetValueForKey("AutoSetAuctionDate") == "1")
                {
                    AutoSetAuctionDate(newCase);
                }
                foreach (Task tsk in newCase.Tasks)
                {
                    // Each task is matched to its TaskType by id. If no type matches, SetDueDate
                    // receives null.
                    tsk.SetDueDate(sortedtask.FirstOrDefault(t => t.Id == tsk.TaskTypeId.GetValueOrDefault()), newCase.SaleDate);
                }

                CaseFee newCaseFee = null;
                foreach (Fee item in _feeRepository.GetAll().Where(t => t.AddWithNewCase.GetValueOrDefault(false)).OrderBy(t => t.Sequence.GetValueOrDefault(0)))
                {
                    newCaseFee = CaseFee.CreateNew();
                    // The fee date follows the applicant-bill trigger setting, and only when
                    // fee-date syncing is on.
                    UpdateAddedFeeDate(newCaseFee, newCase);
                    newCaseFee.FeeId = item.Id;
                    newCaseFee.Sequence = item.Sequence;
                    _feeCalculationService.CheckCaseFee(newCaseFee);
                    newCase.AddFee(newCaseFee);
                    // A positive NewCaseAmount on the fee overrides QuantityTotal after the fee is
                    // checked and added. Zero or unset leaves the value from CheckCaseFee.
                    if (item.NewCaseAmount.GetValueOrDefault() > 0)
                        newCaseFee.QuantityTotal = item.NewCaseAmount.GetValueOrDefault();
                }

                // SheriffPosting takes the setting's default. Only when that default is true does
                // CaseSheriffPostingChanged apply its follow-up changes.
                newCase.SheriffPosting = Setting.GetDefaultSheriffPosting();
                if(newCase.SheriffPosting.GetValueOrDefault())
                {
                    CaseSheriffPostingChanged(newCase);
                }

                // The bid fields are copied only after UpdateCaseFees, so they take the amounts
                // recalculated from the fees added above.
                _feeCalculationService.UpdateCaseFees(newCase);
                newCase.BaseBid = newCase.dr513_17;
                newCase.OpeningBid = newCase.OpeningBidAmount;
                newCase.BidCredit = newCase.BidCreditAmount;

            }

            // The case-number sequence update in FormatCaseNumber and the case save run inside one
            // scope with a 15-minute timeout. If Save throws, Complete is never reached and the
            // scope is disposed without committing.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 15, 0)))
            {
                if (caseNumber.IsEmpty())
                    FormatCaseNumber(newCase, newCase.TypeofCase);
                else
                    newCase.CaseNumber = caseNumber;



                // Passing false here means Save makes no retries, so the first failure throws out
                // of the scope.
                Save(newCase, false);
                scope.Complete();
            }

            //these are use to know when we have a import from the online auction
            newCase.OnlineAuctionData = OnlineAuctionCaseData.GetOnlineAuctionCaseDate(newCase);
            // UpdateDBCopy runs again after OnlineAuctionData is assigned, following the save.
            newCase.UpdateDBCopy();
            return newCase;
        }

        /// <summary>
        /// Trigger 1 uses ApplicationDate, 2 uses CertificationDate and 3 uses ReceivedDate. Any
        /// other value leaves the fee date alone. An unset case date reaches the overload below as
        /// DateTime.MinValue.
        /// </summary>
        private void UpdateAddedFeeDate(CaseFee fee, Case SelectedCase)
        {
            switch (Setting.GetUpdateApplicantBillFeeDatesTrigger())
            {
                case 1:
                    UpdateAddedFeeDate(fee, SelectedCase.ApplicationDate.GetValueOrDefault());
                    break;
                case 2:
                    UpdateAddedFeeDate(fee, SelectedCase.CertificationDate.GetValueOrDefault());
                    break;
                case 3:
                    UpdateAddedFeeDate(fee, SelectedCase.ReceivedDate.GetValueOrDefault());
                    break;
            }
        }

        /// <summary>
        /// Nothing changes unless SynchFeeDatesForNewFees is on. A MinValue or null date falls back
        /// to the fee's CreateDate, or to the current time if CreateDate is also MinValue.
        /// </summary>
        private void UpdateAddedFeeDate(CaseFee fee, DateTime? date)
        {
            if (!Setting.SynchFeeDatesForNewFees)
                return;
            if (date.GetValueOrDefault() == DateTime.MinValue)
            {
                if (fee.CreateDate == DateTime.MinValue)
                    fee.FeeDate = DateTime.Now;
                else
                    fee.FeeDate = fee.CreateDate;
            }
            else
                fee.FeeDate = date;
        }

        /// <summary>
        /// Every task in the collection gets the same date, null included, and each one is saved
        /// through its own repository call.
        /// </summary>
        public void SetDueDatesOnCaseTasks(ObservableCollection<TaskSearchResult> tasks, DateTime? date)
        {
            foreach (TaskSearchResult item in tasks)
            {
                item.TaskDate = date;
                _accountingRepository.SetDueDateTask(item);
            }
        }

        /// <summary>
        /// This works as a toggle over the whole collection. If even one task is completed, all
        /// completed tasks are reopened and their completion data cleared. Otherwise every task is
        /// marked completed now by the logged-in user. For example, with three tasks where one is
        /// done, only that one changes, to not done.
        /// </summary>
        public void CompleteCaseTasks(ObservableCollection<TaskSearchResult> tasks)
        {
            if (tasks.Any(t => t.Completed.GetValueOrDefault()))
            {
                foreach (TaskSearchResult item in tasks.Where(t => t.Completed.GetValueOrDefault()))
                {
                    item.Completed = false;
                    item.CompletedByDate = null;
                    item.CompletedByUserId = null;
                    _accountingRepository.CompleteTask(item);
                }
            }
            else
            {
                foreach (TaskSearchResult item in tasks.Where(t => !t.Completed.GetValueOrDefault()))
                {
                    item.Completed = true;
                    item.CompletedByDate = DateTime.Now;
                    item.CompletedByUserId = _loggedinUserId;
                    _accountingRepository.CompleteTask(item);
                }
            }
        }

        /// <summary>
        /// Returns 0 for a null receipt, a receipt type id of 0 or less, an unknown receipt type or
        /// an unknown party type. Otherwise it returns the id of the party type linked to the
        /// receipt type.
        /// </summary>
        private long GetPartyTypeForReceipt(Receipt receipt)
        {
            if (receipt == null || receipt.ReceiptTypeId.GetValueOrDefault() <= 0)
                return 0;

            ReceiptType receiptType = _receiptTypeRepository.GetAll().FirstOrDefault(t => t.Id == receipt.ReceiptTypeId.GetValueOrDefault());
            if (receiptType == null || receiptType.Id <= 0)
                return 0;

            PartyType partyType = _partyTypeRepository.ById(receiptType.PartyTypeId.GetValueOrDefault());
            if (partyType == null)
                return 0;

            return partyType.Id;
        }

        /// <summary>
        /// The template comes from settings by case type, and so does the SequenceNumber row. The
        /// year tokens are filled in from the current clock, and the sequence tokens from the value
        /// read before the stored counter is increased by one.
        /// </summary>
        private void FormatCaseNumber(Case caseItem, TheCaseType type)
        {
            Retriever rettriever = new Retriever(_settingRepository.GetAll());

            string format = "";
            SequenceNumber number = null;

            switch(type)
            {
                case TheCaseType.Deed:
                    format = rettriever.GetValueForKey("casenumberformat").NullSafeTrim();
                    number = _sequenceNumberRepository.GetAll().FirstOrDefault(t => t.Code.CompareValue() == "casenumber");
                    break;
                case TheCaseType.Escrow:
                    format = rettriever.EscrowCasenumberFormat;
                    number = _sequenceNumberRepository.GetAll().FirstOrDefault(t => t.Code.CompareValue() == "escrowcasenumber");
                    break;
                case TheCaseType.Misc:
                    format = rettriever.MiscCasenumberFormat;
                    number = _sequenceNumberRepository.GetAll().FirstOrDefault(t => t.Code.CompareValue() == "misccasenumber");
                    break;
            }
            format = format.Replace("{2dyear}", DateTime.Now.ToString("yy"));
            format = format.Replace("{4dyear}", DateTime.Now.ToString("yyyy"));
            format = format.Replace("{year}", DateTime.Now.ToString("yyyy"));
            
            
            // The case gets the current value, and the stored BigSeq is set to the next value to
            // use.
            long currentSeq = (long)number.BigSeq.GetValueOrDefault();
            number.BigSeq = number.BigSeq.GetValueOrDefault() + 1;
            _sequenceNumberRepository.Modify(number);

            // The zero-padded tokens set a minimum width and never cut digits. For example,
            // "CD-{5dseq}" with BigSeq 42 gives "CD-00042" and stores 43, and 123456 with {3dseq}
            // stays "123456".
            format = format.Replace("{seq}", currentSeq.ToString());
            format = format.Replace("{1dseq}", currentSeq.ToString("0"));
            format = format.Replace("{2dseq}", currentSeq.ToString("00"));
            format = format.Replace("{3dseq}", currentSeq.ToString("000"));
            format = format.Replace("{4dseq}", currentSeq.ToString("0000"));
            format = format.Replace("{5dseq}", currentSeq.ToString("00000"));
            format = format.Replace("{6dseq}", currentSeq.ToString("000000"));
            format = format.Replace("{7dseq}", currentSeq.ToString("0000000"));
            format = format.Replace("{8dseq}", currentSeq.ToString("00000000"));
            format = format.Replace("{9dseq}", currentSeq.ToString("000000000"));
            format = format.Replace("{10dseq}", currentSeq.ToString("0000000000"));
            format = format.Replace("{11dseq}", currentSeq.ToString("00000000000"));
            format = format.Replace("{12dseq}", currentSeq.ToString("000000000000"));

            // An empty template makes the case number just the unpadded sequence value.
            if(format == "")
            {
                format = currentSeq.ToString();
            }

            caseItem.CaseNumber = format;
        }

        /// <summary>
        /// This overload always allows retries, while the two-argument overload allows them only
        /// when true is passed.
        /// </summary>
        public void Save(Case caseItem)
        {
            Save(caseItem, true);
        }

        /// <summary>
        /// The case-level online auction check runs before anything is handed to the repositories.
        /// </summary>
        public void Save(Case caseItem, bool AllowRetry = false)
        {
            //lets see if we need to update the online auction status
            
            caseItem.CheckToUpdateOnlineAuction();


            // Dirty flags are captured before Add or Modify, so the loops below act on the state
            // the entities had when Save was called.
            foreach (CaseReceipt caseReceipt in caseItem.CaseReceipts)
            {
                caseReceipt.PreSaveDirty = caseReceipt.Dirty;
                
               
            }

            foreach (CaseCheckRequest caseCheckRequest in caseItem.CaseCheckRequests)
            {
                caseCheckRequest.PreSaveDirty = caseCheckRequest.Dirty;
            }


            // An Id of 0 marks a case that has never been stored, so it is added. Any other Id is
            // modified.
            if(caseItem.Id == 0)
            {
                _caseRepository.Add(caseItem);
            }
            else
            {
                _caseRepository.Modify(caseItem);
            }




            //there are times when we update the case trust balance but not the receipt 
            //so we need this to update
            //but to try to limit the number of updates we only want to if the receipt is dirty
            foreach (CaseReceipt caseReceipt in caseItem.CaseReceipts.Where(t=> t.PreSaveDirty))
            {
                if(caseReceipt.Receipt != null)
                    _receiptRepository.Modify(caseReceipt.Receipt);
            }

            // Only check requests that were dirty are modified. Their GL lines are added when
            // their Id is 0 and modified otherwise.
            foreach (CaseCheckRequest caseCheckRequest in caseItem.CaseCheckRequests.Where(t => t.PreSaveDirty))
            {
                if (caseCheckRequest.CheckRequest != null)
                {
                    _checkrequestRepository.Modify(caseCheckRequest.CheckRequest);
                    if (caseCheckRequest.CheckRequest != null && caseCheckRequest.CheckRequest.ReceiptGLs != null)
                    {
                        foreach (ReceiptGL receiptgl in caseCheckRequest.CheckRequest.ReceiptGLs)
                        {
                            if (receiptgl.Id == 0)
                                _receiptGLRepository.Add(receiptgl);
                            else
                                _receiptGLRepository.Modify(receiptgl);
                        }
                    }
                }
            }





            // With AllowRetry false, the counter starts at the limit, so the first exception is
            // logged and rethrown. With true, the save is tried once more after each delay until
            // DefaultNumberofRetries retries have failed.
            int numofRetries = 0;
            if (!AllowRetry)
            {
                numofRetries = TimeDelay.DefaultNumberofRetries;
            }
            while (true)
            {
                try
                {
                    // A single unit-of-work save commits everything registered above. The online
                    // auction status is updated only after that commit succeeds and only when
                    // OnlineAuctionNeedToSend is true.
                    _caseRepository.UnitofWork.Save();
                    
                    if(caseItem.OnlineAuctionNeedToSend.GetValueOrDefault())
                    {
                        //remember if we are sending to online aucton we reset the auction flag becuase we assume we are sending,
                        //this will change when we decide to send to online aution on a case basies or we check the box at sale info entry
                        _accountingRepository.UpdateOnLineAuctionStatus(caseItem);

                    }


                    break;
                }
                catch (Exception ex)
                {

                   
                    if (numofRetries < TimeDelay.DefaultNumberofRetries)
                    {
                        numofRetries++;
                        TimeDelay.ProcessTimeDelay(numofRetries);
                    }
                    else
                    {
                        TraceLogging.LogInfo("CaseManagement.Save: " + caseItem.CaseNumber + " -  Exception=" + ex.ToString());
                        // The rethrown exception keeps the last failure as its inner exception and
                        // reports how many retries were made.
                        throw new Exception("CaseManagement.Save" + " - Failed After " + numofRetries + " Retries - " + ex.Message, ex);
                    }
                }

            }
            // Success after retries is logged only when retries were allowed, since otherwise any
            // failure has already thrown.
            if (numofRetries > 0 & AllowRetry)
            {
                TraceLogging.LogInfo("CaseManagement.Save" + " - Succeeded After " + numofRetries.ToString() + " Retries - " + caseItem.CaseNumber);
            }


            // The database copies are refreshed only after a successful save, first for the case,
            // then for its receipts and check requests.
            caseItem.UpdateDBCopy();

            foreach (CaseReceipt caseReceipt in caseItem.CaseReceipts)
            {
                if(caseReceipt.Receipt != null)
                    caseReceipt.Receipt.UpdateDBCopy();
            }
            foreach (CaseCheckRequest caseCheckRequest in caseItem.CaseCheckRequests)
            {
                if (caseCheckRequest.CheckRequest != null)
                    caseCheckRequest.CheckRequest.UpdateDBCopy();
            }

            // Document images are saved last, after the case data is committed, and outside this
            // method's retry loop.
            _imageManagementService.SaveDocumentImages(caseItem);
            
        }
        private void ReTryStructure()
        {
            int numOfTimes = 0;
            while (true)
            {
            }
        }
      
        /// <summary>
        /// The check request types are loaded once per service instance and reused afterwards, so
        /// rows added later are not seen by that instance. If the repository returns null, the next
        /// read queries again.
        /// </summary>
        private List<CheckRequestType> CheckRequestTypes
        {
            get
            {
                if (_checkRequestTypes == null)
                {
                    _checkRequestTypes = _checkRequestTypeRepository.GetAll();
                }
                return _checkRequestTypes;
            }
        }

        /// <summary>
        /// Delegates to the two-argument overload with true.
        /// </summary>
        public void ProcessCheckRequest(CheckRequestPostParms entity)
        {
            ProcessCheckRequest(entity, true);
        }
    }

   




}
