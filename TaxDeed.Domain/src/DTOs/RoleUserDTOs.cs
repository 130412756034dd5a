/*
 * Converts sets of RoleUser entities to a RoleUserDTOs list and back by delegating each element to
 * RoleUserDTO in source order. The list moves to and from XML through the shared Serializer.
 */
using System.Collections;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class RoleUserDTOs
	{
		/// <summary>
		/// Items starts empty so GetDTOsFromDomainEntities can Add to a new instance straight away.
		/// </summary>
		public RoleUserDTOs()
		{			
			Items = new List<RoleUserDTO>();
		}

		public List<RoleUserDTO> Items { get; set; }
		
		public static RoleUserDTOs GetDTOsFromDomainEntities(IEnumerable<RoleUser> RoleUsers) {
			RoleUserDTOs dtos = new RoleUserDTOs();
			RoleUserDTO dto = null;
			
			foreach (var item in RoleUsers) {
				dto = RoleUserDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(dto);
			}
			
			return dtos;
		}
		
		/// <summary>
		/// Converts the dtos argument only; this instance's own Items plays no part.
		/// </summary>
		public List<RoleUser> GetDomainEntitiesFromDTOs(RoleUserDTOs dtos) {
			List<RoleUser> entities = new List<RoleUser>();
			RoleUser entity = null;
			
			foreach (var item in dtos.Items) {
				entity = RoleUserDTO.GetDomainEntityFromDTO(item);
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
		
		public static RoleUserDTOs LoadXML(string xml)	{
			return Serializer.DeserializeResponse<RoleUserDTOs>(xml);
		}

		/// <summary>
		/// Reads the whole file as text, then parses it with LoadXML; a missing file throws from
		/// ReadAllText.
		/// </summary>
		public static RoleUserDTOs LoadXMLFromFile(string file)
		{
			return RoleUserDTOs.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}
