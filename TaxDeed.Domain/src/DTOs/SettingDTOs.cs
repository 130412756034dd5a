/*
 * Converts sets of Setting entities to a SettingDTOs list and back, element by element through
 * SettingDTO in source order, and serializes the list to and from XML through the shared
 * Serializer.
 */
using System.Collections;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class SettingDTOs
	{
		public SettingDTOs()
		{			
			Items = new List<SettingDTO>();
		}

		public List<SettingDTO> Items { get; set; }
		
		/// <summary>
		/// Duplicate SettingKey values are kept as separate items; nothing here merges or checks
		/// them.
		/// </summary>
		public static SettingDTOs GetDTOsFromDomainEntities(IEnumerable<Setting> Settings) {
			SettingDTOs dtos = new SettingDTOs();
			SettingDTO dto = null;
			
			foreach (var item in Settings) {
				dto = SettingDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(dto);
			}
			
			return dtos;
		}
		
		/// <summary>
		/// Converts the dtos argument rather than this instance's Items; a null argument throws.
		/// </summary>
		public List<Setting> GetDomainEntitiesFromDTOs(SettingDTOs dtos) {
			List<Setting> entities = new List<Setting>();
			Setting entity = null;
			
			foreach (var item in dtos.Items) {
				entity = SettingDTO.GetDomainEntityFromDTO(item);
				entities.Add(entity);
			}
			
			return entities;
		}		

		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// The XML is complete in a temporary file before the target is deleted and replaced.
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
		
		public static SettingDTOs LoadXML(string xml)	{
			return Serializer.DeserializeResponse<SettingDTOs>(xml);
		}

		public static SettingDTOs LoadXMLFromFile(string file)
		{
			return SettingDTOs.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}
