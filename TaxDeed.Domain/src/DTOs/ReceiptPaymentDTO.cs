/*
 * Holds one receipt payment as a flat set of nullable amounts and ids, strings, a byte-array
 * Signature and audit fields. GetDTOFromDomainEntity and GetDomainEntityFromDTO copy the same 27
 * fields one to one, with no checks. ReceiptDTO repeats this field list inline for the payments of
 * a whole receipt, so both lists must change together. ToXML, SaveToXML and the two loaders
 * convert to and from XML.
 */
namespace TaxDeed.Domain.DTOs
{
    using System;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
    using System.IO;

    public class ReceiptPaymentDTO
    {
        /// <summary>
        /// No fields are set, so Signature, the strings and the nullable fields start null, and Id,
        /// CreateByUserId and CreateDate start at 0, 0 and DateTime.MinValue.
        /// </summary>
        public ReceiptPaymentDTO()

        {

        }

    	public long Id { get; set; }
    	public Nullable<long> ReceiptId { get; set; }
    	public Nullable<long> PaymentTypeId { get; set; }
    	public Nullable<decimal> PaymentAmountTendered { get; set; }
    	public Nullable<decimal> PaymentAmount { get; set; }
    	public Nullable<decimal> Refund { get; set; }
    	public Nullable<decimal> Change { get; set; }
    	public Nullable<decimal> Overage { get; set; }
    	public string ReferenceNumber { get; set; }
    	/// <summary>
    	/// A byte array is a reference type, so each mapper passes on the same array instead of
    	/// duplicating its bytes.
    	/// </summary>
    	public byte[] Signature { get; set; }
    	public string Status { get; set; }
    	public long CreateByUserId { get; set; }
    	public System.DateTime CreateDate { get; set; }
    	public Nullable<long> ModifyByUserId { get; set; }
    	public Nullable<System.DateTime> ModifyDate { get; set; }
    	public Nullable<long> GLNumberId { get; set; }
    	public Nullable<long> CloseOutId { get; set; }
    	public Nullable<decimal> UVPaymentAmount { get; set; }
    	public string AuthorizationCode { get; set; }
    	public string Info { get; set; }
    	public string DLNumber { get; set; }
    	public Nullable<decimal> OutsideCreditCardFee { get; set; }
    	public string CreditCardFirstName { get; set; }
    	public string CreditCardLastName { get; set; }
    	public string CreditCardPhoneNumber { get; set; }
    	public Nullable<long> InvoiceOrderId { get; set; }
    	public Nullable<bool> NSF { get; set; }

    
        /// <summary>
        /// Copies each field into a new DTO; a null item throws at the first read. Nullable amounts
        /// keep null, so a payment with no Refund maps to a DTO whose Refund is null rather than 0.
        /// </summary>
        public static ReceiptPaymentDTO GetDTOFromDomainEntity(ReceiptPayment item) 
        {
		ReceiptPaymentDTO dto = new ReceiptPaymentDTO();
		dto.Id	 = item.Id;
		dto.ReceiptId	 = item.ReceiptId;
		dto.PaymentTypeId	 = item.PaymentTypeId;
		dto.PaymentAmountTendered	 = item.PaymentAmountTendered;
		dto.PaymentAmount	 = item.PaymentAmount;
		dto.Refund	 = item.Refund;
		dto.Change	 = item.Change;
		dto.Overage	 = item.Overage;
		dto.ReferenceNumber	 = item.ReferenceNumber;
		dto.Signature	 = item.Signature;
		dto.Status	 = item.Status;
		dto.CreateByUserId	 = item.CreateByUserId;
		dto.CreateDate	 = item.CreateDate;
		dto.ModifyByUserId	 = item.ModifyByUserId;
		dto.ModifyDate	 = item.ModifyDate;
		dto.GLNumberId	 = item.GLNumberId;
		dto.CloseOutId	 = item.CloseOutId;
		dto.UVPaymentAmount	 = item.UVPaymentAmount;
		dto.AuthorizationCode	 = item.AuthorizationCode;
		dto.Info	 = item.Info;
		dto.DLNumber	 = item.DLNumber;
		dto.OutsideCreditCardFee	 = item.OutsideCreditCardFee;
		dto.CreditCardFirstName	 = item.CreditCardFirstName;
		dto.CreditCardLastName	 = item.CreditCardLastName;
		dto.CreditCardPhoneNumber	 = item.CreditCardPhoneNumber;
		dto.InvoiceOrderId	 = item.InvoiceOrderId;
		dto.NSF	 = item.NSF;

		return dto;
            
        }
        
        /// <summary>
        /// Returns a new ReceiptPayment on each call with the same field values; its Signature is
        /// the very array instance the DTO holds.
        /// </summary>
        public static ReceiptPayment GetDomainEntityFromDTO(ReceiptPaymentDTO item)
        {
		ReceiptPayment entity = new ReceiptPayment();
		entity.Id	 = item.Id;
		entity.ReceiptId	 = item.ReceiptId;
		entity.PaymentTypeId	 = item.PaymentTypeId;
		entity.PaymentAmountTendered	 = item.PaymentAmountTendered;
		entity.PaymentAmount	 = item.PaymentAmount;
		entity.Refund	 = item.Refund;
		entity.Change	 = item.Change;
		entity.Overage	 = item.Overage;
		entity.ReferenceNumber	 = item.ReferenceNumber;
		entity.Signature	 = item.Signature;
		entity.Status	 = item.Status;
		entity.CreateByUserId	 = item.CreateByUserId;
		entity.CreateDate	 = item.CreateDate;
		entity.ModifyByUserId	 = item.ModifyByUserId;
		entity.ModifyDate	 = item.ModifyDate;
		entity.GLNumberId	 = item.GLNumberId;
		entity.CloseOutId	 = item.CloseOutId;
		entity.UVPaymentAmount	 = item.UVPaymentAmount;
		entity.AuthorizationCode	 = item.AuthorizationCode;
		entity.Info	 = item.Info;
		entity.DLNumber	 = item.DLNumber;
		entity.OutsideCreditCardFee	 = item.OutsideCreditCardFee;
		entity.CreditCardFirstName	 = item.CreditCardFirstName;
		entity.CreditCardLastName	 = item.CreditCardLastName;
		entity.CreditCardPhoneNumber	 = item.CreditCardPhoneNumber;
		entity.InvoiceOrderId	 = item.InvoiceOrderId;
		entity.NSF	 = item.NSF;

		return entity;
            
        }
        
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes through a temp file and moves it into place. Replaces the target if it already
        /// exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            var serializedValue = this.ToXML();

            var tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, serializedValue);
            // Clears the target because File.Move throws when the destination exists; Delete on a
            // path with no file does not throw.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        /// <summary>
        /// Parses XML text back into a ReceiptPaymentDTO, the inverse of ToXML.
        /// </summary>
        public static ReceiptPaymentDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ReceiptPaymentDTO>(xml);
        }

        /// <summary>
        /// Reads the file in full with File.ReadAllText, which throws FileNotFoundException for a
        /// missing path, then parses it as LoadXML does.
        /// </summary>
        public static ReceiptPaymentDTO LoadXMLFromFile(string file)
        {
            var loaadedXml = File.ReadAllText(file);

            return Serializer.DeserializeResponse<ReceiptPaymentDTO>(loaadedXml);
        }
      }
        
}
