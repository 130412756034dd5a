/*
 * Holds a list of RedactDTO items and converts it to and from Redact entities by calling
 * RedactDTO's static mappers once per item. The wrapper also turns itself into XML, saves through
 * a temp file, and loads back from a string or a file.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
	public class RedactDTOs
	{
		public RedactDTOs()
		{
			// The list starts empty so the mapping loop can add to it directly and never returns a
			// null Items.
			Items = new List<RedactDTO>();
		}
		public List<RedactDTO> Items { get; set; }

		/// <summary>
		/// One DTO per entity, in input order. An empty input gives an empty Items list, and a null
		/// input throws at the foreach.
		/// </summary>
		public static RedactDTOs GetDTOsFromDomainEntities(IEnumerable<Redact> Redacts)
		{
			RedactDTOs dtos = new RedactDTOs();
			RedactDTO dto = null;
			foreach (Redact Redact in Redacts)
			{
				dto = RedactDTO.GetDTOFromDomainEntity(Redact);
				dtos.Items.Add(dto);
			}
			return dtos;
		}

		/// <summary>
		/// Converts only the dtos argument and ignores this instance's Items; a null argument
		/// throws.
		/// </summary>
		public List<Redact> GetDomainEntitiesFromDTOs(RedactDTOs dtos)
		{
			List<Redact> Redacts = new List<Redact>();
			Redact Redact = null;
			foreach (RedactDTO dto in dtos.Items)
			{
				Redact = RedactDTO.GetDomainEntityFromDTO(dto);
				Redacts.Add(Redact);
			}
			return Redacts;
		}
		public string ToXML()
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Replaces the target if it exists.
			System.IO.File.Delete(file);
			// Because File.Move does not overwrite, the delete above must come first; the target
			// then holds either nothing or the full XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		public static RedactDTOs LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<RedactDTOs>(xml);
		}
		public static RedactDTOs LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<RedactDTOs>(System.IO.File.ReadAllText(file));
		}
	}
}
