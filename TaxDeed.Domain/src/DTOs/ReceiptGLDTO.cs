/*
 * Holds one general-ledger line of a receipt as a flat object of ids, amounts, flags and audit
 * fields, with mappers to and from the ReceiptGL entity and XML round-tripping. Both mappers copy
 * the same 29 fields one to one, without checks or conversion. ReceiptDTO repeats this field list
 * inline when it maps whole receipts, so the two copies must change together.
 */
namespace TaxDeed.Domain.DTOs
{
    using System;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
    using System.IO;

    public class ReceiptGLDTO
    {
        /// <summary>
        /// Nothing is initialized here, so every nullable field and PaymentRefNum and Location
        /// start null, while Id, CreateByUserId and CreateDate start at 0, 0 and DateTime.MinValue.
        /// </summary>
        public ReceiptGLDTO()

        {

        }

    	public long Id { get; set; }
    	public Nullable<long> ReceiptId { get; set; }
    	public Nullable<long> CaseId { get; set; }
    	public Nullable<long> CaseFeeId { get; set; }
    	public Nullable<long> CaseFeeDisbursementId { get; set; }
    	public Nullable<long> FeeId { get; set; }
    	public Nullable<long> FeeDisbursementId { get; set; }
    	public Nullable<long> FeeGLId { get; set; }
    	public Nullable<long> ReceiptPaymentId { get; set; }
    	public Nullable<long> PaymentTypeId { get; set; }
    	public string PaymentRefNum { get; set; }
    	public Nullable<long> PaymentGLId { get; set; }
    	public Nullable<decimal> Amount { get; set; }
    	public Nullable<System.DateTime> ReceiptDate { get; set; }
    	public Nullable<long> ReceiptByUserId { get; set; }
    	public Nullable<bool> ReverseEntry { get; set; }
    	public long CreateByUserId { get; set; }
    	public System.DateTime CreateDate { get; set; }
    	public Nullable<long> ModifyByUserId { get; set; }
    	public Nullable<System.DateTime> ModifyDate { get; set; }
    	public string Location { get; set; }
    	public Nullable<long> CheckRequestId { get; set; }
    	public Nullable<long> PartyLookupId { get; set; }
    	public Nullable<decimal> EscrowBalanceBefore { get; set; }
    	public Nullable<decimal> EscrowAmountApplied { get; set; }
    	public Nullable<decimal> EscrowBalanceAfter { get; set; }
    	public Nullable<bool> NSF { get; set; }
    	public Nullable<long> ReverseId { get; set; }
    	public Nullable<long> CloseOutId { get; set; }

    
        /// <summary>
        /// A null item throws NullReferenceException at the first read. Nullable values carry null
        /// across unchanged, so a line with no Amount maps to a DTO whose Amount is null, not 0.
        /// </summary>
        public static ReceiptGLDTO GetDTOFromDomainEntity(ReceiptGL item) 
        {
		ReceiptGLDTO dto = new ReceiptGLDTO();
		dto.Id	 = item.Id;
		dto.ReceiptId	 = item.ReceiptId;
		dto.CaseId	 = item.CaseId;
		dto.CaseFeeId	 = item.CaseFeeId;
		dto.CaseFeeDisbursementId	 = item.CaseFeeDisbursementId;
		dto.FeeId	 = item.FeeId;
		dto.FeeDisbursementId	 = item.FeeDisbursementId;
		dto.FeeGLId	 = item.FeeGLId;
		dto.ReceiptPaymentId	 = item.ReceiptPaymentId;
		dto.PaymentTypeId	 = item.PaymentTypeId;
		dto.PaymentRefNum	 = item.PaymentRefNum;
		dto.PaymentGLId	 = item.PaymentGLId;
		dto.Amount	 = item.Amount;
		dto.ReceiptDate	 = item.ReceiptDate;
		dto.ReceiptByUserId	 = item.ReceiptByUserId;
		dto.ReverseEntry	 = item.ReverseEntry;
		dto.CreateByUserId	 = item.CreateByUserId;
		dto.CreateDate	 = item.CreateDate;
		dto.ModifyByUserId	 = item.ModifyByUserId;
		dto.ModifyDate	 = item.ModifyDate;
		dto.Location	 = item.Location;
		dto.CheckRequestId	 = item.CheckRequestId;
		dto.PartyLookupId	 = item.PartyLookupId;
		dto.EscrowBalanceBefore	 = item.EscrowBalanceBefore;
		dto.EscrowAmountApplied	 = item.EscrowAmountApplied;
		dto.EscrowBalanceAfter	 = item.EscrowBalanceAfter;
		dto.NSF	 = item.NSF;
		dto.ReverseId	 = item.ReverseId;
		dto.CloseOutId	 = item.CloseOutId;

		return dto;
            
        }
        
