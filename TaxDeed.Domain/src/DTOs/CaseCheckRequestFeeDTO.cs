/*
 * Carries one fee line of a check request, linking a CaseCheckRequestId to a CaseFeeId with an
 * amount and create and modify stamps, between the domain layer and XML. Its two static mappers
 * copy the same eight members one to one, and the XML methods go through the shared Serializer.
 * CaseCheckRequestDTO repeats this copy inline for nested fees and does not call these mappers.
 */
using System;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
	public class CaseCheckRequestFeeDTO
	{
		public CaseCheckRequestFeeDTO()
		{
		}
	
		public long Id { get; set; }
		public long? CaseCheckRequestId { get; set; }
		public long? CaseFeeId { get; set; }
		/// <summary>
		/// Nullable, so both mappers keep a missing amount distinct from 0m.
		/// </summary>
		public decimal? Amount { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }

		public static CaseCheckRequestFeeDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.CaseCheckRequestFee item)
		{
			CaseCheckRequestFeeDTO dto = new CaseCheckRequestFeeDTO();
			dto.Id = item.Id;
			dto.CaseCheckRequestId = item.CaseCheckRequestId;
			dto.CaseFeeId = item.CaseFeeId;
			dto.Amount = item.Amount;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;

			return dto;
		}

		/// <summary>
		/// Builds a new entity with no validation; a null item throws NullReferenceException on the
		/// first read.
		/// </summary>
		public static TaxDeed.Domain.Entities.CaseCheckRequestFee GetDomainEntityFromDTO(CaseCheckRequestFeeDTO item)
		{
			TaxDeed.Domain.Entities.CaseCheckRequestFee entity = new TaxDeed.Domain.Entities.CaseCheckRequestFee();
			entity.Id = item.Id;
			entity.CaseCheckRequestId = item.CaseCheckRequestId;
			entity.CaseFeeId = item.CaseFeeId;
			entity.Amount = item.Amount;
			entity.CreateByUserId = item.CreateByUserId;
			entity.CreateDate = item.CreateDate;
			entity.ModifyByUserId = item.ModifyByUserId;
			entity.ModifyDate = item.ModifyDate;

			return entity;
		}
		
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// The temp file is copied over the target with overwrite on, so an existing file at that
		/// path is replaced.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string tempPath = Path.GetTempFileName();
			File.WriteAllText(tempPath, xml);

			File.Copy(tempPath, file, true);
			File.Delete(tempPath);
		}

		public static CaseCheckRequestFeeDTO LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseCheckRequestFeeDTO>(xml);
		}

		public static CaseCheckRequestFeeDTO LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<CaseCheckRequestFeeDTO>(File.ReadAllText(file));
		}
	}
}
