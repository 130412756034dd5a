/*
 * Represents one receipt applied to a case, with that receipt's per-fee amounts as a child list,
 * and maps it to and from the CaseReceipt entity. Both mappers copy the receipt's own fields, then
 * rebuild each CaseReceiptFee line inline instead of calling CaseReceiptFeeDTO's mappers, so those
 * two field lists must stay in step. The object can be serialized to XML text or a file and read
 * back through the shared Serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.DTOs 
{ 
	public  class CaseReceiptDTO 
	{ 
		/// <summary>
		/// The fee list starts empty so the mapper loop can Add without a null check.
		/// </summary>
		public CaseReceiptDTO()
		{
			CaseReceiptFees = new List<CaseReceiptFeeDTO>();
		}
			
		public long Id { get; set; }
		public Nullable<long> CaseId { get; set; }
		public Nullable<long> ReceiptId { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public Nullable<long> ModifyByUserId { get; set; }
		public Nullable<DateTime> ModifyDate { get; set; }
		public Nullable<long> PartyId { get; set; }
		public List<CaseReceiptFeeDTO> CaseReceiptFees { get; set; }
		
		/// <summary>
		/// Copies the header fields, then creates one CaseReceiptFeeDTO per entity fee in
		/// enumeration order; a receipt with no fees gives an empty CaseReceiptFees list.
		/// </summary>
		public static CaseReceiptDTO GetDTOFromDomainEntity(CaseReceipt item)
		{
			 CaseReceiptDTO dto = new CaseReceiptDTO ();
			dto.Id = item.Id;
			dto.CaseId = item.CaseId;
			dto.ReceiptId = item.ReceiptId;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.PartyId = item.PartyId;
			CaseReceiptFeeDTO CaseReceiptFeeItem = null;
			foreach(var _CaseReceiptFee in item.CaseReceiptFees)
			{
				CaseReceiptFeeItem = new CaseReceiptFeeDTO();
				CaseReceiptFeeItem.Id = _CaseReceiptFee.Id;
				CaseReceiptFeeItem.CaseReceiptId = _CaseReceiptFee.CaseReceiptId;
				CaseReceiptFeeItem.CaseFeeId = _CaseReceiptFee.CaseFeeId;
				// Amount is nullable and copied as is; the DTO does not total the fee amounts
				// against anything.
				CaseReceiptFeeItem.Amount = _CaseReceiptFee.Amount;
				CaseReceiptFeeItem.CreateByUserId = _CaseReceiptFee.CreateByUserId;
				CaseReceiptFeeItem.CreateDate = _CaseReceiptFee.CreateDate;
				CaseReceiptFeeItem.ModifyByUserId = _CaseReceiptFee.ModifyByUserId;
				CaseReceiptFeeItem.ModifyDate = _CaseReceiptFee.ModifyDate;
				dto.CaseReceiptFees.Add(CaseReceiptFeeItem);
			}
			return dto;
		}
		
		/// <summary>
		/// Builds a new CaseReceipt, held in a local named dto. It calls only Add on the new
		/// entity's CaseReceiptFees collection, so it relies on that collection being non-null.
		/// </summary>
		public static CaseReceipt GetDomainEntityFromDTO(CaseReceiptDTO item)
		{
			 CaseReceipt dto = new CaseReceipt ();
			dto.Id = item.Id;
			dto.CaseId = item.CaseId;
			dto.ReceiptId = item.ReceiptId;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.PartyId = item.PartyId;
			CaseReceiptFee CaseReceiptFeeItem = null;
			foreach(var _CaseReceiptFee in item.CaseReceiptFees)
			{
				CaseReceiptFeeItem = new CaseReceiptFee();
				CaseReceiptFeeItem.Id = _CaseReceiptFee.Id;
				CaseReceiptFeeItem.CaseReceiptId = _CaseReceiptFee.CaseReceiptId;
				CaseReceiptFeeItem.CaseFeeId = _CaseReceiptFee.CaseFeeId;
				CaseReceiptFeeItem.Amount = _CaseReceiptFee.Amount;
				CaseReceiptFeeItem.CreateByUserId = _CaseReceiptFee.CreateByUserId;
				CaseReceiptFeeItem.CreateDate = _CaseReceiptFee.CreateDate;
				CaseReceiptFeeItem.ModifyByUserId = _CaseReceiptFee.ModifyByUserId;
				CaseReceiptFeeItem.ModifyDate = _CaseReceiptFee.ModifyDate;
				dto.CaseReceiptFees.Add(CaseReceiptFeeItem);
			}
			return dto;
		}
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Replaces the file if it already exists.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();
			string temp = Path.GetTempFileName();
            File.WriteAllText(temp, xml);
            // Cleared first because File.Move refuses to overwrite an existing destination.
            File.Delete(file);
            File.Move(temp,file);
			File.Delete(temp);
		}
		
		public static CaseReceiptDTO LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseReceiptDTO>(xml);
		}
		
		public static CaseReceiptDTO LoadXMLFromFile(string file)
		{
			string xml = File.ReadAllText(file);
			return Serializer.DeserializeResponse<CaseReceiptDTO>(xml);
		}
	} 
} 
