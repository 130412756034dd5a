/*
 * Carries one receipt and its two child lists, general-ledger lines and payments, as a plain
 * object that can be turned into XML text or a file and back. GetDTOFromDomainEntity and
 * GetDomainEntityFromDTO copy every scalar field one to one and build a fresh child object for
 * each list entry. The two object graphs therefore share no child instances, only reference-typed
 * values such as strings and the payment Signature arrays. ToXML feeds SaveToXML, and LoadXML and
 * LoadXMLFromFile go the other way through the same Serializer.
 */
namespace TaxDeed.Domain.DTOs
{
    using System;
    using System.Collections.Generic;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
    using System.IO;

    public class ReceiptDTO
    {
        /// <summary>
        /// Both child lists start empty rather than null, and the mapping loops below rely on that
        /// when they call Add on dto.ReceiptGLs and dto.ReceiptPayments; a receipt with no lines or
        /// payments maps to these empty lists.
        /// </summary>
        public ReceiptDTO()

        {

            this.ReceiptGLs = new List<ReceiptGLDTO>();
            this.ReceiptPayments = new List<ReceiptPaymentDTO>();
        }

    	/// <summary>
    	/// Id, CreateByUserId and CreateDate are the only value-type fields here that cannot be
    	/// null; on a new DTO they hold 0, 0 and DateTime.MinValue until something sets them.
    	/// </summary>
    	public long Id { get; set; }
    	public Nullable<long> AgentId { get; set; }
    	public string ReceiptName { get; set; }
    	public string Address1 { get; set; }
    	public string Address2 { get; set; }
    	public string City { get; set; }
    	public string State { get; set; }
    	public string Zip { get; set; }
    	public string Status { get; set; }
    	public Nullable<long> ReceiptNumber { get; set; }
    	public Nullable<long> CashierByUserId { get; set; }
    	public Nullable<System.DateTime> CashierDate { get; set; }
    	public Nullable<long> VoidByUserId { get; set; }
    	public Nullable<System.DateTime> VoidDate { get; set; }
    	public Nullable<long> VoidedReceiptId { get; set; }
    	public Nullable<long> LockByUserId { get; set; }
    	public Nullable<System.DateTime> LockDate { get; set; }
    	public long CreateByUserId { get; set; }
    	public System.DateTime CreateDate { get; set; }
    	public Nullable<long> ModifyByUserId { get; set; }
    	public Nullable<System.DateTime> ModifyDate { get; set; }
    	public Nullable<System.DateTime> PriorCashierDate { get; set; }
    	public Nullable<bool> AllowOneTimeOrigDayRevision { get; set; }
    	public string WillCall { get; set; }
    	public string AttentionTo { get; set; }
    	public Nullable<decimal> EscrowBalanceBefore { get; set; }
    	public Nullable<decimal> EscrowAmountApplied { get; set; }
    	public Nullable<decimal> EscrowBalanceAfter { get; set; }
    	public string Location { get; set; }
    	public string Note { get; set; }
    	public string ReceiptType { get; set; }
    	public Nullable<long> ReceiptTypeId { get; set; }
    	public Nullable<long> PartyLookupId { get; set; }
    	public Nullable<int> PostCount { get; set; }
    	public Nullable<System.DateTime> OriginalCashierDate { get; set; }
    	/// <summary>
    	/// Both lists have public setters, so a caller can replace them with null, and
    	/// GetDomainEntityFromDTO would then throw when its foreach enumerates them.
    	/// </summary>
    	public List<ReceiptGLDTO> ReceiptGLs { get; set; }
    	public List<ReceiptPaymentDTO> ReceiptPayments { get; set; }

    
        /// <summary>
        /// Builds a new DTO from an entity: scalars are assigned one by one, then each child in
        /// item.ReceiptGLs and item.ReceiptPayments is copied into a new child DTO in enumeration
        /// order. A null item throws at the first property read, and both entity collections must
        /// be non-null for the loops. For example, an entity with 2 GL lines and 1 payment yields a
        /// DTO holding 2 ReceiptGLs and 1 ReceiptPayment, in the same order.
        /// </summary>
        public static ReceiptDTO GetDTOFromDomainEntity(Receipt item) 
        {
		ReceiptDTO dto = new ReceiptDTO();
		dto.Id	 = item.Id;
		dto.AgentId	 = item.AgentId;
		dto.ReceiptName	 = item.ReceiptName;
		dto.Address1	 = item.Address1;
		dto.Address2	 = item.Address2;
		dto.City	 = item.City;
		dto.State	 = item.State;
		dto.Zip	 = item.Zip;
		dto.Status	 = item.Status;
		dto.ReceiptNumber	 = item.ReceiptNumber;
		dto.CashierByUserId	 = item.CashierByUserId;
		dto.CashierDate	 = item.CashierDate;
		dto.VoidByUserId	 = item.VoidByUserId;
		dto.VoidDate	 = item.VoidDate;
		dto.VoidedReceiptId	 = item.VoidedReceiptId;
		dto.LockByUserId	 = item.LockByUserId;
		dto.LockDate	 = item.LockDate;
		dto.CreateByUserId	 = item.CreateByUserId;
		dto.CreateDate	 = item.CreateDate;
		dto.ModifyByUserId	 = item.ModifyByUserId;
		dto.ModifyDate	 = item.ModifyDate;
		dto.PriorCashierDate	 = item.PriorCashierDate;
		dto.AllowOneTimeOrigDayRevision	 = item.AllowOneTimeOrigDayRevision;
		dto.WillCall	 = item.WillCall;
		dto.AttentionTo	 = item.AttentionTo;
		dto.EscrowBalanceBefore	 = item.EscrowBalanceBefore;
		dto.EscrowAmountApplied	 = item.EscrowAmountApplied;
		dto.EscrowBalanceAfter	 = item.EscrowBalanceAfter;
		dto.Location	 = item.Location;
		dto.Note	 = item.Note;
		dto.ReceiptType	 = item.ReceiptType;
		dto.ReceiptTypeId	 = item.ReceiptTypeId;
		dto.PartyLookupId	 = item.PartyLookupId;
		dto.PostCount	 = item.PostCount;
		dto.OriginalCashierDate	 = item.OriginalCashierDate;

		// GL lines are copied inline with the same field list as
		// ReceiptGLDTO.GetDTOFromDomainEntity, so a field added to ReceiptGLDTO must be added in
		// both places, or this path leaves it at its default.
		foreach(var x in item.ReceiptGLs){
			ReceiptGLDTO newChild = new ReceiptGLDTO();
			newChild.Id = x.Id;
			newChild.ReceiptId = x.ReceiptId;
			newChild.CaseId = x.CaseId;
			newChild.CaseFeeId = x.CaseFeeId;
			newChild.CaseFeeDisbursementId = x.CaseFeeDisbursementId;
			newChild.FeeId = x.FeeId;
			newChild.FeeDisbursementId = x.FeeDisbursementId;
			newChild.FeeGLId = x.FeeGLId;
			newChild.ReceiptPaymentId = x.ReceiptPaymentId;
			newChild.PaymentTypeId = x.PaymentTypeId;
			newChild.PaymentRefNum = x.PaymentRefNum;
			newChild.PaymentGLId = x.PaymentGLId;
			newChild.Amount = x.Amount;
			newChild.ReceiptDate = x.ReceiptDate;
			newChild.ReceiptByUserId = x.ReceiptByUserId;
			newChild.ReverseEntry = x.ReverseEntry;
			newChild.CreateByUserId = x.CreateByUserId;
			newChild.CreateDate = x.CreateDate;
			newChild.ModifyByUserId = x.ModifyByUserId;
			newChild.ModifyDate = x.ModifyDate;
			newChild.Location = x.Location;
			newChild.CheckRequestId = x.CheckRequestId;
			newChild.PartyLookupId = x.PartyLookupId;
			newChild.EscrowBalanceBefore = x.EscrowBalanceBefore;
			newChild.EscrowAmountApplied = x.EscrowAmountApplied;
			newChild.EscrowBalanceAfter = x.EscrowBalanceAfter;
			newChild.NSF = x.NSF;
			newChild.ReverseId = x.ReverseId;
			newChild.CloseOutId = x.CloseOutId;
			dto.ReceiptGLs.Add(newChild);
		}

		// Payments are copied inline too, mirroring ReceiptPaymentDTO.GetDTOFromDomainEntity field
		// for field.
		foreach(var x in item.ReceiptPayments){
			ReceiptPaymentDTO newChild = new ReceiptPaymentDTO();
			newChild.Id = x.Id;
			newChild.ReceiptId = x.ReceiptId;
			newChild.PaymentTypeId = x.PaymentTypeId;
			newChild.PaymentAmountTendered = x.PaymentAmountTendered;
			newChild.PaymentAmount = x.PaymentAmount;
			newChild.Refund = x.Refund;
			newChild.Change = x.Change;
			newChild.Overage = x.Overage;
			newChild.ReferenceNumber = x.ReferenceNumber;
			// Signature is a byte array, so only the reference is copied: the DTO and the entity
			// then hold the same array, and a change to its bytes through one is seen through the
			// other.
			newChild.Signature = x.Signature;
			newChild.Status = x.Status;
			newChild.CreateByUserId = x.CreateByUserId;
			newChild.CreateDate = x.CreateDate;
			newChild.ModifyByUserId = x.ModifyByUserId;
			newChild.ModifyDate = x.ModifyDate;
			newChild.GLNumberId = x.GLNumberId;
			newChild.CloseOutId = x.CloseOutId;
			newChild.UVPaymentAmount = x.UVPaymentAmount;
			newChild.AuthorizationCode = x.AuthorizationCode;
			newChild.Info = x.Info;
			newChild.DLNumber = x.DLNumber;
			newChild.OutsideCreditCardFee = x.OutsideCreditCardFee;
			newChild.CreditCardFirstName = x.CreditCardFirstName;
			newChild.CreditCardLastName = x.CreditCardLastName;
			newChild.CreditCardPhoneNumber = x.CreditCardPhoneNumber;
			newChild.InvoiceOrderId = x.InvoiceOrderId;
			newChild.NSF = x.NSF;
			dto.ReceiptPayments.Add(newChild);
		}


		return dto;
            
        }
        
