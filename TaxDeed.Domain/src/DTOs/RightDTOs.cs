/*
 * Converts between a sequence of Right entities and a RightDTOs list, one RightDTO per element in
 * input order. It also moves the list to and from XML through the shared Serializer. SaveToXML
 * builds on ToXML, and LoadXMLFromFile reads a whole file and hands its text to LoadXML.
 */
using System.Collections;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class RightDTOs
	{
		public RightDTOs()
		{			
			Items = new List<RightDTO>();
		}

		public List<RightDTO> Items { get; set; }
		
		public static RightDTOs GetDTOsFromDomainEntities(IEnumerable<Right> Rights) {
			RightDTOs dtos = new RightDTOs();
			RightDTO dto = null;
			
			foreach (var item in Rights) {
				dto = RightDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(dto);
			}
			
			return dtos;
		}
		
		/// <summary>
		/// Converts the dtos argument, not this instance's Items, so any RightDTOs can serve as the
		/// receiver; an empty list yields an empty result.
		/// </summary>
		public List<Right> GetDomainEntitiesFromDTOs(RightDTOs dtos) {
			List<Right> entities = new List<Right>();
			Right entity = null;
			
			foreach (var item in dtos.Items) {
				entity = RightDTO.GetDomainEntityFromDTO(item);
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
		
		public static RightDTOs LoadXML(string xml)	{
			return Serializer.DeserializeResponse<RightDTOs>(xml);
		}

		public static RightDTOs LoadXMLFromFile(string file)
		{
			return RightDTOs.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}
