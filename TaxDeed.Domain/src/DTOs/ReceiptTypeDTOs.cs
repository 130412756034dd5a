/*
 * Holds a list of ReceiptTypeDTO items and maps it to and from ReceiptType entities by calling
 * ReceiptTypeDTO's static mappers once per item, so each type's fee rows are converted along with
 * it. The wrapper can also serialize itself to XML, save through a temp file, and load back from a
 * string or a file.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
	public class ReceiptTypeDTOs
	{
		public ReceiptTypeDTOs()
		{
			// An empty starting list means the mapping loop can add at once and never returns a
			// null Items.
			Items = new List<ReceiptTypeDTO>();
		}
		public List<ReceiptTypeDTO> Items { get; set; }

		/// <summary>
		/// Result order follows the input sequence. An empty sequence gives an empty Items list,
		/// and a null sequence throws at the foreach.
		/// </summary>
		public static ReceiptTypeDTOs GetDTOsFromDomainEntities(IEnumerable<ReceiptType> ReceiptTypes)
		{
			ReceiptTypeDTOs dtos = new ReceiptTypeDTOs();
			ReceiptTypeDTO dto = null;
			foreach (ReceiptType ReceiptType in ReceiptTypes)
			{
				dto = ReceiptTypeDTO.GetDTOFromDomainEntity(ReceiptType);
				dtos.Items.Add(dto);
			}
			return dtos;
		}

		/// <summary>
		/// Works only on the dtos argument and does not read this instance's Items. A null dtos, or
		/// a null dtos.Items, throws.
		/// </summary>
		public List<ReceiptType> GetDomainEntitiesFromDTOs(ReceiptTypeDTOs dtos)
		{
			List<ReceiptType> ReceiptTypes = new List<ReceiptType>();
			ReceiptType ReceiptType = null;
			foreach (ReceiptTypeDTO dto in dtos.Items)
			{
				ReceiptType = ReceiptTypeDTO.GetDomainEntityFromDTO(dto);
				ReceiptTypes.Add(ReceiptType);
			}
			return ReceiptTypes;
		}
		public string ToXML()
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}
		/// <summary>
		/// Serializes first, so an exception in ToXML happens before any file is created, deleted
		/// or moved.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Replaces the target if it exists.
			System.IO.File.Delete(file);
			// File.Move throws if the destination exists, which the delete above prevents; readers
			// of the target path see either no file or the complete XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		public static ReceiptTypeDTOs LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptTypeDTOs>(xml);
		}
		public static ReceiptTypeDTOs LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptTypeDTOs>(System.IO.File.ReadAllText(file));
		}
	}
}