        /// <summary>
        /// Reverse of GetDTOFromDomainEntity: a new Receipt gets every scalar from the DTO, then a
        /// new ReceiptGL or ReceiptPayment is built for each child DTO and added to the entity's
        /// own collections. Those collections are not created here, so they must already be
        /// non-null right after new Receipt() for the Add calls to work.
        /// </summary>
        public static Receipt GetDomainEntityFromDTO(ReceiptDTO item)
        {
		Receipt entity = new Receipt();
		// Id passes through unchanged, so a DTO whose Id was never assigned gives the entity 0.
		entity.Id	 = item.Id;
		entity.AgentId	 = item.AgentId;
		entity.ReceiptName	 = item.ReceiptName;
		entity.Address1	 = item.Address1;
		entity.Address2	 = item.Address2;
		entity.City	 = item.City;
		entity.State	 = item.State;
		entity.Zip	 = item.Zip;
		entity.Status	 = item.Status;
		entity.ReceiptNumber	 = item.ReceiptNumber;
		entity.CashierByUserId	 = item.CashierByUserId;
		entity.CashierDate	 = item.CashierDate;
		entity.VoidByUserId	 = item.VoidByUserId;
		entity.VoidDate	 = item.VoidDate;
		entity.VoidedReceiptId	 = item.VoidedReceiptId;
		entity.LockByUserId	 = item.LockByUserId;
		entity.LockDate	 = item.LockDate;
		entity.CreateByUserId	 = item.CreateByUserId;
		entity.CreateDate	 = item.CreateDate;
		entity.ModifyByUserId	 = item.ModifyByUserId;
		entity.ModifyDate	 = item.ModifyDate;
		entity.PriorCashierDate	 = item.PriorCashierDate;
		entity.AllowOneTimeOrigDayRevision	 = item.AllowOneTimeOrigDayRevision;
		entity.WillCall	 = item.WillCall;
		entity.AttentionTo	 = item.AttentionTo;
		entity.EscrowBalanceBefore	 = item.EscrowBalanceBefore;
		entity.EscrowAmountApplied	 = item.EscrowAmountApplied;
		entity.EscrowBalanceAfter	 = item.EscrowBalanceAfter;
		entity.Location	 = item.Location;
		entity.Note	 = item.Note;
		entity.ReceiptType	 = item.ReceiptType;
		entity.ReceiptTypeId	 = item.ReceiptTypeId;
		entity.PartyLookupId	 = item.PartyLookupId;
		entity.PostCount	 = item.PostCount;
		entity.OriginalCashierDate	 = item.OriginalCashierDate;

		// Mirrors ReceiptGLDTO.GetDomainEntityFromDTO field for field; the two must be kept in
		// step.
		foreach(var x in item.ReceiptGLs){
			ReceiptGL newChild = new ReceiptGL();
			newChild.Id = x.Id;
			newChild.ReceiptId = x.ReceiptId;
			newChild.CaseId = x.CaseId;
			newChild.CaseFeeId = x.CaseFeeId;
			newChild.CaseFeeDisbursementId = x.CaseFeeDisbursementId;
			newChild.FeeId = x.FeeId;
			newChild.FeeDisbursementId = x.FeeDisbursementId;
			newChild.FeeGLId = x.FeeGLId;
			newChild.ReceiptPaymentId = x.ReceiptPaymentId;
			newChild.PaymentTypeId = x.PaymentTypeId;
			newChild.PaymentRefNum = x.PaymentRefNum;
			newChild.PaymentGLId = x.PaymentGLId;
			newChild.Amount = x.Amount;
			newChild.ReceiptDate = x.ReceiptDate;
			newChild.ReceiptByUserId = x.ReceiptByUserId;
			newChild.ReverseEntry = x.ReverseEntry;
			newChild.CreateByUserId = x.CreateByUserId;
			newChild.CreateDate = x.CreateDate;
			newChild.ModifyByUserId = x.ModifyByUserId;
			newChild.ModifyDate = x.ModifyDate;
			newChild.Location = x.Location;
			newChild.CheckRequestId = x.CheckRequestId;
			newChild.PartyLookupId = x.PartyLookupId;
			newChild.EscrowBalanceBefore = x.EscrowBalanceBefore;
			newChild.EscrowAmountApplied = x.EscrowAmountApplied;
			newChild.EscrowBalanceAfter = x.EscrowBalanceAfter;
			newChild.NSF = x.NSF;
			newChild.ReverseId = x.ReverseId;
			newChild.CloseOutId = x.CloseOutId;
			entity.ReceiptGLs.Add(newChild);
		}

		// Payment DTOs become new ReceiptPayment entities in list order, with the same fields as
		// ReceiptPaymentDTO.GetDomainEntityFromDTO, Signature again shared by reference.
		foreach(var x in item.ReceiptPayments){
			ReceiptPayment newChild = new ReceiptPayment();
			newChild.Id = x.Id;
			newChild.ReceiptId = x.ReceiptId;
			newChild.PaymentTypeId = x.PaymentTypeId;
			newChild.PaymentAmountTendered = x.PaymentAmountTendered;
			newChild.PaymentAmount = x.PaymentAmount;
			newChild.Refund = x.Refund;
			newChild.Change = x.Change;
			newChild.Overage = x.Overage;
			newChild.ReferenceNumber = x.ReferenceNumber;
			newChild.Signature = x.Signature;
			newChild.Status = x.Status;
			newChild.CreateByUserId = x.CreateByUserId;
			newChild.CreateDate = x.CreateDate;
			newChild.ModifyByUserId = x.ModifyByUserId;
			newChild.ModifyDate = x.ModifyDate;
			newChild.GLNumberId = x.GLNumberId;
			newChild.CloseOutId = x.CloseOutId;
			newChild.UVPaymentAmount = x.UVPaymentAmount;
			newChild.AuthorizationCode = x.AuthorizationCode;
			newChild.Info = x.Info;
			newChild.DLNumber = x.DLNumber;
			newChild.OutsideCreditCardFee = x.OutsideCreditCardFee;
			newChild.CreditCardFirstName = x.CreditCardFirstName;
			newChild.CreditCardLastName = x.CreditCardLastName;
			newChild.CreditCardPhoneNumber = x.CreditCardPhoneNumber;
			newChild.InvoiceOrderId = x.InvoiceOrderId;
			newChild.NSF = x.NSF;
			entity.ReceiptPayments.Add(newChild);
		}


		return entity;
            
        }
        
