/*
 * Carries a receipt type together with its fee rows as plain properties, and copies both levels
 * each way between ReceiptTypeDTO and the ReceiptType domain entity. The fee children are mapped
 * inline, field by field, instead of through ReceiptTypeFeeDTO's own mappers, so a field added to
 * fees has to be added here as well as there. ToXML, SaveToXML and the two Load methods move the
 * DTO to and from XML through the shared Serializer.
 */
using System;
using System.Collections.Generic;

namespace TaxDeed.Domain.DTOs
{
	public class ReceiptTypeDTO
	{
		public ReceiptTypeDTO()
		{
			// Creating the fee list up front lets GetDTOFromDomainEntity add to it directly; a
			// receipt type with no fees ends up with an empty list.
			ReceiptTypeFees = new List<ReceiptTypeFeeDTO>();
		}

		public long Id { get; set; }
		public string Description { get; set; }
		public Nullable<int> Sequence { get; set; }
		public string ProgramControl { get; set; }
		public Nullable<bool> Active { get; set; }
		/// <summary>
		/// CreateByUserId and CreateDate are not nullable, so if they are never set they read as 0
		/// and DateTime.MinValue rather than null.
		/// </summary>
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public Nullable<long> ModifyByUserId { get; set; }
		public Nullable<DateTime> ModifyDate { get; set; }
		public Nullable<long> PartyTypeId { get; set; }
		public Nullable<bool> AddAndPostOnNewCase { get; set; }
		public Nullable<bool> DoNotAutoDisburseCheckRequests { get; set; }
		public List<ReceiptTypeFeeDTO> ReceiptTypeFees { get; set; }

		/// <summary>
		/// Scalar values are copied one to one, and nullable values that are null stay null. For
		/// example, an entity with Id 5 and two fees yields a DTO with Id 5 and two
		/// ReceiptTypeFeeDTO entries, in the order the entity enumerates them.
		/// </summary>
		public static ReceiptTypeDTO GetDTOFromDomainEntity(Domain.Entities.ReceiptType item)
		{
			ReceiptTypeDTO dto = new ReceiptTypeDTO();
			dto.Id = item.Id;
			dto.Description = item.Description;
			dto.Sequence = item.Sequence;
			dto.ProgramControl = item.ProgramControl;
			dto.Active = item.Active;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			dto.PartyTypeId = item.PartyTypeId;
			dto.AddAndPostOnNewCase = item.AddAndPostOnNewCase;
			dto.DoNotAutoDisburseCheckRequests = item.DoNotAutoDisburseCheckRequests;
			// One variable is reused, but each pass assigns a new ReceiptTypeFeeDTO, so every list
			// entry is a separate object.
			ReceiptTypeFeeDTO dbo = null;
			// A null ReceiptTypeFees collection on the entity throws here.
			foreach (Domain.Entities.ReceiptTypeFee domainitem in item.ReceiptTypeFees)
			{
				dbo = new ReceiptTypeFeeDTO();
				dbo.Id = domainitem.Id;
				// ReceiptTypeId is copied from the fee row itself rather than set from the
				// parent's Id, so the two values can differ if the entity's data differs.
				dbo.ReceiptTypeId = domainitem.ReceiptTypeId;
				dbo.FeeId = domainitem.FeeId;
				dbo.Sequence = domainitem.Sequence;
				dbo.StopWhenFound = domainitem.StopWhenFound;
				dbo.CreateByUserId = domainitem.CreateByUserId;
				dbo.CreateDate = domainitem.CreateDate;
				dbo.ModifyByUserId = domainitem.ModifyByUserId;
				dbo.ModifyDate = domainitem.ModifyDate;
				dto.ReceiptTypeFees.Add(dbo);
			}
			return dto;
		}

		/// <summary>
		/// Builds a new entity from the DTO values. Running GetDTOFromDomainEntity and then this
		/// method gives a separate entity with the same scalar values and fee rows.
		/// </summary>
		public static Domain.Entities.ReceiptType GetDomainEntityFromDTO(ReceiptTypeDTO item)
		{
			Domain.Entities.ReceiptType domainitem = new Domain.Entities.ReceiptType();
			domainitem.Id = item.Id;
			domainitem.Description = item.Description;
			domainitem.Sequence = item.Sequence;
			domainitem.ProgramControl = item.ProgramControl;
			domainitem.Active = item.Active;
			domainitem.CreateByUserId = item.CreateByUserId;
			domainitem.CreateDate = item.CreateDate;
			domainitem.ModifyByUserId = item.ModifyByUserId;
			domainitem.ModifyDate = item.ModifyDate;
			domainitem.PartyTypeId = item.PartyTypeId;
			domainitem.AddAndPostOnNewCase = item.AddAndPostOnNewCase;
			domainitem.DoNotAutoDisburseCheckRequests = item.DoNotAutoDisburseCheckRequests;
			Domain.Entities.ReceiptTypeFee domaindbo = null;
			// Because ReceiptTypeFees has a public setter, a caller can set it to null, and this
			// loop would then throw.
			foreach (ReceiptTypeFeeDTO dbo in item.ReceiptTypeFees)
			{
				domaindbo = new Domain.Entities.ReceiptTypeFee();
				domaindbo.Id = dbo.Id;
				domaindbo.ReceiptTypeId = dbo.ReceiptTypeId;
				domaindbo.FeeId = dbo.FeeId;
				domaindbo.Sequence = dbo.Sequence;
				domaindbo.StopWhenFound = dbo.StopWhenFound;
				domaindbo.CreateByUserId = dbo.CreateByUserId;
				domaindbo.CreateDate = dbo.CreateDate;
				domaindbo.ModifyByUserId = dbo.ModifyByUserId;
				domaindbo.ModifyDate = dbo.ModifyDate;
				// Depends on a newly constructed ReceiptType exposing a non-null ReceiptTypeFees
				// collection; a null collection would throw on Add.
				domainitem.ReceiptTypeFees.Add(domaindbo);
			}
			return domainitem;
		}
		public string ToXML()
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}
		/// <summary>
		/// ToXML runs before the disk is touched, so a serialization error leaves any existing
		/// target file in place.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Replaces the target file if it already exists.
			System.IO.File.Delete(file);
			// File.Move does not overwrite an existing destination, which is why the delete above
			// is needed; with it, the target holds either nothing or the finished XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		public static ReceiptTypeDTO LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptTypeDTO>(xml);
		}
		public static ReceiptTypeDTO LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptTypeDTO>(System.IO.File.ReadAllText(file));
		}
	}
}
