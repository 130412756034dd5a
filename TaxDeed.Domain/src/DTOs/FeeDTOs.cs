/*
 * Holds a list of FeeDTO so a batch of fees can pass to and from domain entities and XML as one
 * object. Both conversion loops keep input order and hand each item to FeeDTO's static mappers.
 * ToXML and the two load methods go through the shared Serializer.
 */
namespace TaxDeed.Domain.DTOs
{
	using System.Collections.Generic;

	public class FeeDTOs
	{
		public FeeDTOs()
		{
			// Items starts empty rather than null, so an unfilled instance still maps and
			// serializes.
			this.Items = new List<FeeDTO>();
		}

		public List<FeeDTO> Items { get; set; }

		/// <summary>
		/// A null sequence throws on entering the loop, and an empty one gives a FeeDTOs with no
		/// items.
		/// </summary>
		public static FeeDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.Fee> Fees)
		{
			FeeDTOs itemDTOs = new FeeDTOs();
			FeeDTO itemDTO = null;
			foreach (TaxDeed.Domain.Entities.Fee item in Fees)
			{
				itemDTO = FeeDTO.GetDTOFromDomainEntity(item);
				itemDTOs.Items.Add(itemDTO);
			}
			return itemDTOs;
		}

		/// <summary>
		/// Builds a new list from dtos.Items in order, and a null dtos or Items throws
		/// NullReferenceException.
		/// </summary>
		public List<TaxDeed.Domain.Entities.Fee> GetDomainEntitiesFromDTOs(FeeDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.Fee> itemEntities = new List<Domain.Entities.Fee>();

			TaxDeed.Domain.Entities.Fee itemEntity = null;
			foreach (FeeDTO item in dtos.Items)
			{
				itemEntity = FeeDTO.GetDomainEntityFromDTO(item);
				itemEntities.Add(itemEntity);
			}
			return itemEntities;
		}

		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}

		/// <summary>
		/// Temp file, then move into place. Replaces the target file if it already exists. The temp
		/// path is gone after the move, and Delete ignores that.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string xmlTempFileName = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(xmlTempFileName, xml);
			// File.Move without an overwrite flag throws IOException for an existing destination,
			// so this delete has to come first.
			System.IO.File.Delete(file);
			System.IO.File.Move(xmlTempFileName, file);
			System.IO.File.Delete(xmlTempFileName);
		}

		public static FeeDTOs LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<FeeDTOs>(xml);
		}

		public static FeeDTOs LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<FeeDTOs>(System.IO.File.ReadAllText(file));
		}


	}
}
