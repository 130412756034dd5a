/*
 * Holds a list of RoleDTO objects and converts whole sets of Role entities in either direction,
 * delegating each element to RoleDTO so the child RoleRight and RoleUser lists come along. The
 * list is saved to and loaded from XML through the shared Serializer.
 */
using System.Collections;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class RoleDTOs
	{
		public RoleDTOs()
		{			
			Items = new List<RoleDTO>();
		}

		public List<RoleDTO> Items { get; set; }
		
		/// <summary>
		/// A null Roles sequence throws on enumeration; an empty one gives an empty Items list.
		/// </summary>
		public static RoleDTOs GetDTOsFromDomainEntities(IEnumerable<Role> Roles) {
			RoleDTOs dtos = new RoleDTOs();
			RoleDTO dto = null;
			
			foreach (var item in Roles) {
				dto = RoleDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(dto);
			}
			
			return dtos;
		}
		
		/// <summary>
		/// Iterates the dtos argument rather than this instance's Items.
		/// </summary>
		public List<Role> GetDomainEntitiesFromDTOs(RoleDTOs dtos) {
			List<Role> entities = new List<Role>();
			Role entity = null;
			
			foreach (var item in dtos.Items) {
				entity = RoleDTO.GetDomainEntityFromDTO(item);
				entities.Add(entity);
			}
			
			return entities;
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
		
		public static RoleDTOs LoadXML(string xml)	{
			return Serializer.DeserializeResponse<RoleDTOs>(xml);
		}

		public static RoleDTOs LoadXMLFromFile(string file)
		{
			return RoleDTOs.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}
