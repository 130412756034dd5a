/*
 * Converts sets of RoleRight entities to a RoleRightDTOs list and back, element by element through
 * RoleRightDTO in source order, and serializes the list to and from XML. LoadXMLFromFile reads the
 * entire file into memory before parsing.
 */
using System.Collections;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class RoleRightDTOs
	{
		public RoleRightDTOs()
		{			
			Items = new List<RoleRightDTO>();
		}

		public List<RoleRightDTO> Items { get; set; }
		
		/// <summary>
		/// Throws on a null sequence; each entity becomes exactly one DTO, so the counts match.
		/// </summary>
		public static RoleRightDTOs GetDTOsFromDomainEntities(IEnumerable<RoleRight> RoleRights) {
			RoleRightDTOs dtos = new RoleRightDTOs();
			RoleRightDTO dto = null;
			
			foreach (var item in RoleRights) {
				dto = RoleRightDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(dto);
			}
			
			return dtos;
		}
		
		/// <summary>
		/// Reads dtos.Items from the argument, not from this instance, and returns a new list on
		/// each call.
		/// </summary>
		public List<RoleRight> GetDomainEntitiesFromDTOs(RoleRightDTOs dtos) {
			List<RoleRight> entities = new List<RoleRight>();
			RoleRight entity = null;
			
			foreach (var item in dtos.Items) {
				entity = RoleRightDTO.GetDomainEntityFromDTO(item);
				entities.Add(entity);
			}
			
			return entities;
		}		

		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// The target file is replaced only after the XML has been fully written to a temporary
		/// file.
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
		
		public static RoleRightDTOs LoadXML(string xml)	{
			return Serializer.DeserializeResponse<RoleRightDTOs>(xml);
		}

		public static RoleRightDTOs LoadXMLFromFile(string file)
		{
			return RoleRightDTOs.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}
