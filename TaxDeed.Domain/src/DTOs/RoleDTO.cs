using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	/// <summary>
	/// Carries a role together with its right links and user links, so one object round-trips the
	/// whole role.
	/// </summary>
	public class RoleDTO
	{
		public RoleDTO()
		{			
			// Both child lists start empty, so a role with no links serializes as empty lists
			// rather than missing ones.
			RoleRights = new List<RoleRightDTO>();
			RoleUsers = new List<RoleUserDTO>();
		}
		
		public long Id { get; set; }
		public string RoleName { get; set; }
		public string RoleDescription { get; set; }
		/// <summary>
		/// Active is nullable, so a role with no stored value stays null and is not turned into
		/// false.
		/// </summary>
		public bool? Active { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		/// <summary>
		/// The modify fields stay null until the record has been changed at least once.
		/// </summary>
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }
		
		public List<RoleRightDTO> RoleRights { get; set; }
		public List<RoleUserDTO> RoleUsers { get; set; }
		
		public static RoleDTO GetDTOFromDomainEntity(Role item)
		{
			RoleDTO dto = new RoleDTO();
			dto.Id = item.Id;
			dto.RoleName = item.RoleName;
			dto.RoleDescription = item.RoleDescription;
			dto.Active = item.Active;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			
			RoleRightDTO childDTO1;
			RoleUserDTO childDTO2;
			
			// Child rows are copied field by field into new DTOs. Later changes to the DTO lists
			// do not alter the entity's collections.
			foreach (var childItem1 in item.RoleRights)
			{
				childDTO1 = new RoleRightDTO();
				childDTO1.Id = childItem1.Id;
				childDTO1.RoleId = childItem1.RoleId;
				childDTO1.RightId = childItem1.RightId;
				childDTO1.CreateByUserId = childItem1.CreateByUserId;
				childDTO1.CreateDate = childItem1.CreateDate;
				childDTO1.ModifyByUserId = childItem1.ModifyByUserId;
				childDTO1.ModifyDate = childItem1.ModifyDate;	
				dto.RoleRights.Add(childDTO1);			
			}			
			foreach (var childItem2 in item.RoleUsers)
			{
				childDTO2 = new RoleUserDTO();
				childDTO2.Id = childItem2.Id;
				childDTO2.RoleId = childItem2.RoleId;
				childDTO2.UserId = childItem2.UserId;
				childDTO2.CreateByUserId = childItem2.CreateByUserId;
				childDTO2.CreateDate = childItem2.CreateDate;
				childDTO2.ModifyByUserId = childItem2.ModifyByUserId;
				childDTO2.ModifyDate = childItem2.ModifyDate;	
				dto.RoleUsers.Add(childDTO2);			
			}
			
			return dto;
		}
		
		/// <summary>
		/// This builds a new Role from the DTO, including new RoleRight and RoleUser children in
		/// the same order as the DTO lists.
		/// </summary>
		public static Role GetDomainEntityFromDTO(RoleDTO item)
		{
			Role entity = new Role();
			entity.Id = item.Id;
			entity.RoleName = item.RoleName;
			entity.RoleDescription = item.RoleDescription;
			entity.Active = item.Active;
			entity.CreateByUserId = item.CreateByUserId;
			entity.CreateDate = item.CreateDate;
			entity.ModifyByUserId = item.ModifyByUserId;
			entity.ModifyDate = item.ModifyDate;
			
			RoleRight childEntity1;
			RoleUser childEntity2;
					
			// The loops add to entity.RoleRights and entity.RoleUsers without creating them, so
			// the Role constructor must initialise both collections.
			foreach (var childItem1 in item.RoleRights)
			{
				childEntity1 = new RoleRight();
				childEntity1.Id = childItem1.Id;
				childEntity1.RoleId = childItem1.RoleId;
				childEntity1.RightId = childItem1.RightId;
				childEntity1.CreateByUserId = childItem1.CreateByUserId;
				childEntity1.CreateDate = childItem1.CreateDate;
				childEntity1.ModifyByUserId = childItem1.ModifyByUserId;
				childEntity1.ModifyDate = childItem1.ModifyDate;
				// Each child keeps the RoleId it carried in the DTO. Nothing here makes it match
				// entity.Id.
				entity.RoleRights.Add(childEntity1);
			}			
			foreach (var childItem2 in item.RoleUsers)
			{
				childEntity2 = new RoleUser();
				childEntity2.Id = childItem2.Id;
				childEntity2.RoleId = childItem2.RoleId;
				childEntity2.UserId = childItem2.UserId;
				childEntity2.CreateByUserId = childItem2.CreateByUserId;
				childEntity2.CreateDate = childItem2.CreateDate;
				childEntity2.ModifyByUserId = childItem2.ModifyByUserId;
				childEntity2.ModifyDate = childItem2.ModifyDate;
				entity.RoleUsers.Add(childEntity2);
			}
			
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
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		
		public static RoleDTO LoadXML(string xml)	{
			return Serializer.DeserializeResponse<RoleDTO>(xml);
		}

		public static RoleDTO LoadXMLFromFile(string file)
		{
			return RoleDTO.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}