        /// <summary>
        /// Creates a fresh ReceiptGL on every call, so mapping the same DTO twice gives two
        /// distinct entities with equal values; an Id of 0 is passed through as is.
        /// </summary>
        public static ReceiptGL GetDomainEntityFromDTO(ReceiptGLDTO item)
        {
		ReceiptGL entity = new ReceiptGL();
		entity.Id	 = item.Id;
		entity.ReceiptId	 = item.ReceiptId;
		entity.CaseId	 = item.CaseId;
		entity.CaseFeeId	 = item.CaseFeeId;
		entity.CaseFeeDisbursementId	 = item.CaseFeeDisbursementId;
		entity.FeeId	 = item.FeeId;
		entity.FeeDisbursementId	 = item.FeeDisbursementId;
		entity.FeeGLId	 = item.FeeGLId;
		entity.ReceiptPaymentId	 = item.ReceiptPaymentId;
		entity.PaymentTypeId	 = item.PaymentTypeId;
		entity.PaymentRefNum	 = item.PaymentRefNum;
		entity.PaymentGLId	 = item.PaymentGLId;
		entity.Amount	 = item.Amount;
		entity.ReceiptDate	 = item.ReceiptDate;
		entity.ReceiptByUserId	 = item.ReceiptByUserId;
		entity.ReverseEntry	 = item.ReverseEntry;
		entity.CreateByUserId	 = item.CreateByUserId;
		entity.CreateDate	 = item.CreateDate;
		entity.ModifyByUserId	 = item.ModifyByUserId;
		entity.ModifyDate	 = item.ModifyDate;
		entity.Location	 = item.Location;
		entity.CheckRequestId	 = item.CheckRequestId;
		entity.PartyLookupId	 = item.PartyLookupId;
		entity.EscrowBalanceBefore	 = item.EscrowBalanceBefore;
		entity.EscrowAmountApplied	 = item.EscrowAmountApplied;
		entity.EscrowBalanceAfter	 = item.EscrowBalanceAfter;
		entity.NSF	 = item.NSF;
		entity.ReverseId	 = item.ReverseId;
		entity.CloseOutId	 = item.CloseOutId;

		return entity;
            
        }
        
        /// <summary>
        /// Returns the serializer's text for this single line, the same text SaveToXML writes to
        /// disk.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes through a temp file and moves it to the target. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            var serializedValue = this.ToXML();

            var tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, serializedValue);
            // File.Move throws IOException when the destination exists, so the target is removed
            // first; if no file is there, Delete does nothing.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        /// <summary>
        /// Parses XML text back into a single ReceiptGLDTO, the inverse of ToXML.
        /// </summary>
        public static ReceiptGLDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ReceiptGLDTO>(xml);
        }

        /// <summary>
        /// Reads the whole file as text, throwing FileNotFoundException if it is missing, then
        /// parses it as LoadXML does.
        /// </summary>
        public static ReceiptGLDTO LoadXMLFromFile(string file)
        {
            var loaadedXml = File.ReadAllText(file);

            return Serializer.DeserializeResponse<ReceiptGLDTO>(loaadedXml);
        }
      }
        
}
