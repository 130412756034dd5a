/*
 * Maps a RoleUser, which links a role id to a user id with audit fields, to a serializable
 * RoleUserDTO and back, copying each property directly, and saves or loads a single RoleUserDTO as
 * XML. RoleDTO performs the same copy inline for its RoleUsers list, so a field added here must
 * also be added there.
 */
using System;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class RoleUserDTO
	{
		public RoleUserDTO()
		{
		}
		
		public long Id { get; set; }
		public long RoleId { get; set; }
		public long UserId { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }
		
		public static RoleUserDTO GetDTOFromDomainEntity(RoleUser item)
		{
			RoleUserDTO dto = new RoleUserDTO();
			dto.Id = item.Id;
			dto.RoleId = item.RoleId;
			dto.UserId = item.UserId;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			
			return dto;
		}
		
		/// <summary>
		/// A null item throws at the first read; values are copied as they are, with no check that
		/// RoleId or UserId refers to an existing row.
		/// </summary>
		public static RoleUser GetDomainEntityFromDTO(RoleUserDTO item)
		{
			RoleUser entity = new RoleUser();
			entity.Id = item.Id;
			entity.RoleId = item.RoleId;
			entity.UserId = item.UserId;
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
		
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// An existing target file is deleted first.
			System.IO.File.Delete(file);
			// File.Move fails on an existing destination, which is why the delete above must run
			// first.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		
		public static RoleUserDTO LoadXML(string xml)	{
			return Serializer.DeserializeResponse<RoleUserDTO>(xml);
		}

		public static RoleUserDTO LoadXMLFromFile(string file)
		{
			return RoleUserDTO.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}
