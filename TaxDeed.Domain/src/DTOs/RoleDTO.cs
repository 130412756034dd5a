/*
 * Copies a Role and its RoleRight and RoleUser children field by field into a serializable RoleDTO
 * and back, and saves or loads a single RoleDTO as XML. Both mapping directions build the child
 * objects inline, using the same field set that RoleRightDTO and RoleUserDTO map, so a field added
 * to a child must be added in both places. ToXML and LoadXML go through the shared Serializer, and
 * the file methods wrap them with disk reads and writes.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class RoleDTO
	{
		/// <summary>
		/// Both child lists start empty so the mapping loops can Add without a null check, and a
		/// DTO built by hand has no null lists.
		/// </summary>
		public RoleDTO()
		{			
			RoleRights = new List<RoleRightDTO>();
			RoleUsers = new List<RoleUserDTO>();
		}
		
		public long Id { get; set; }
		public string RoleName { get; set; }
		public string RoleDescription { get; set; }
		public bool? Active { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public DateTime? ModifyDate { get; set; }
		
		public List<RoleRightDTO> RoleRights { get; set; }
		public List<RoleUserDTO> RoleUsers { get; set; }
		
		/// <summary>
		/// A null item throws at the first field read, and a null RoleRights or RoleUsers
		/// collection throws in its foreach; children keep their source order.
		/// </summary>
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
			
			RoleRightDTO roleRightDTO;
			RoleUserDTO roleUserDTO;
			
			foreach (var roleRight in item.RoleRights)
			{
				roleRightDTO = new RoleRightDTO();
				roleRightDTO.Id = roleRight.Id;
				roleRightDTO.RoleId = roleRight.RoleId;
				roleRightDTO.RightId = roleRight.RightId;
				roleRightDTO.CreateByUserId = roleRight.CreateByUserId;
				roleRightDTO.CreateDate = roleRight.CreateDate;
				roleRightDTO.ModifyByUserId = roleRight.ModifyByUserId;
				roleRightDTO.ModifyDate = roleRight.ModifyDate;	
				dto.RoleRights.Add(roleRightDTO);			
			}			
			foreach (var roleUser in item.RoleUsers)
			{
				roleUserDTO = new RoleUserDTO();
				roleUserDTO.Id = roleUser.Id;
				roleUserDTO.RoleId = roleUser.RoleId;
				roleUserDTO.UserId = roleUser.UserId;
				roleUserDTO.CreateByUserId = roleUser.CreateByUserId;
				roleUserDTO.CreateDate = roleUser.CreateDate;
				roleUserDTO.ModifyByUserId = roleUser.ModifyByUserId;
				roleUserDTO.ModifyDate = roleUser.ModifyDate;	
				dto.RoleUsers.Add(roleUserDTO);			
			}
			
			return dto;
		}
		
		/// <summary>
		/// Adds into entity.RoleRights and entity.RoleUsers, so the new Role must expose non-null
		/// collections for these calls to work; a DTO whose lists were set to null throws in its
		/// foreach.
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
			
			RoleRight roleRightEntity;
			RoleUser roleUserEntity;
					
			foreach (var roleRight in item.RoleRights)
			{
				roleRightEntity = new RoleRight();
				roleRightEntity.Id = roleRight.Id;
				roleRightEntity.RoleId = roleRight.RoleId;
				roleRightEntity.RightId = roleRight.RightId;
				roleRightEntity.CreateByUserId = roleRight.CreateByUserId;
				roleRightEntity.CreateDate = roleRight.CreateDate;
				roleRightEntity.ModifyByUserId = roleRight.ModifyByUserId;
				roleRightEntity.ModifyDate = roleRight.ModifyDate;
				entity.RoleRights.Add(roleRightEntity);
			}			
			foreach (var roleUser in item.RoleUsers)
			{
				roleUserEntity = new RoleUser();
				roleUserEntity.Id = roleUser.Id;
				roleUserEntity.RoleId = roleUser.RoleId;
				roleUserEntity.UserId = roleUser.UserId;
				roleUserEntity.CreateByUserId = roleUser.CreateByUserId;
				roleUserEntity.CreateDate = roleUser.CreateDate;
				roleUserEntity.ModifyByUserId = roleUser.ModifyByUserId;
				roleUserEntity.ModifyDate = roleUser.ModifyDate;
				entity.RoleUsers.Add(roleUserEntity);
			}
			
			return entity;
		}

		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Writes the whole XML to a fresh temporary file first, so the target is touched only
		/// after the serialized text exists on disk.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// An existing target file is deleted first.
			System.IO.File.Delete(file);
			// File.Move throws when the destination already exists, hence the delete just above;
			// that delete does not throw when the target is absent, so a first save works.
			System.IO.File.Move(tempFile, file);
			// After the move the temporary path no longer exists, and File.Delete on a missing
			// path returns without error.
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
