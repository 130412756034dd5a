/*
 * Maps a RoleRight, which pairs a role id with a right id plus audit fields, to a serializable
 * RoleRightDTO and back one property at a time, and saves or loads a single RoleRightDTO as XML.
 * RoleDTO repeats this same field copy inline for its child list, so the two must be kept in step.
 */
using System;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class RoleRightDTO
	{
		public RoleRightDTO()
		{
		}
		
		public long Id { get; set; }
		public long RoleId { get; set; }
		public long RightId { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }
		
		/// <summary>
		/// Copies ids and audit stamps unchanged; the nullable ModifyByUserId and ModifyDate stay
		/// null when they are null on the source.
		/// </summary>
		public static RoleRightDTO GetDTOFromDomainEntity(RoleRight item)
		{
			RoleRightDTO dto = new RoleRightDTO();
			dto.Id = item.Id;
			dto.RoleId = item.RoleId;
			dto.RightId = item.RightId;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			
			return dto;
		}
		
		public static RoleRight GetDomainEntityFromDTO(RoleRightDTO item)
		{
			RoleRight entity = new RoleRight();
			entity.Id = item.Id;
			entity.RoleId = item.RoleId;
			entity.RightId = item.RightId;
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
		/// Serializes before touching disk, then swaps the temporary file into place; the trailing
		/// delete targets a path the move has already emptied.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// An existing target file is deleted first.
			System.IO.File.Delete(file);
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		
		public static RoleRightDTO LoadXML(string xml)	{
			return Serializer.DeserializeResponse<RoleRightDTO>(xml);
		}

		public static RoleRightDTO LoadXMLFromFile(string file)
		{
			return RoleRightDTO.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}
