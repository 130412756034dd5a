/*
 * Converts a tax deed case and its full tree of child records between the domain entity graph and
 * a flat-property transfer class, and moves that transfer class to and from XML text or a file.
 * GetDTOFromDomainEntity walks the entity and its nine child collections, creating one transfer
 * object per entity and attaching nested children (party addresses, document images, fee
 * disbursements, receipt fees, check request fees) under their parents. GetDomainEntityFromDTO
 * walks the same tree back the other way. Neither direction looks anything up, computes totals or
 * changes ids: values and list order pass through as they are. XML work is handed to the shared
 * Serializer, with ToXML and SaveToXML on the write side and LoadXML and LoadXMLFromFile on the
 * read side, so a typical trip is entity, then DTO, then XML, and back in reverse order.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    /// <summary>
    /// Transfer shape of a case and everything hung off it, so that it can be sent or stored as XML
    /// and rebuilt into entities.
    /// </summary>
    public class CaseDTO
    {
        /// <summary>
        /// Every child list starts empty rather than null, so the mapping below can call Add
        /// straight away and a case with no children still has empty lists.
        /// </summary>
        public CaseDTO()
        {
            // These nine lists are the same nine that both mapping methods enumerate;
            // GetDomainEntityFromDTO walks them on the source DTO, so this setup is what lets a
            // freshly constructed, unfilled CaseDTO map back without a NullReferenceException.
            Parties = new List<PartyDTO>();
            Documents = new List<DocumentDTO>();
            Notes = new List<NoteDTO>();
            Tasks = new List<TaskDTO>();
            CaseFees = new List<CaseFeeDTO>();
            CaseAuctionDates = new List<CaseAuctionDateDTO>();
            CaseReceipts = new List<CaseReceiptDTO>();
            CaseCheckRequests = new List<CaseCheckRequestDTO>();
            Claims = new List<ClaimDTO>();
        }

        /// <summary>
        /// Primary key of the case; both mappings copy it unchanged, so it stays zero on a DTO
        /// built with new and never filled, and that zero is what reaches the entity.
        /// </summary>
        public long Id { get; set; }

        public string ParcelID { get; set; }

        public string TaxCollectorNumber { get; set; }

        /// <summary>
        /// CreateByUserId and CreateDate are not nullable, unlike the modify pair below: a DTO that
        /// never had them set carries 0 and DateTime.MinValue rather than an empty value.
        /// </summary>
        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Nullable, so a case that was never modified can carry no modifier at all; both mappings
        /// pass null through unchanged.
        /// </summary>
        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        public string TaxCertificateNumber { get; set; }

        public DateTime? SaleDate { get; set; }

        public DateTime? ApplicationDate { get; set; }

        /// <summary>
        /// Held only as an id; no status lookup or check happens in this class.
        /// </summary>
        public long? StatusId { get; set; }

        /// <summary>
        /// BaseBid, HighBid and Surplus are stored side by side; Surplus is not computed from the
        /// bids anywhere in this class.
        /// </summary>
        public decimal? BaseBid { get; set; }

        public decimal? HighBid { get; set; }

        public decimal? Surplus { get; set; }

        public string FullLegal { get; set; }

        /// <summary>
        /// AuctionDateId on the case and the AuctionDateId on each CaseAuctionDates row are
        /// separate values; neither mapping sets one from the other.
        /// </summary>
        public long? AuctionDateId { get; set; }

        public DateTime? IssuedDate { get; set; }

        public decimal? AssessedValue { get; set; }

        public bool? VacantProperty { get; set; }

        public string PropertyAddress1 { get; set; }

        public string PropertyAddress2 { get; set; }

        public string PropertyCity { get; set; }

        public string PropertyState { get; set; }

        public string PropertyZip { get; set; }

        public bool? Homestead { get; set; }

        public string CaseNumber { get; set; }

        public bool? SheriffPosting { get; set; }

        public bool? CountyHeld { get; set; }

        /// <summary>
        /// The case-level SheriffFee is separate from the SheriffFee on each party address; neither
        /// is summed into the other here.
        /// </summary>
        public decimal? SheriffFee { get; set; }

        /// <summary>
        /// An int? count, separate from the four AdvertisingDate fields on each auction date row;
        /// nothing here keeps them in step.
        /// </summary>
        public int? AdvertisingDates { get; set; }

        public DateTime? CertificationDate { get; set; }

        public DateTime? ReceivedDate { get; set; }

        /// <summary>
        /// TotalCertified is stored as its own value and is not summed from Line1 through Line7
        /// anywhere in this class.
        /// </summary>
        public decimal? TotalCertified { get; set; }

        /// <summary>
        /// Line1 through Line7 are seven independent nullable decimals, each mapped by name in both
        /// directions; none is summed, rounded or checked here.
        /// </summary>
        public decimal? Line1 { get; set; }

        public decimal? Line2 { get; set; }

        public decimal? Line3 { get; set; }

        public decimal? Line4 { get; set; }

        public decimal? Line5 { get; set; }

        public decimal? Line6 { get; set; }

        public decimal? Line7 { get; set; }

        public string Location { get; set; }

        public bool? ShowInSurplusList { get; set; }

        public decimal? BidCredit { get; set; }

        // data for online auctions
        public decimal? OpeningBid { get; set; }
        /// <summary>
        /// The online auction fields travel through both mappings as plain values;
        /// OnlineAuctionNeedToSend in particular is copied as found and not cleared when a DTO is
        /// built, saved or loaded.
        /// </summary>
        public string OnlineAuctionStatus { get; set; }
        public string OnlineAuctionKey { get; set; }
        public bool? OnlineAuctionNeedToSend { get; set; }

        public int? PagesToRecord { get; set; }
        public int? Buildings { get; set; }

        /// <summary>
        /// The surplus figures sit side by side and are never derived from one another here: a DTO
        /// can hold SurplusFundsToDisburse 500, SurplusDisbursed 200 and SurplusRemaining 0, and
        /// all three pass through unchanged. SurplusLastCalculatedDate is likewise copied, not set
        /// to the current time.
        /// </summary>
        public decimal? SurplusFundsToDisburse { get; set; }
        public decimal? SurplusFees { get; set; }
        public decimal? SurplusDisbursed { get; set; }
        public decimal? SurplusRemaining { get; set; }
        public DateTime? SurplusLastCalculatedDate { get; set; }

        /// <summary>
        /// A plain int? with no mapping to named values in this class; whatever number the entity
        /// holds is what the DTO and its XML carry.
        /// </summary>
        public int? CaseType { get; set; }


        /// <summary>
        /// Like the other child lists, this has a public setter, so a caller or the XML reader can
        /// replace the list; if it is set to null, the matching foreach in GetDomainEntityFromDTO
        /// throws NullReferenceException.
        /// </summary>
        public List<PartyDTO> Parties { get; set; }

        /// <summary>
        /// Each DocumentDTO carries its own DocumentImages list, so image content is reached
        /// through Documents rather than through a list of its own on the case.
        /// </summary>
        public List<DocumentDTO> Documents { get; set; }

        public List<NoteDTO> Notes { get; set; }

        public List<TaskDTO> Tasks { get; set; }

        /// <summary>
        /// Each CaseFeeDTO holds its disbursements; receipt fees and check request fees elsewhere
        /// in the case refer back to these fees only by CaseFeeId.
        /// </summary>
        public List<CaseFeeDTO> CaseFees { get; set; }

        public List<CaseAuctionDateDTO> CaseAuctionDates { get; set; }

        /// <summary>
        /// Together with Parties, Documents and CaseFees, receipts and check requests make up the
        /// five of the nine lists whose items hold a nested list; Notes, Tasks, CaseAuctionDates
        /// and Claims are flat.
        /// </summary>
        public List<CaseReceiptDTO> CaseReceipts { get; set; }

        public List<CaseCheckRequestDTO> CaseCheckRequests { get; set; }

        /// <summary>
        /// Claims are flat: each ClaimDTO points to its party only by PartyId.
        /// </summary>
        public List<ClaimDTO> Claims { get; set; }

        /// <summary>
        /// Builds a transfer object from a stored case, copying every scalar field and walking each
        /// child collection, including the nested ones, in its existing order.
        /// </summary>
        public static CaseDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.Case item)
        {
            // The constructor has already created all nine empty lists, so every retval Add below
            // works even for a case with no children of that kind, and an entity with empty
            // collections yields a DTO with empty lists rather than null ones.
            CaseDTO retval = new CaseDTO();

            // item must not be null: this first member access throws NullReferenceException before
            // anything is built, and likewise any null child collection on the entity throws when
            // its foreach starts.
            retval.Id = item.Id;
            retval.ParcelID = item.ParcelID;
            retval.TaxCollectorNumber = item.TaxCollectorNumber;
            retval.CreateByUserId = item.CreateByUserId;
            retval.CreateDate = item.CreateDate;
            retval.ModifyByUserId = item.ModifyByUserId;
            retval.ModifyDate = item.ModifyDate;
            retval.TaxCertificateNumber = item.TaxCertificateNumber;
            retval.SaleDate = item.SaleDate;
            retval.ApplicationDate = item.ApplicationDate;
            retval.StatusId = item.StatusId;
            retval.BaseBid = item.BaseBid;
            retval.HighBid = item.HighBid;
            retval.Surplus = item.Surplus;
            retval.FullLegal = item.FullLegal;
            retval.AuctionDateId = item.AuctionDateId;
            retval.IssuedDate = item.IssuedDate;
            retval.AssessedValue = item.AssessedValue;
            retval.VacantProperty = item.VacantProperty;
            retval.PropertyAddress1 = item.PropertyAddress1;
            retval.PropertyAddress2 = item.PropertyAddress2;
            retval.PropertyCity = item.PropertyCity;
            retval.PropertyState = item.PropertyState;
            retval.PropertyZip = item.PropertyZip;
            retval.Homestead = item.Homestead;
            retval.CaseNumber = item.CaseNumber;
            retval.SheriffPosting = item.SheriffPosting;
            retval.CountyHeld = item.CountyHeld;
            retval.SheriffFee = item.SheriffFee;
            retval.AdvertisingDates = item.AdvertisingDates;
            retval.CertificationDate = item.CertificationDate;
            retval.ReceivedDate = item.ReceivedDate;
            retval.TotalCertified = item.TotalCertified;
            retval.Line1 = item.Line1;
            retval.Line2 = item.Line2;
            retval.Line3 = item.Line3;
            retval.Line4 = item.Line4;
            retval.Line5 = item.Line5;
            retval.Line6 = item.Line6;
            retval.Line7 = item.Line7;
            retval.Location = item.Location;
            retval.ShowInSurplusList = item.ShowInSurplusList;
            retval.BidCredit = item.BidCredit;
            retval.OpeningBid = item.OpeningBid;
            retval.OnlineAuctionStatus = item.OnlineAuctionStatus;
            retval.OnlineAuctionKey = item.OnlineAuctionKey;
            retval.OnlineAuctionNeedToSend = item.OnlineAuctionNeedToSend;

            // The fields from here to CaseType follow the same pattern as those above: copied as
            // found, with no trimming, defaulting or null replacement, so a null on the entity
            // stays null on the DTO.
            retval.PagesToRecord = item.PagesToRecord;
            retval.Buildings = item.Buildings;
            retval.SurplusFundsToDisburse = item.SurplusFundsToDisburse;
            retval.SurplusFees = item.SurplusFees;
            retval.SurplusDisbursed = item.SurplusDisbursed;
            retval.SurplusRemaining = item.SurplusRemaining;
            retval.SurplusLastCalculatedDate = item.SurplusLastCalculatedDate;
            retval.CaseType = item.CaseType;

            // Nesting in the result follows the entity graph, not the ids, so PartyId and CaseId
            // are copied as they are and are never checked against the parent they end up under.
            foreach (TaxDeed.Domain.Entities.Party party in item.Parties)
            {
                // One PartyDTO per entity in enumeration order; two parties with the same Id are
                // both copied, since nothing here checks for duplicates.
                PartyDTO partydto = new PartyDTO();
                partydto.Id = party.Id;
                partydto.CaseId = party.CaseId;
                partydto.PartyName = party.PartyName;
                partydto.Address1 = party.Address1;
                partydto.Address2 = party.Address2;
                partydto.City = party.City;
                partydto.State = party.State;
                partydto.Zip = party.Zip;
                partydto.CreateByUserId = party.CreateByUserId;
                partydto.CreateDate = party.CreateDate;
                partydto.ModifyByUserId = party.ModifyByUserId;
                partydto.ModifyDate = party.ModifyDate;
                partydto.PartyTypeId = party.PartyTypeId;
                partydto.CareOf = party.CareOf;
                partydto.Phone = party.Phone;
                partydto.Fax = party.Fax;
                partydto.Email = party.Email;
                partydto.TaxNumber = party.TaxNumber;
                partydto.Business = party.Business;
                // PartyLookupId, SheriffId and OnLineAuctionNumber are carried as stored values;
                // none is resolved to another record here.
                partydto.PartyLookupId = party.PartyLookupId;
                partydto.SheriffId = party.SheriffId;
                partydto.OnLineAuctionNumber = party.OnLineAuctionNumber;
                // BadCheck is copied like any other field; no party is left out or altered because
                // of it.
                partydto.BadCheck = party.BadCheck;

                // The party is added before its addresses are filled in; this works because the
                // list holds a reference, so addresses added later still show up under it.
                retval.Parties.Add(partydto);

                // Addresses are copied in enumeration order, and Sequence is carried over
                // unchanged rather than renumbered.
                foreach (TaxDeed.Domain.Entities.PartyAddress pa in party.PartyAddresses)
                {
                    // PartyAddresses on the new PartyDTO must already be a list for the Add at the
                    // end of this loop; a null there would throw NullReferenceException.
                    PartyAddressDTO padto = new PartyAddressDTO();
                    padto.Id = pa.Id;
                    padto.PartyId = pa.PartyId;
                    padto.Address1 = pa.Address1;
                    padto.Address2 = pa.Address2;
                    padto.City = pa.City;
                    padto.State = pa.State;
                    padto.Zip = pa.Zip;
                    // The address has its own SheriffId, SheriffFee and LocalSheriff, separate
                    // from the party's SheriffId and the case's SheriffFee, and each is copied
                    // without comparing it to the others.
                    padto.SheriffId = pa.SheriffId;
                    padto.RegularMail = pa.RegularMail;
                    padto.CertifiedMail = pa.CertifiedMail;
                    padto.ForeignAddress = pa.ForeignAddress;
                    padto.CreateByUserId = pa.CreateByUserId;
                    padto.CreateDate = pa.CreateDate;
                    padto.ModifyByUserId = pa.ModifyByUserId;
                    padto.ModifyDate = pa.ModifyDate;
                    padto.LocalSheriff = pa.LocalSheriff;
                    padto.ForeignMailFee = pa.ForeignMailFee;
                    padto.SheriffFee = pa.SheriffFee;
                    padto.Country = pa.Country;
                    padto.Sequence = pa.Sequence;
                    
                    // Example: a party whose addresses enumerate with Sequence 3 then 1 yields a
                    // PartyAddresses list in that same order, 3 then 1, with no sort by Sequence.
                    partydto.PartyAddresses.Add(padto);
                }
            }

            // Documents keep their own Sequence and redaction fields; images below keep
            // ImageSequence and ImageSequenceDisplay unchanged, so display order survives the
            // round trip.
            foreach (TaxDeed.Domain.Entities.Document document in item.Documents)
            {
                // One DocumentDTO per document in enumeration order; the list is not sorted by the
                // document's Sequence.
                DocumentDTO documentdto = new DocumentDTO();
                documentdto.Id = document.Id;
                documentdto.CaseId = document.CaseId;
                documentdto.Description = document.Description;
                documentdto.CreateByUserId = document.CreateByUserId;
                documentdto.CreateDate = document.CreateDate;
                documentdto.ModifyByUserId = document.ModifyByUserId;
                documentdto.ModifyDate = document.ModifyDate;
                documentdto.DocumentTypeId = document.DocumentTypeId;
                documentdto.Sequence = document.Sequence;
                // ERecordId and ERecordStatus, like the three Redact fields after them, are passed
                // on as stored with no status check.
                documentdto.ERecordId = document.ERecordId;
                documentdto.ERecordStatus = document.ERecordStatus;
                documentdto.RedactStatus = document.RedactStatus;
                documentdto.RedactKey = document.RedactKey;
                documentdto.RedactId = document.RedactId;
                
                // Added before its images, as with parties; the images added below still appear
                // under this same object.
                retval.Documents.Add(documentdto);

                foreach (TaxDeed.Domain.Entities.DocumentImage di in document.DocumentImages)
                {
                    // DocumentImages on the new DocumentDTO must already exist for the Add at the
                    // end of this loop to work.
                    DocumentImageDTO direcordimagedto = new DocumentImageDTO();
                    direcordimagedto.Id = di.Id;
                    direcordimagedto.DocumentId = di.DocumentId;
                    // ImageShare, ImagePath and ImageExtension are copied as they stand; nothing
                    // here reads the path or fills ImageBytes from it, so an image has whatever
                    // bytes the entity already held.
                    direcordimagedto.ImageType = di.ImageType;
                    
                    direcordimagedto.ImageSequence = di.ImageSequence;
                    direcordimagedto.ImageShare = di.ImageShare;
                    direcordimagedto.ImagePath = di.ImagePath;
                    direcordimagedto.ImageExtension = di.ImageExtension;
                    // ImageBytes is assigned as it stands, so the image content travels inside the
                    // transfer object and inside any XML made from it.
                    direcordimagedto.ImageBytes = di.ImageBytes;
                    // Security, Redacted and Endorsed are copied as values only; no image is
                    // dropped or altered because of them.
                    direcordimagedto.Security = di.Security;
                    direcordimagedto.Redacted = di.Redacted;
                    direcordimagedto.Endorsed = di.Endorsed;
                    
                    // BookType, BookNumber, PageNumber and ClerkFileNumber travel as stored and
                    // are not checked against one another.
                    direcordimagedto.BookType = di.BookType;
                    direcordimagedto.BookNumber = di.BookNumber;
                    direcordimagedto.PageNumber = di.PageNumber;
                    direcordimagedto.ClerkFileNumber = di.ClerkFileNumber;
                    direcordimagedto.HasSignature = di.HasSignature;
                    direcordimagedto.BadImageQuality = di.BadImageQuality;
                    direcordimagedto.RescanImage = di.RescanImage;
                    // HideFromWeb is copied but not applied here, so hidden images are part of the
                    // DTO and its XML like any other.
                    direcordimagedto.HideFromWeb = di.HideFromWeb;
                    direcordimagedto.ImageSequenceDisplay = di.ImageSequenceDisplay;
                    // Images flagged Deleted are still copied; nothing here filters them out.
                    direcordimagedto.Deleted = di.Deleted;
                    direcordimagedto.RedactStatus = di.RedactStatus;
                    direcordimagedto.CreateByUserId = di.CreateByUserId;
                    direcordimagedto.CreateDate = di.CreateDate;
                    direcordimagedto.ModifyByUserId = di.ModifyByUserId;
                    direcordimagedto.ModifyDate = di.ModifyDate;
                    // Annotations and Hash are assigned as found; the hash is not recomputed from
                    // ImageBytes in this method.
                    direcordimagedto.Annotations = di.Annotations;
                    direcordimagedto.Hash = di.Hash;
                    documentdto.DocumentImages.Add(direcordimagedto);
                }
            }


            // Notes are flat: one NoteDTO per note, appended to retval.Notes in enumeration order
            // with no nested list to fill.
            foreach (TaxDeed.Domain.Entities.Note note in item.Notes)
            {
                NoteDTO notedto = new NoteDTO();
                notedto.Id = note.Id;
                notedto.CaseId = note.CaseId;
                notedto.NoteDate = note.NoteDate;
                notedto.Description = note.Description;
                notedto.CreateByUserId = note.CreateByUserId;
                notedto.CreateDate = note.CreateDate;
                notedto.ModifyByUserId = note.ModifyByUserId;
                notedto.ModifyDate = note.ModifyDate;
                notedto.DisplayOnWeb = note.DisplayOnWeb;
                // Sequence is copied, not used to order the list.
                notedto.Sequence = note.Sequence;
                notedto.NoteTypeId = note.NoteTypeId;
                // PartyId links the note to a party by id only; it is not resolved to a PartyDTO
                // in retval.Parties, so an id that matches none of this case's parties passes
                // through without any error here.
                notedto.PartyId = note.PartyId;
                notedto.Memo = note.Memo;
                retval.Notes.Add(notedto);
            }

            // Tasks are flat, mapped one TaskDTO per task in enumeration order.
            foreach (TaxDeed.Domain.Entities.Task task in item.Tasks)
            {
                TaskDTO taskdto = new TaskDTO();
                taskdto.Id = task.Id;
                taskdto.CaseId = task.CaseId;
                taskdto.Description = task.Description;
                taskdto.TaskDate = task.TaskDate;
                // Completed, CompletedByUserId and CompletedByDate are copied independently; a
                // task marked completed with no completing user, or the reverse, passes through as
                // it is.
                taskdto.Completed = task.Completed;
                taskdto.CompletedByUserId = task.CompletedByUserId;
                taskdto.CompletedByDate = task.CompletedByDate;
                taskdto.CreateByUserId = task.CreateByUserId;
                taskdto.CreateDate = task.CreateDate;
                taskdto.ModifyByUserId = task.ModifyByUserId;
                taskdto.ModifyDate = task.ModifyDate;
                taskdto.TaskTypeId = task.TaskTypeId;
                // As with notes, Sequence and PartyId are copied, not used for ordering or lookup.
                taskdto.Sequence = task.Sequence;
                taskdto.PartyId = task.PartyId;
                taskdto.Memo = task.Memo;
                retval.Tasks.Add(taskdto);
            }

            // Fee totals, paid and outstanding amounts are copied as stored and not recalculated,
            // so they only agree with their disbursements if the stored data already did.
            foreach (TaxDeed.Domain.Entities.CaseFee casefee in item.CaseFees)
            {
                // One CaseFeeDTO per fee, in enumeration order, added to retval before its
                // disbursements are filled in.
                CaseFeeDTO casefeedto = new CaseFeeDTO();
                casefeedto.Id = casefee.Id;
                casefeedto.CaseId = casefee.CaseId;
                casefeedto.FeeId = casefee.FeeId;
                // TotalFee, AmountPaid, AmountOutstanding, TotalAmount, DisburseAmount and
                // ReceiptAmount are six separate stored amounts; TotalFee 100, AmountPaid 40 and
                // AmountOutstanding 60 arrive exactly so, and an AmountOutstanding of 0 would
                // arrive as 0 too, since no subtraction happens here.
                casefeedto.TotalFee = casefee.TotalFee;
                casefeedto.AmountPaid = casefee.AmountPaid;
                casefeedto.AmountOutstanding = casefee.AmountOutstanding;
                casefeedto.CreateByUserId = casefee.CreateByUserId;
                casefeedto.CreateDate = casefee.CreateDate;
                casefeedto.ModifyByUserId = casefee.ModifyByUserId;
                casefeedto.ModifyDate = casefee.ModifyDate;
                casefeedto.Description = casefee.Description;
                // CalcLog and ProgramControl are copied as found; this class neither writes to the
                // log nor acts on ProgramControl.
                casefeedto.CalcLog = casefee.CalcLog;
                casefeedto.TotalAmount = casefee.TotalAmount;
                casefeedto.DisburseAmount = casefee.DisburseAmount;
                casefeedto.ReceiptAmount = casefee.ReceiptAmount;
                casefeedto.ProgramControl = casefee.ProgramControl;
                casefeedto.Sequence = casefee.Sequence;
                casefeedto.FeeDate = casefee.FeeDate;
                // Surplus and PaidOutofDeposit belong to the fee row and are separate from the
                // case-level Surplus copied earlier.
                casefeedto.Surplus = casefee.Surplus;
                casefeedto.PaidOutofDeposit = casefee.PaidOutofDeposit;

                retval.CaseFees.Add(casefeedto);

                // Disbursements hang under their fee; CaseFeeId is copied, not taken from the
                // parent fee.
                foreach (TaxDeed.Domain.Entities.CaseFeeDisbursement cfd in casefee.CaseFeeDisbursements)
                {
                    // CaseFeeDisbursements on the new CaseFeeDTO must already exist for the Add at
                    // the end of this loop.
                    CaseFeeDisbursementDTO cfddto = new CaseFeeDisbursementDTO();
                    cfddto.Id = cfd.Id;
                    cfddto.CaseFeeId = cfd.CaseFeeId;
                    cfddto.FeeDisbursementId = cfd.FeeDisbursementId;
                    cfddto.GLNumberId = cfd.GLNumberId;
                    cfddto.TotalDisbursement = cfd.TotalDisbursement;
                    cfddto.AmountPaid = cfd.AmountPaid;
                    cfddto.AmountOutstanding = cfd.AmountOutstanding;
                    // VariableName through VariableType are copied as data; no formula or variable
                    // is evaluated in this class, so CalculatedAmount below is whatever was
                    // stored.
                    cfddto.VariableName = cfd.VariableName;
                    cfddto.BaseValue = cfd.BaseValue;
                    cfddto.DateVariable = cfd.DateVariable;
                    cfddto.FormulaFunction = cfd.FormulaFunction;
                    cfddto.CalcBasedOn = cfd.CalcBasedOn;
                    cfddto.VariableType = cfd.VariableType;
                    cfddto.CalculatedAmount = cfd.CalculatedAmount;
                    // OverridenAmount and the Overriden flag are both copied alongside
                    // CalculatedAmount; which one counts is not decided here, so all three reach
                    // the DTO even when Overriden is false.
                    cfddto.OverridenAmount = cfd.OverridenAmount;
                    cfddto.Overriden = cfd.Overriden;
                    // MinAmount and MaxAmount are not applied: a CalculatedAmount of 150 with
                    // MaxAmount 100 arrives as 150.
                    cfddto.MinAmount = cfd.MinAmount;
                    cfddto.MaxAmount = cfd.MaxAmount;
                    cfddto.AddToTotal = cfd.AddToTotal;
                    cfddto.Disburse = cfd.Disburse;
                    cfddto.ShowToUser = cfd.ShowToUser;
                    // DisplayOrder is copied, but the list is built in enumeration order, not
                    // sorted by it.
                    cfddto.DisplayOrder = cfd.DisplayOrder;
                    cfddto.CalculationDetail = cfd.CalculationDetail;
                    cfddto.CreateByUserId = cfd.CreateByUserId;
                    cfddto.CreateDate = cfd.CreateDate;
                    cfddto.ModifyByUserId = cfd.ModifyByUserId;
                    cfddto.ModifyDate = cfd.ModifyDate;
                    // The CR amounts are a second paid and outstanding pair, copied next to
                    // AmountPaid and AmountOutstanding without being combined with them.
                    cfddto.AmountPaidCR = cfd.AmountPaidCR;
                    cfddto.AmountOutstandingCR = cfd.AmountOutstandingCR;
                    
                    casefeedto.CaseFeeDisbursements.Add(cfddto);
                }
            }

            // Each auction date row carries its own bidder and new owner details, separate from
            // the case's Parties.
            foreach (TaxDeed.Domain.Entities.CaseAuctionDate caseauctiondate in item.CaseAuctionDates)
            {
                // Auction date rows are flat: one CaseAuctionDateDTO per row in enumeration order,
                // with no reference to the case's own SaleDate or AuctionDateId.
                CaseAuctionDateDTO caseauctiondatedto = new CaseAuctionDateDTO();
                caseauctiondatedto.Id = caseauctiondate.Id;
                caseauctiondatedto.CaseId = caseauctiondate.CaseId;
                caseauctiondatedto.AuctionSaleDate = caseauctiondate.AuctionSaleDate;
                // The four advertising date fields are copied one by one; none is derived from
                // AuctionSaleDate here.
                caseauctiondatedto.AdvertisingDate1 = caseauctiondate.AdvertisingDate1;
                caseauctiondatedto.AdvertisingDate2 = caseauctiondate.AdvertisingDate2;
                caseauctiondatedto.AdvertisingDate3 = caseauctiondate.AdvertisingDate3;
                caseauctiondatedto.AdvertisingDate4 = caseauctiondate.AdvertisingDate4;
                caseauctiondatedto.CreateByUserId = caseauctiondate.CreateByUserId;
                caseauctiondatedto.CreateDate = caseauctiondate.CreateDate;
                caseauctiondatedto.ModifyByUserId = caseauctiondate.ModifyByUserId;
                caseauctiondatedto.ModifyDate = caseauctiondate.ModifyDate;
                caseauctiondatedto.AuctionDateId = caseauctiondate.AuctionDateId;
                // BidderBid and BidderDeposit are copied as stored and not compared with the
                // case's HighBid, BaseBid or OpeningBid.
                caseauctiondatedto.BidderBid = caseauctiondate.BidderBid;
                caseauctiondatedto.BidderDeposit = caseauctiondate.BidderDeposit;
                caseauctiondatedto.BidderName = caseauctiondate.BidderName;
                caseauctiondatedto.BidderPhone = caseauctiondate.BidderPhone;
                caseauctiondatedto.BidderAddress1 = caseauctiondate.BidderAddress1;
                caseauctiondatedto.BidderAddress2 = caseauctiondate.BidderAddress2;
                caseauctiondatedto.BidderCity = caseauctiondate.BidderCity;
                caseauctiondatedto.BidderState = caseauctiondate.BidderState;
                caseauctiondatedto.BidderZip = caseauctiondate.BidderZip;
                // Status, Struck, NoBids and Resale are copied as separate values, so any
                // combination of them passes through unchanged.
                caseauctiondatedto.Status = caseauctiondate.Status;
                caseauctiondatedto.Struck = caseauctiondate.Struck;
                caseauctiondatedto.NoBids = caseauctiondate.NoBids;
                caseauctiondatedto.Resale = caseauctiondate.Resale;
                caseauctiondatedto.LOLA = caseauctiondate.LOLA;
                caseauctiondatedto.DateLettersMailed = caseauctiondate.DateLettersMailed;
                caseauctiondatedto.PaymentTypeId = caseauctiondate.PaymentTypeId;
                caseauctiondatedto.PaymentReferenceNumber = caseauctiondate.PaymentReferenceNumber;
                caseauctiondatedto.RecordingPages = caseauctiondate.RecordingPages;
                caseauctiondatedto.OneTimeReAddDate = caseauctiondate.OneTimeReAddDate;
                // BidderOnlineAuctionNumber is held here as a value, not matched to any party's
                // OnLineAuctionNumber.
                caseauctiondatedto.BidderOnlineAuctionNumber = caseauctiondate.BidderOnlineAuctionNumber;
                caseauctiondatedto.NewOwnerName = caseauctiondate.NewOwnerName;
                caseauctiondatedto.NewOwnerPhone = caseauctiondate.NewOwnerPhone;
                caseauctiondatedto.NewOwnerAddress1 = caseauctiondate.NewOwnerAddress1;
                caseauctiondatedto.NewOwnerAddress2 = caseauctiondate.NewOwnerAddress2;
                caseauctiondatedto.NewOwnerCity = caseauctiondate.NewOwnerCity;
                caseauctiondatedto.NewOwnerState = caseauctiondate.NewOwnerState;
                caseauctiondatedto.NewOwnerZip = caseauctiondate.NewOwnerZip;
                // DepositPaymentBreakdown is copied as a single field; its contents are not parsed
                // or totalled against BidderDeposit here.
                caseauctiondatedto.DepositPaymentBreakdown = caseauctiondate.DepositPaymentBreakdown;
                
                retval.CaseAuctionDates.Add(caseauctiondatedto);
            }

            // Receipt fees point to case fees only by CaseFeeId; no reference to the CaseFeeDTO
            // objects above is made.
            foreach (TaxDeed.Domain.Entities.CaseReceipt caserec in item.CaseReceipts)
            {
                // One CaseReceiptDTO per receipt, in enumeration order, added to retval before its
                // fees.
                CaseReceiptDTO caserecdto = new CaseReceiptDTO();
                caserecdto.Id = caserec.Id;
                caserecdto.CaseId = caserec.CaseId;
                // ReceiptId and Id are two distinct values on the row and both are kept.
                caserecdto.ReceiptId = caserec.ReceiptId;
                caserecdto.CreateByUserId = caserec.CreateByUserId;
                caserecdto.CreateDate = caserec.CreateDate;
                caserecdto.ModifyByUserId = caserec.ModifyByUserId;
                caserecdto.ModifyDate = caserec.ModifyDate;
                // PartyId points to a party by id only, as on notes and tasks.
                caserecdto.PartyId = caserec.PartyId;
                
                retval.CaseReceipts.Add(caserecdto);

                foreach (TaxDeed.Domain.Entities.CaseReceiptFee caserecfee in caserec.CaseReceiptFees)
                {
                    // CaseReceiptFees on the new CaseReceiptDTO must already exist for the Add at
                    // the end of this loop.
                    CaseReceiptFeeDTO caserecfeedto = new CaseReceiptFeeDTO();
                    caserecfeedto.Id = caserecfee.Id;
                    caserecfeedto.CaseReceiptId = caserecfee.CaseReceiptId;
                    // Example: a receipt fee with CaseFeeId 7 and Amount 25 still says 7 and 25 in
                    // the DTO, and whichever CaseFeeDTO has Id 7 is not updated by it.
                    caserecfeedto.CaseFeeId = caserecfee.CaseFeeId;
                    caserecfeedto.Amount = caserecfee.Amount;
                    caserecfeedto.CreateByUserId = caserecfee.CreateByUserId;
                    caserecfeedto.CreateDate = caserecfee.CreateDate;
                    caserecfeedto.ModifyByUserId = caserecfee.ModifyByUserId;
                    caserecfeedto.ModifyDate = caserecfee.ModifyDate;

                    // Receipt fee amounts are not summed anywhere here; the receipt row carries no
                    // amount field in this mapping, only its fees do.
                    caserecdto.CaseReceiptFees.Add(caserecfeedto);
                }
            }

            // Check request fees likewise point to fees only by CaseFeeId.
            foreach (TaxDeed.Domain.Entities.CaseCheckRequest casecheckrequest in item.CaseCheckRequests)
            {
                // One CaseCheckRequestDTO per request, in enumeration order, added before its
                // fees.
                CaseCheckRequestDTO casecheckrequestdto = new CaseCheckRequestDTO();
                casecheckrequestdto.Id = casecheckrequest.Id;
                casecheckrequestdto.CaseId = casecheckrequest.CaseId;
                casecheckrequestdto.CheckRequestId = casecheckrequest.CheckRequestId;
                // The request Amount is copied independently of its fee lines: a request of 100
                // with fees of 60 and 30 maps as 100, 60 and 30, with no check that they agree.
                casecheckrequestdto.Amount = casecheckrequest.Amount;
                casecheckrequestdto.PartyId = casecheckrequest.PartyId;
                casecheckrequestdto.CreateByUserId = casecheckrequest.CreateByUserId;
                casecheckrequestdto.CreateDate = casecheckrequest.CreateDate;
                casecheckrequestdto.ModifyByUserId = casecheckrequest.ModifyByUserId;
                casecheckrequestdto.ModifyDate = casecheckrequest.ModifyDate;
                // Status, CheckNumber and CheckDate are copied as found; a request with no check
                // yet passes through with whatever those fields hold.
                casecheckrequestdto.Status = casecheckrequest.Status;
                casecheckrequestdto.CheckNumber = casecheckrequest.CheckNumber;
                casecheckrequestdto.CheckDate = casecheckrequest.CheckDate;

                retval.CaseCheckRequests.Add(casecheckrequestdto);

                // CaseCheckRequestFees on the new DTO must already exist for the Add at the end of
                // this loop to succeed.
                foreach (TaxDeed.Domain.Entities.CaseCheckRequestFee cscf in casecheckrequest.CaseCheckRequestFees)
                {
                    CaseCheckRequestFeeDTO cscfdto = new CaseCheckRequestFeeDTO();
                    cscfdto.Id = cscf.Id;
                    cscfdto.CaseCheckRequestId = cscf.CaseCheckRequestId;
                    cscfdto.CaseFeeId = cscf.CaseFeeId;
                    cscfdto.Amount = cscf.Amount;
                    cscfdto.CreateByUserId = cscf.CreateByUserId;
                    cscfdto.CreateDate = cscf.CreateDate;
                    cscfdto.ModifyByUserId = cscf.ModifyByUserId;
                    cscfdto.ModifyDate = cscf.ModifyDate;

                    casecheckrequestdto.CaseCheckRequestFees.Add(cscfdto);
                }
            }

            // Claims are flat and mapped in enumeration order, one ClaimDTO each.
            foreach (TaxDeed.Domain.Entities.Claim claim in item.Claims)
            {
                ClaimDTO claimdto = new ClaimDTO();
                claimdto.Id = claim.Id;
                claimdto.CaseId = claim.CaseId;
                claimdto.ReceivedDate = claim.ReceivedDate;
                claimdto.Description = claim.Description;
                claimdto.Amount = claim.Amount;
                claimdto.PartyId = claim.PartyId;
                // ClaimStatusId, DecisionDate and DecisionReason are copied separately, so a claim
                // with a status id but no decision date passes through as it is.
                claimdto.ClaimStatusId = claim.ClaimStatusId;
                claimdto.DecisionDate = claim.DecisionDate;
                claimdto.CreateByUserId = claim.CreateByUserId;
                claimdto.CreateDate = claim.CreateDate;
                claimdto.ModifyByUserId = claim.ModifyByUserId;
                claimdto.ModifyDate = claim.ModifyDate;
                claimdto.DecisionReason = claim.DecisionReason;

                retval.Claims.Add(claimdto);
            }

            // The returned DTO and its children are new objects; the entity is only read, and none
            // of its fields or collections is assigned here.
            return retval;
        }


        /// <summary>
        /// Reverse of GetDTOFromDomainEntity: builds a new entity graph from a transfer object,
        /// field for field, with the same nesting and order.
        /// </summary>
        public static TaxDeed.Domain.Entities.Case GetDomainEntityFromDTO(CaseDTO item)
        {
            // Each Add below needs the new entity's child collections to exist already; a null
            // collection throws.
            TaxDeed.Domain.Entities.Case retval = new TaxDeed.Domain.Entities.Case();

            // Ids are copied as they are, so the result carries the keys of the rows it was taken
            // from, or zero where the DTO had none.
            retval.Id = item.Id;
            retval.ParcelID = item.ParcelID;
            retval.TaxCollectorNumber = item.TaxCollectorNumber;
            // CreateByUserId and CreateDate on the entity take the DTO's values even when those
            // are 0 and DateTime.MinValue from an unfilled DTO; no current user or time is
            // supplied here.
            retval.CreateByUserId = item.CreateByUserId;
            retval.CreateDate = item.CreateDate;
            // ModifyByUserId and ModifyDate are likewise copied, not stamped, so mapping back does
            // not mark the case as changed.
            retval.ModifyByUserId = item.ModifyByUserId;
            retval.ModifyDate = item.ModifyDate;
            retval.TaxCertificateNumber = item.TaxCertificateNumber;
            retval.SaleDate = item.SaleDate;
            retval.ApplicationDate = item.ApplicationDate;
            retval.StatusId = item.StatusId;
            retval.BaseBid = item.BaseBid;
            retval.HighBid = item.HighBid;
            retval.Surplus = item.Surplus;
            retval.FullLegal = item.FullLegal;
            retval.AuctionDateId = item.AuctionDateId;
            retval.IssuedDate = item.IssuedDate;
            retval.AssessedValue = item.AssessedValue;
            retval.VacantProperty = item.VacantProperty;
            retval.PropertyAddress1 = item.PropertyAddress1;
            retval.PropertyAddress2 = item.PropertyAddress2;
            retval.PropertyCity = item.PropertyCity;
            retval.PropertyState = item.PropertyState;
            retval.PropertyZip = item.PropertyZip;
            retval.Homestead = item.Homestead;
            retval.CaseNumber = item.CaseNumber;
            retval.SheriffPosting = item.SheriffPosting;
            retval.CountyHeld = item.CountyHeld;
            retval.SheriffFee = item.SheriffFee;
            retval.AdvertisingDates = item.AdvertisingDates;
            retval.CertificationDate = item.CertificationDate;
            retval.ReceivedDate = item.ReceivedDate;
            retval.TotalCertified = item.TotalCertified;
            retval.Line1 = item.Line1;
            retval.Line2 = item.Line2;
            retval.Line3 = item.Line3;
            retval.Line4 = item.Line4;
            retval.Line5 = item.Line5;
            retval.Line6 = item.Line6;
            retval.Line7 = item.Line7;
            retval.Location = item.Location;
            retval.ShowInSurplusList = item.ShowInSurplusList;
            retval.BidCredit = item.BidCredit;
            retval.OpeningBid = item.OpeningBid;
            retval.OnlineAuctionStatus = item.OnlineAuctionStatus;
            retval.OnlineAuctionKey = item.OnlineAuctionKey;
            retval.OnlineAuctionNeedToSend = item.OnlineAuctionNeedToSend;

            // The remaining scalars through CaseType are the same set the forward mapping writes,
            // so a DTO made by GetDTOFromDomainEntity maps back to an entity with equal scalar
            // values.
            retval.PagesToRecord = item.PagesToRecord;
            retval.Buildings = item.Buildings;
            retval.SurplusFundsToDisburse = item.SurplusFundsToDisburse;
            retval.SurplusFees = item.SurplusFees;
            retval.SurplusDisbursed = item.SurplusDisbursed;
            retval.SurplusRemaining = item.SurplusRemaining;
            retval.SurplusLastCalculatedDate = item.SurplusLastCalculatedDate;
            retval.CaseType = item.CaseType;


            // The local names ending in dto hold entities here; the names are kept from the
            // forward mapping.
            foreach (PartyDTO party in item.Parties)
            {
                // One new Party per PartyDTO; with two DTO parties the entity list gains two
                // entries, appended after anything the new Case already held.
                TaxDeed.Domain.Entities.Party partydto = new TaxDeed.Domain.Entities.Party();
                partydto.Id = party.Id;
                // CaseId comes from the DTO and is not overwritten with retval.Id, so a party
                // whose CaseId differs from the case Id keeps its own value.
                partydto.CaseId = party.CaseId;
                partydto.PartyName = party.PartyName;
                partydto.Address1 = party.Address1;
                partydto.Address2 = party.Address2;
                partydto.City = party.City;
                partydto.State = party.State;
                partydto.Zip = party.Zip;
                partydto.CreateByUserId = party.CreateByUserId;
                partydto.CreateDate = party.CreateDate;
                partydto.ModifyByUserId = party.ModifyByUserId;
                partydto.ModifyDate = party.ModifyDate;
                partydto.PartyTypeId = party.PartyTypeId;
                partydto.CareOf = party.CareOf;
                partydto.Phone = party.Phone;
                partydto.Fax = party.Fax;
                partydto.Email = party.Email;
                partydto.TaxNumber = party.TaxNumber;
                partydto.Business = party.Business;
                partydto.PartyLookupId = party.PartyLookupId;
                partydto.SheriffId = party.SheriffId;
                partydto.OnLineAuctionNumber = party.OnLineAuctionNumber;
                partydto.BadCheck = party.BadCheck;

                // As in the forward mapping, the parent is added first and filled with children
                // afterwards through the shared reference.
                retval.Parties.Add(partydto);

                foreach (PartyAddressDTO pa in party.PartyAddresses)
                {
                    // New PartyAddress entities are appended in list order; the PartyAddresses
                    // collection on a new Party must exist for the Add at the end of this loop.
                    TaxDeed.Domain.Entities.PartyAddress padto = new TaxDeed.Domain.Entities.PartyAddress();
                    padto.Id = pa.Id;
                    padto.PartyId = pa.PartyId;
                    padto.Address1 = pa.Address1;
                    padto.Address2 = pa.Address2;
                    padto.City = pa.City;
                    padto.State = pa.State;
                    padto.Zip = pa.Zip;
                    padto.SheriffId = pa.SheriffId;
                    padto.RegularMail = pa.RegularMail;
                    padto.CertifiedMail = pa.CertifiedMail;
                    padto.ForeignAddress = pa.ForeignAddress;
                    padto.CreateByUserId = pa.CreateByUserId;
                    padto.CreateDate = pa.CreateDate;
                    padto.ModifyByUserId = pa.ModifyByUserId;
                    padto.ModifyDate = pa.ModifyDate;
                    padto.LocalSheriff = pa.LocalSheriff;
                    padto.ForeignMailFee = pa.ForeignMailFee;
                    padto.SheriffFee = pa.SheriffFee;
                    padto.Country = pa.Country;
                    padto.Sequence = pa.Sequence;

                    partydto.PartyAddresses.Add(padto);
                }
            }

            foreach (DocumentDTO document in item.Documents)
            {
                // Documents are rebuilt in DTO list order, and each then gets its images in their
                // list order.
                TaxDeed.Domain.Entities.Document documentdto = new TaxDeed.Domain.Entities.Document();
                documentdto.Id = document.Id;
                documentdto.CaseId = document.CaseId;
                documentdto.Description = document.Description;
                documentdto.CreateByUserId = document.CreateByUserId;
                documentdto.CreateDate = document.CreateDate;
                documentdto.ModifyByUserId = document.ModifyByUserId;
                documentdto.ModifyDate = document.ModifyDate;
                documentdto.DocumentTypeId = document.DocumentTypeId;
                documentdto.Sequence = document.Sequence;
                documentdto.ERecordId = document.ERecordId;
                documentdto.ERecordStatus = document.ERecordStatus;
                documentdto.RedactStatus = document.RedactStatus;
                documentdto.RedactKey = document.RedactKey;
                documentdto.RedactId = document.RedactId;

                // Added before its images so the images below attach to this same object.
                retval.Documents.Add(documentdto);

                foreach (DocumentImageDTO di in document.DocumentImages)
                {
                    // The DocumentImages collection on a new Document must exist for the Add at
                    // the end of this loop.
                    TaxDeed.Domain.Entities.DocumentImage direcordimagedto = new TaxDeed.Domain.Entities.DocumentImage();
                    direcordimagedto.Id = di.Id;
                    direcordimagedto.DocumentId = di.DocumentId;
                    direcordimagedto.ImageType = di.ImageType;

                    direcordimagedto.ImageSequence = di.ImageSequence;
                    direcordimagedto.ImageShare = di.ImageShare;
                    direcordimagedto.ImagePath = di.ImagePath;
                    direcordimagedto.ImageExtension = di.ImageExtension;
                    // Whatever ImageBytes the DTO holds, including null, is assigned; an empty
                    // value is not filled from ImagePath.
                    direcordimagedto.ImageBytes = di.ImageBytes;
                    direcordimagedto.Security = di.Security;
                    direcordimagedto.Redacted = di.Redacted;
                    direcordimagedto.Endorsed = di.Endorsed;

                    direcordimagedto.BookType = di.BookType;
                    direcordimagedto.BookNumber = di.BookNumber;
                    direcordimagedto.PageNumber = di.PageNumber;
                    direcordimagedto.ClerkFileNumber = di.ClerkFileNumber;
                    direcordimagedto.HasSignature = di.HasSignature;
                    direcordimagedto.BadImageQuality = di.BadImageQuality;
                    direcordimagedto.RescanImage = di.RescanImage;
                    direcordimagedto.HideFromWeb = di.HideFromWeb;
                    direcordimagedto.ImageSequenceDisplay = di.ImageSequenceDisplay;
                    // Images flagged Deleted are rebuilt as entities too, just as the forward
                    // mapping copies them.
                    direcordimagedto.Deleted = di.Deleted;
                    direcordimagedto.RedactStatus = di.RedactStatus;
                    direcordimagedto.CreateByUserId = di.CreateByUserId;
                    direcordimagedto.CreateDate = di.CreateDate;
                    direcordimagedto.ModifyByUserId = di.ModifyByUserId;
                    direcordimagedto.ModifyDate = di.ModifyDate;
                    direcordimagedto.Annotations = di.Annotations;
                    // Hash is not recomputed here either.
                    direcordimagedto.Hash = di.Hash;
                    documentdto.DocumentImages.Add(direcordimagedto);
                }
            }


            // Notes are rebuilt flat, one entity per NoteDTO, in list order.
            foreach (NoteDTO note in item.Notes)
            {
                TaxDeed.Domain.Entities.Note notedto = new TaxDeed.Domain.Entities.Note();
                notedto.Id = note.Id;
                notedto.CaseId = note.CaseId;
                notedto.NoteDate = note.NoteDate;
                notedto.Description = note.Description;
                notedto.CreateByUserId = note.CreateByUserId;
                notedto.CreateDate = note.CreateDate;
                notedto.ModifyByUserId = note.ModifyByUserId;
                notedto.ModifyDate = note.ModifyDate;
                notedto.DisplayOnWeb = note.DisplayOnWeb;
                notedto.Sequence = note.Sequence;
                notedto.NoteTypeId = note.NoteTypeId;
                // PartyId stays an id; it is not tied to any Party created above.
                notedto.PartyId = note.PartyId;
                notedto.Memo = note.Memo;
                retval.Notes.Add(notedto);
            }

            // Tasks likewise: one entity per TaskDTO in list order.
            foreach (TaskDTO task in item.Tasks)
            {
                TaxDeed.Domain.Entities.Task taskdto = new TaxDeed.Domain.Entities.Task();
                taskdto.Id = task.Id;
                taskdto.CaseId = task.CaseId;
                taskdto.Description = task.Description;
                taskdto.TaskDate = task.TaskDate;
                // Completion fields pass through as a group without any check among them.
                taskdto.Completed = task.Completed;
                taskdto.CompletedByUserId = task.CompletedByUserId;
                taskdto.CompletedByDate = task.CompletedByDate;
                taskdto.CreateByUserId = task.CreateByUserId;
                taskdto.CreateDate = task.CreateDate;
                taskdto.ModifyByUserId = task.ModifyByUserId;
                taskdto.ModifyDate = task.ModifyDate;
                taskdto.TaskTypeId = task.TaskTypeId;
                taskdto.Sequence = task.Sequence;
                taskdto.PartyId = task.PartyId;
                taskdto.Memo = task.Memo;
                retval.Tasks.Add(taskdto);
            }

            // Fee amounts are taken as given; nothing here checks that disbursements add up to the
            // fee totals.
            foreach (CaseFeeDTO casefee in item.CaseFees)
            {
                // One CaseFee per CaseFeeDTO; its amounts and CalcLog arrive as the DTO holds
                // them.
                TaxDeed.Domain.Entities.CaseFee casefeedto = new TaxDeed.Domain.Entities.CaseFee();
                casefeedto.Id = casefee.Id;
                casefeedto.CaseId = casefee.CaseId;
                casefeedto.FeeId = casefee.FeeId;
                casefeedto.TotalFee = casefee.TotalFee;
                casefeedto.AmountPaid = casefee.AmountPaid;
                casefeedto.AmountOutstanding = casefee.AmountOutstanding;
                casefeedto.CreateByUserId = casefee.CreateByUserId;
                casefeedto.CreateDate = casefee.CreateDate;
                casefeedto.ModifyByUserId = casefee.ModifyByUserId;
                casefeedto.ModifyDate = casefee.ModifyDate;
                casefeedto.Description = casefee.Description;
                casefeedto.CalcLog = casefee.CalcLog;
                casefeedto.TotalAmount = casefee.TotalAmount;
                casefeedto.DisburseAmount = casefee.DisburseAmount;
                casefeedto.ReceiptAmount = casefee.ReceiptAmount;
                casefeedto.ProgramControl = casefee.ProgramControl;
                casefeedto.Sequence = casefee.Sequence;
                casefeedto.FeeDate = casefee.FeeDate;
                casefeedto.Surplus = casefee.Surplus;
                casefeedto.PaidOutofDeposit = casefee.PaidOutofDeposit;

                // Added before its disbursements, which attach through the shared reference.
                retval.CaseFees.Add(casefeedto);

                foreach (CaseFeeDisbursementDTO cfd in casefee.CaseFeeDisbursements)
                {
                    // The CaseFeeDisbursements collection on a new CaseFee must exist for the Add
                    // at the end of this loop.
                    TaxDeed.Domain.Entities.CaseFeeDisbursement cfddto = new TaxDeed.Domain.Entities.CaseFeeDisbursement();
                    cfddto.Id = cfd.Id;
                    cfddto.CaseFeeId = cfd.CaseFeeId;
                    cfddto.FeeDisbursementId = cfd.FeeDisbursementId;
                    cfddto.GLNumberId = cfd.GLNumberId;
                    cfddto.TotalDisbursement = cfd.TotalDisbursement;
                    cfddto.AmountPaid = cfd.AmountPaid;
                    cfddto.AmountOutstanding = cfd.AmountOutstanding;
                    cfddto.VariableName = cfd.VariableName;
                    cfddto.BaseValue = cfd.BaseValue;
                    cfddto.DateVariable = cfd.DateVariable;
                    cfddto.FormulaFunction = cfd.FormulaFunction;
                    cfddto.CalcBasedOn = cfd.CalcBasedOn;
                    cfddto.VariableType = cfd.VariableType;
                    // CalculatedAmount, OverridenAmount and Overriden come back as three values;
                    // nothing here picks one or applies MinAmount and MaxAmount.
                    cfddto.CalculatedAmount = cfd.CalculatedAmount;
                    cfddto.OverridenAmount = cfd.OverridenAmount;
                    cfddto.Overriden = cfd.Overriden;
                    cfddto.MinAmount = cfd.MinAmount;
                    cfddto.MaxAmount = cfd.MaxAmount;
                    cfddto.AddToTotal = cfd.AddToTotal;
                    cfddto.Disburse = cfd.Disburse;
                    cfddto.ShowToUser = cfd.ShowToUser;
                    cfddto.DisplayOrder = cfd.DisplayOrder;
                    cfddto.CalculationDetail = cfd.CalculationDetail;
                    cfddto.CreateByUserId = cfd.CreateByUserId;
                    cfddto.CreateDate = cfd.CreateDate;
                    cfddto.ModifyByUserId = cfd.ModifyByUserId;
                    cfddto.ModifyDate = cfd.ModifyDate;
                    cfddto.AmountPaidCR = cfd.AmountPaidCR;
                    cfddto.AmountOutstandingCR = cfd.AmountOutstandingCR;

                    casefeedto.CaseFeeDisbursements.Add(cfddto);
                }
            }

            foreach (CaseAuctionDateDTO caseauctiondate in item.CaseAuctionDates)
            {
                // Auction date rows are rebuilt flat, with bidder and new owner fields copied as
                // they are.
                TaxDeed.Domain.Entities.CaseAuctionDate caseauctiondatedto = new TaxDeed.Domain.Entities.CaseAuctionDate();
                caseauctiondatedto.Id = caseauctiondate.Id;
                caseauctiondatedto.CaseId = caseauctiondate.CaseId;
                caseauctiondatedto.AuctionSaleDate = caseauctiondate.AuctionSaleDate;
                caseauctiondatedto.AdvertisingDate1 = caseauctiondate.AdvertisingDate1;
                caseauctiondatedto.AdvertisingDate2 = caseauctiondate.AdvertisingDate2;
                caseauctiondatedto.AdvertisingDate3 = caseauctiondate.AdvertisingDate3;
                caseauctiondatedto.AdvertisingDate4 = caseauctiondate.AdvertisingDate4;
                caseauctiondatedto.CreateByUserId = caseauctiondate.CreateByUserId;
                caseauctiondatedto.CreateDate = caseauctiondate.CreateDate;
                caseauctiondatedto.ModifyByUserId = caseauctiondate.ModifyByUserId;
                caseauctiondatedto.ModifyDate = caseauctiondate.ModifyDate;
                caseauctiondatedto.AuctionDateId = caseauctiondate.AuctionDateId;
                caseauctiondatedto.BidderBid = caseauctiondate.BidderBid;
                caseauctiondatedto.BidderDeposit = caseauctiondate.BidderDeposit;
                caseauctiondatedto.BidderName = caseauctiondate.BidderName;
                caseauctiondatedto.BidderPhone = caseauctiondate.BidderPhone;
                caseauctiondatedto.BidderAddress1 = caseauctiondate.BidderAddress1;
                caseauctiondatedto.BidderAddress2 = caseauctiondate.BidderAddress2;
                caseauctiondatedto.BidderCity = caseauctiondate.BidderCity;
                caseauctiondatedto.BidderState = caseauctiondate.BidderState;
                caseauctiondatedto.BidderZip = caseauctiondate.BidderZip;
                caseauctiondatedto.Status = caseauctiondate.Status;
                caseauctiondatedto.Struck = caseauctiondate.Struck;
                caseauctiondatedto.NoBids = caseauctiondate.NoBids;
                caseauctiondatedto.Resale = caseauctiondate.Resale;
                caseauctiondatedto.LOLA = caseauctiondate.LOLA;
                caseauctiondatedto.DateLettersMailed = caseauctiondate.DateLettersMailed;
                caseauctiondatedto.PaymentTypeId = caseauctiondate.PaymentTypeId;
                caseauctiondatedto.PaymentReferenceNumber = caseauctiondate.PaymentReferenceNumber;
                caseauctiondatedto.RecordingPages = caseauctiondate.RecordingPages;
                caseauctiondatedto.OneTimeReAddDate = caseauctiondate.OneTimeReAddDate;
                caseauctiondatedto.BidderOnlineAuctionNumber = caseauctiondate.BidderOnlineAuctionNumber;
                caseauctiondatedto.NewOwnerName = caseauctiondate.NewOwnerName;
                caseauctiondatedto.NewOwnerPhone = caseauctiondate.NewOwnerPhone;
                caseauctiondatedto.NewOwnerAddress1 = caseauctiondate.NewOwnerAddress1;
                caseauctiondatedto.NewOwnerAddress2 = caseauctiondate.NewOwnerAddress2;
                caseauctiondatedto.NewOwnerCity = caseauctiondate.NewOwnerCity;
                caseauctiondatedto.NewOwnerState = caseauctiondate.NewOwnerState;
                caseauctiondatedto.NewOwnerZip = caseauctiondate.NewOwnerZip;
                caseauctiondatedto.DepositPaymentBreakdown = caseauctiondate.DepositPaymentBreakdown;

                retval.CaseAuctionDates.Add(caseauctiondatedto);
            }

            foreach (CaseReceiptDTO caserec in item.CaseReceipts)
            {
                // One CaseReceipt per DTO, added before its fees.
                TaxDeed.Domain.Entities.CaseReceipt caserecdto = new TaxDeed.Domain.Entities.CaseReceipt();
                caserecdto.Id = caserec.Id;
                caserecdto.CaseId = caserec.CaseId;
                caserecdto.ReceiptId = caserec.ReceiptId;
                caserecdto.CreateByUserId = caserec.CreateByUserId;
                caserecdto.CreateDate = caserec.CreateDate;
                caserecdto.ModifyByUserId = caserec.ModifyByUserId;
                caserecdto.ModifyDate = caserec.ModifyDate;
                caserecdto.PartyId = caserec.PartyId;

                retval.CaseReceipts.Add(caserecdto);

                foreach (CaseReceiptFeeDTO caserecfee in caserec.CaseReceiptFees)
                {
                    TaxDeed.Domain.Entities.CaseReceiptFee caserecfeedto = new TaxDeed.Domain.Entities.CaseReceiptFee();
                    caserecfeedto.Id = caserecfee.Id;
                    caserecfeedto.CaseReceiptId = caserecfee.CaseReceiptId;
                    // CaseFeeId is an id only; it is not linked to any CaseFee object created
                    // above, even when one with that Id exists in retval.CaseFees.
                    caserecfeedto.CaseFeeId = caserecfee.CaseFeeId;
                    caserecfeedto.Amount = caserecfee.Amount;
                    caserecfeedto.CreateByUserId = caserecfee.CreateByUserId;
                    caserecfeedto.CreateDate = caserecfee.CreateDate;
                    caserecfeedto.ModifyByUserId = caserecfee.ModifyByUserId;
                    caserecfeedto.ModifyDate = caserecfee.ModifyDate;

                    caserecdto.CaseReceiptFees.Add(caserecfeedto);
                }
            }

            foreach (CaseCheckRequestDTO casecheckrequest in item.CaseCheckRequests)
            {
                // Check requests follow the receipt pattern: the parent is added, then its fee
                // lines are appended to it.
                TaxDeed.Domain.Entities.CaseCheckRequest casecheckrequestdto = new TaxDeed.Domain.Entities.CaseCheckRequest();
                casecheckrequestdto.Id = casecheckrequest.Id;
                casecheckrequestdto.CaseId = casecheckrequest.CaseId;
                casecheckrequestdto.CheckRequestId = casecheckrequest.CheckRequestId;
                casecheckrequestdto.Amount = casecheckrequest.Amount;
                casecheckrequestdto.PartyId = casecheckrequest.PartyId;
                casecheckrequestdto.CreateByUserId = casecheckrequest.CreateByUserId;
                casecheckrequestdto.CreateDate = casecheckrequest.CreateDate;
                casecheckrequestdto.ModifyByUserId = casecheckrequest.ModifyByUserId;
                casecheckrequestdto.ModifyDate = casecheckrequest.ModifyDate;
                casecheckrequestdto.Status = casecheckrequest.Status;
                casecheckrequestdto.CheckNumber = casecheckrequest.CheckNumber;
                casecheckrequestdto.CheckDate = casecheckrequest.CheckDate;

                retval.CaseCheckRequests.Add(casecheckrequestdto);

                foreach (CaseCheckRequestFeeDTO cscf in casecheckrequest.CaseCheckRequestFees)
                {
                    TaxDeed.Domain.Entities.CaseCheckRequestFee cscfdto = new TaxDeed.Domain.Entities.CaseCheckRequestFee();
                    cscfdto.Id = cscf.Id;
                    cscfdto.CaseCheckRequestId = cscf.CaseCheckRequestId;
                    // As with receipt fees, CaseFeeId is kept as an id and not resolved to an
                    // entity.
                    cscfdto.CaseFeeId = cscf.CaseFeeId;
                    cscfdto.Amount = cscf.Amount;
                    cscfdto.CreateByUserId = cscf.CreateByUserId;
                    cscfdto.CreateDate = cscf.CreateDate;
                    cscfdto.ModifyByUserId = cscf.ModifyByUserId;
                    cscfdto.ModifyDate = cscf.ModifyDate;

                    casecheckrequestdto.CaseCheckRequestFees.Add(cscfdto);
                }
            }

            foreach (ClaimDTO claim in item.Claims)
            {
                // Claims are rebuilt flat in list order.
                TaxDeed.Domain.Entities.Claim claimdto = new TaxDeed.Domain.Entities.Claim();
                claimdto.Id = claim.Id;
                claimdto.CaseId = claim.CaseId;
                claimdto.ReceivedDate = claim.ReceivedDate;
                claimdto.Description = claim.Description;
                claimdto.Amount = claim.Amount;
                claimdto.PartyId = claim.PartyId;
                claimdto.ClaimStatusId = claim.ClaimStatusId;
                claimdto.DecisionDate = claim.DecisionDate;
                claimdto.CreateByUserId = claim.CreateByUserId;
                claimdto.CreateDate = claim.CreateDate;
                claimdto.ModifyByUserId = claim.ModifyByUserId;
                claimdto.ModifyDate = claim.ModifyDate;
                claimdto.DecisionReason = claim.DecisionReason;

                retval.Claims.Add(claimdto);
            }

            // The returned Case is a new object graph; the DTO is only read and none of its lists
            // is changed.
            return retval;
        }


        /// <summary>
        /// Serializes the whole object graph, child lists included, using its runtime type.
        /// </summary>
        public string ToXML()
        {
            // LoadXML and LoadXMLFromFile request CaseDTO when reading, which matches the type
            // written here whenever this object is a plain CaseDTO rather than a derived type.
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes to a temporary file first and then moves it to the target name, so the target
        /// only appears once the text is fully written.
        /// </summary>
        public void SaveToXML(string file)
        {
            // Serializing comes first, so if ToXML throws, no file has been created or touched.
            string s = ToXML();
            // GetTempFileName creates an empty file with a unique name in the user's temp folder
            // and returns its path; the write below overwrites that empty file.
            string fileTempName = System.IO.Path.GetTempFileName();
            // WriteAllText writes the string as UTF-8, which File.ReadAllText in LoadXMLFromFile
            // reads back by default.
            System.IO.File.WriteAllText(fileTempName, s);
            // An existing target file is deleted first.
            System.IO.File.Delete(file);
            // File.Move throws when the destination already exists, which is why the delete above
            // comes first; File.Delete does not throw when the target is missing, so a first save
            // also works. Between that delete and this move the target name does not exist, and if
            // the move throws, the text remains only in the temp file.
            System.IO.File.Move(fileTempName, file);
            System.IO.File.Delete(fileTempName);
        }

        /// <summary>
        /// Rebuilds a case from XML text made by ToXML.
        /// </summary>
        public static CaseDTO LoadXML(string xml)
        {
            // The returned DTO can be passed to GetDomainEntityFromDTO; a child list that comes
            // back null would make that call throw on its foreach.
            return Serializer.DeserializeResponse<CaseDTO>(xml);
        }

        /// <summary>
        /// Reads the whole file into memory as text and then deserializes it, as LoadXML does.
        /// </summary>
        public static CaseDTO LoadXMLFromFile(string file)
        {
            // ReadAllText throws FileNotFoundException for a missing file, and the whole text,
            // including any image bytes inside it, is held in memory before parsing begins.
            return Serializer.DeserializeResponse<CaseDTO>(System.IO.File.ReadAllText(file));
        }
    }
}
