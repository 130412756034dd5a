/*
 * Models one link between a case receipt and a case fee: the two linking ids, an optional amount
 * and audit fields. The two static mappers copy all eight properties between this DTO and the
 * CaseReceiptFee entity without computing anything. The XML methods pass a single link at a time
 * through the shared Serializer. CaseReceiptDTO copies these same eight properties inline for its
 * child lines, so both must change together.
 */
using System;
using System.IO;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.DTOs 
{ 
	public  class CaseReceiptFeeDTO 
	{ 
		public CaseReceiptFeeDTO()
		{
		}
			
		public long Id { get; set; }
		public Nullable<long> CaseReceiptId { get; set; }
		public Nullable<long> CaseFeeId { get; set; }
		/// <summary>
		/// Nullable, so a link can exist with no amount set; the mappers keep null as null.
		/// </summary>
		public Nullable<decimal> Amount { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public Nullable<long> ModifyByUserId { get; set; }
		public Nullable<DateTime> ModifyDate { get; set; }
		
		public static CaseReceiptFeeDTO GetDTOFromDomainEntity(CaseReceiptFee item)
		{
			 CaseReceiptFeeDTO dto = new CaseReceiptFeeDTO ();
			dto.Id = item.Id;
			dto.CaseReceiptId = item.CaseReceiptId;
			dto.CaseFeeId = item.CaseFeeId;
			dto.Amount = item.Amount;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			return dto;
		}
		
		/// <summary>
		/// Returns a new CaseReceiptFee held in a local named dto; a round trip through both
		/// mappers yields an equal but separate object.
		/// </summary>
		public static CaseReceiptFee GetDomainEntityFromDTO(CaseReceiptFeeDTO item)
		{
			 CaseReceiptFee dto = new CaseReceiptFee ();
			dto.Id = item.Id;
			dto.CaseReceiptId = item.CaseReceiptId;
			dto.CaseFeeId = item.CaseFeeId;
			dto.Amount = item.Amount;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			return dto;
		}
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// A file already there is replaced.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();
			string temp = Path.GetTempFileName();
            File.WriteAllText(temp, xml);
            File.Delete(file);
            File.Move(temp,file);
			File.Delete(temp);
		}
		
		public static CaseReceiptFeeDTO LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseReceiptFeeDTO>(xml);
		}
		
		public static CaseReceiptFeeDTO LoadXMLFromFile(string file)
		{
			string xml = File.ReadAllText(file);
			return Serializer.DeserializeResponse<CaseReceiptFeeDTO>(xml);
		}
	} 
} 
