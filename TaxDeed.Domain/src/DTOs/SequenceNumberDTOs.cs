/*
 * Holds a list of SequenceNumberDTO objects and converts whole sets of SequenceNumber entities in
 * either direction, one element at a time in source order through SequenceNumberDTO. The list
 * moves to and from XML through the shared Serializer, with file helpers built on top.
 */
using System.Collections;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.DTOs
{
	public class SequenceNumberDTOs
	{
		public SequenceNumberDTOs()
		{			
			Items = new List<SequenceNumberDTO>();
		}

		public List<SequenceNumberDTO> Items { get; set; }
		
		/// <summary>
		/// A null sequence throws on enumeration; an empty one yields a DTO list with zero items.
		/// </summary>
		public static SequenceNumberDTOs GetDTOsFromDomainEntities(IEnumerable<SequenceNumber> SequenceNumbers) {
			SequenceNumberDTOs dtos = new SequenceNumberDTOs();
			SequenceNumberDTO dto = null;
			
			foreach (var item in SequenceNumbers) {
				dto = SequenceNumberDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(dto);
			}
			
			return dtos;
		}
		
		/// <summary>
		/// Works from the dtos argument, not this instance, and returns a new list on each call.
		/// </summary>
		public List<SequenceNumber> GetDomainEntitiesFromDTOs(SequenceNumberDTOs dtos) {
			List<SequenceNumber> entities = new List<SequenceNumber>();
			SequenceNumber entity = null;
			
			foreach (var item in dtos.Items) {
				entity = SequenceNumberDTO.GetDomainEntityFromDTO(item);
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
		
		public static SequenceNumberDTOs LoadXML(string xml)	{
			return Serializer.DeserializeResponse<SequenceNumberDTOs>(xml);
		}

		/// <summary>
		/// Reads the file fully into a string before parsing.
		/// </summary>
		public static SequenceNumberDTOs LoadXMLFromFile(string file)
		{
			return SequenceNumberDTOs.LoadXML(System.IO.File.ReadAllText(file));
		}		
	}
}
