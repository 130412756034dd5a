/*
 * Carries one case check request, together with its fee lines, between the domain layer and XML.
 * The constructor starts CaseCheckRequestFees as an empty list. Both static mappers copy the
 * twelve scalar members and then rebuild the fee list element by element, so the DTO never shares
 * a list or a fee object with the entity. The XML methods pass the whole graph, fees included, to
 * the shared Serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
	public class CaseCheckRequestDTO
	{
		public CaseCheckRequestDTO()
		{
			// Starting with an empty list lets GetDTOFromDomainEntity call Add without a null
			// check.
			CaseCheckRequestFees = new List<CaseCheckRequestFeeDTO>();
		}
	
		public long Id { get; set; }
		public long? CaseId { get; set; }
		public long? CheckRequestId { get; set; }
		public decimal? Amount { get; set; }
		public long? PartyId { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }
		public string Status { get; set; }
		public string CheckNumber { get; set; }
		public DateTime? CheckDate { get; set; }
		public List<CaseCheckRequestFeeDTO> CaseCheckRequestFees { get; set; }

		public static CaseCheckRequestDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.CaseCheckRequest item)
		{
			CaseCheckRequestDTO dto = new CaseCheckRequestDTO();
			dto.Id = item.Id;
			dto.CaseId = item.CaseId;
			dto.CheckRequestId = item.CheckRequestId;
			dto.Amount = item.Amount;
			dto.PartyId = item.PartyId;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.Status = item.Status;
			dto.CheckNumber = item.CheckNumber;
			dto.CheckDate = item.CheckDate;

			// Fee lines are copied inline with the same eight members that
			// CaseCheckRequestFeeDTO.GetDTOFromDomainEntity copies, so a field added to the fee
			// DTO must be added here as well.
			CaseCheckRequestFeeDTO newdto;
			// The entity's fee collection must be non-null; an entity with no fees yields an empty
			// list, and fee order follows the entity's enumeration.
			foreach (var subitem in item.CaseCheckRequestFees)
			{
				newdto = new CaseCheckRequestFeeDTO();
				newdto.Id = subitem.Id;
				newdto.CaseCheckRequestId = subitem.CaseCheckRequestId;
				newdto.CaseFeeId = subitem.CaseFeeId;
				newdto.Amount = subitem.Amount;
				newdto.CreateByUserId = subitem.CreateByUserId;
				newdto.CreateDate = subitem.CreateDate;
				newdto.ModifyByUserId = subitem.ModifyByUserId;
				newdto.ModifyDate = subitem.ModifyDate;

				dto.CaseCheckRequestFees.Add(newdto);
			}

			return dto;
		}

		public static TaxDeed.Domain.Entities.CaseCheckRequest GetDomainEntityFromDTO(CaseCheckRequestDTO item)
		{
			TaxDeed.Domain.Entities.CaseCheckRequest entity = new TaxDeed.Domain.Entities.CaseCheckRequest();
			entity.Id = item.Id;
			entity.CaseId = item.CaseId;
			entity.CheckRequestId = item.CheckRequestId;
			entity.Amount = item.Amount;
			entity.PartyId = item.PartyId;
			entity.CreateByUserId = item.CreateByUserId;
			entity.CreateDate = item.CreateDate;
			entity.ModifyByUserId = item.ModifyByUserId;
			entity.ModifyDate = item.ModifyDate;
			entity.Status = item.Status;
			entity.CheckNumber = item.CheckNumber;
			entity.CheckDate = item.CheckDate;

			TaxDeed.Domain.Entities.CaseCheckRequestFee newentity;
			// Adds straight to the new entity's CaseCheckRequestFees, so this works only when the
			// entity's constructor creates that collection; a DTO whose fee list was set to null
			// throws here.
			foreach (var subitem in item.CaseCheckRequestFees)
			{
				newentity = new TaxDeed.Domain.Entities.CaseCheckRequestFee();
				newentity.Id = subitem.Id;
				newentity.CaseCheckRequestId = subitem.CaseCheckRequestId;
				newentity.CaseFeeId = subitem.CaseFeeId;
				newentity.Amount = subitem.Amount;
				newentity.CreateByUserId = subitem.CreateByUserId;
				newentity.CreateDate = subitem.CreateDate;
				newentity.ModifyByUserId = subitem.ModifyByUserId;
				newentity.ModifyDate = subitem.ModifyDate;

				entity.CaseCheckRequestFees.Add(newentity);
			}

			return entity;
		}
		
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Serialization finishes before the target file is opened, so a failure there leaves the
		/// old file in place.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string tempPath = Path.GetTempFileName();
			File.WriteAllText(tempPath, xml);

			File.Copy(tempPath, file, true);
			File.Delete(tempPath);
		}

		public static CaseCheckRequestDTO LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseCheckRequestDTO>(xml);
		}

		public static CaseCheckRequestDTO LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<CaseCheckRequestDTO>(File.ReadAllText(file));
		}
	}
}