        /// <summary>
        /// Passes the runtime type from GetType, so an instance of a class derived from ReceiptDTO
        /// reaches the serializer as that derived type; the returned text is what SaveToXML writes.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes the XML to a fresh temp file and then copies it over the target path, replacing
        /// any existing file. File.Copy throws if the target lies on an unreachable path, and the
        /// temp file is removed whether or not the copy succeeds.
        /// </summary>
        public void SaveToXML(string file)
        {
            // Serializing first means a serializer failure throws before any file is created or
            // touched.
            var serializedValue = this.ToXML();

            // GetTempFileName creates a new empty file with a unique name in the user's temp
            // folder and returns its path; WriteAllText then replaces its contents with the XML,
            // encoded as UTF-8.
            var tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, serializedValue);
            try
            {
                // Copying rather than moving leaves the temp file in place, which is why the
                // finally block must delete it; a target whose directory does not exist makes Copy
                // throw DirectoryNotFoundException.
                File.Copy(tempFile, file, true);
            }
            finally
            {
                // The temp file is no longer needed once the copy has run or failed.
                File.Delete(tempFile);
            }
        }

        /// <summary>
        /// Parses XML text, such as the output of ToXML, back into a ReceiptDTO; how empty or
        /// malformed text is handled is left to Serializer.DeserializeResponse.
        /// </summary>
        public static ReceiptDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ReceiptDTO>(xml);
        }

        /// <summary>
        /// File.ReadAllText loads the whole file, throwing FileNotFoundException if it is missing
        /// and using any byte-order mark to pick the encoding, then the text is parsed as LoadXML
        /// does.
        /// </summary>
        public static ReceiptDTO LoadXMLFromFile(string file)
        {
            var loaadedXml = File.ReadAllText(file);

            return Serializer.DeserializeResponse<ReceiptDTO>(loaadedXml);
        }
      }
        
}
