/*
 * Keeps a list of ReceiptTypeFeeDTO items and converts it to and from ReceiptTypeFee entities by
 * calling ReceiptTypeFeeDTO's static mappers for each item in turn. The wrapper also serializes
 * itself to XML, writes through a temp file, and reloads from a string or a file.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
	public class ReceiptTypeFeeDTOs
	{
		public ReceiptTypeFeeDTOs()
		{
			// Initializing Items here keeps the conversion loop from needing a null check, and an
			// empty input produces an empty list.
			Items = new List<ReceiptTypeFeeDTO>();
		}
		public List<ReceiptTypeFeeDTO> Items { get; set; }

		/// <summary>
		/// Preserves input order, one DTO per entity, with no deduplication, so the same entity
		/// passed twice yields two equal DTOs. A null sequence throws.
		/// </summary>
		public static ReceiptTypeFeeDTOs GetDTOsFromDomainEntities(IEnumerable<ReceiptTypeFee> ReceiptTypeFees)
		{
			ReceiptTypeFeeDTOs dtos = new ReceiptTypeFeeDTOs();
			ReceiptTypeFeeDTO dto = null;
			foreach (ReceiptTypeFee ReceiptTypeFee in ReceiptTypeFees)
			{
				dto = ReceiptTypeFeeDTO.GetDTOFromDomainEntity(ReceiptTypeFee);
				dtos.Items.Add(dto);
			}
			return dtos;
		}

		/// <summary>
		/// Converts the dtos argument rather than this instance's Items; a null argument or a null
		/// Items list on it throws at the foreach.
		/// </summary>
		public List<ReceiptTypeFee> GetDomainEntitiesFromDTOs(ReceiptTypeFeeDTOs dtos)
		{
			List<ReceiptTypeFee> ReceiptTypeFees = new List<ReceiptTypeFee>();
			ReceiptTypeFee ReceiptTypeFee = null;
			foreach (ReceiptTypeFeeDTO dto in dtos.Items)
			{
				ReceiptTypeFee = ReceiptTypeFeeDTO.GetDomainEntityFromDTO(dto);
				ReceiptTypeFees.Add(ReceiptTypeFee);
			}
			return ReceiptTypeFees;
		}
		public string ToXML()
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}
		/// <summary>
		/// XML is produced before disk access, so a failed serialization leaves the destination
		/// file untouched.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Replaces the target if it already exists.
			System.IO.File.Delete(file);
			// File.Move fails when the destination exists, which the delete above prevents; the
			// target then goes from absent straight to the complete XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		public static ReceiptTypeFeeDTOs LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptTypeFeeDTOs>(xml);
		}
		public static ReceiptTypeFeeDTOs LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptTypeFeeDTOs>(System.IO.File.ReadAllText(file));
		}
	}
}
