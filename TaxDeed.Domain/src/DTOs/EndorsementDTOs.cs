/*
 * Groups EndorsementDTO items into one list so a set of endorsements can be mapped or saved as a
 * single XML document. Each conversion loops over its input in order and calls EndorsementDTO's
 * per-item mapper, so positions are preserved.
 */
namespace TaxDeed.Domain.DTOs
{
	using System.Collections.Generic;

	public class EndorsementDTOs
	{
		public EndorsementDTOs()
		{
			// Items is created here, so a fresh instance converts and serializes as zero items
			// instead of failing on a null list.
			this.Items = new List<EndorsementDTO>();
		}

		public List<EndorsementDTO> Items { get; set; }

		/// <summary>
		/// A null sequence throws as the loop starts, and an empty sequence returns an empty Items.
		/// A null element throws inside the per-item mapper.
		/// </summary>
		public static EndorsementDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.Endorsement> Endorsements)
		{
			EndorsementDTOs itemDTOs = new EndorsementDTOs();
			EndorsementDTO itemDTO = null;
			foreach (TaxDeed.Domain.Entities.Endorsement item in Endorsements)
			{
				itemDTO = EndorsementDTO.GetDTOFromDomainEntity(item);
				itemDTOs.Items.Add(itemDTO);
			}
			return itemDTOs;
		}

		/// <summary>
		/// Maps the items of dtos into a new list, and a null dtos or a null Items throws.
		/// </summary>
		public List<TaxDeed.Domain.Entities.Endorsement> GetDomainEntitiesFromDTOs(EndorsementDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.Endorsement> itemEntities = new List<Domain.Entities.Endorsement>();

			TaxDeed.Domain.Entities.Endorsement itemEntity = null;
			foreach (EndorsementDTO item in dtos.Items)
			{
				itemEntity = EndorsementDTO.GetDomainEntityFromDTO(item);
				itemEntities.Add(itemEntity);
			}
			return itemEntities;
		}

		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}

		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string xmlTempFileName = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(xmlTempFileName, xml);
			// The old file goes first, since File.Move refuses an existing destination. The later
			// Delete on the moved temp path finds nothing and does not throw.
			System.IO.File.Delete(file);
			System.IO.File.Move(xmlTempFileName, file);
			System.IO.File.Delete(xmlTempFileName);
		}

		public static EndorsementDTOs LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<EndorsementDTOs>(xml);
		}

		public static EndorsementDTOs LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<EndorsementDTOs>(System.IO.File.ReadAllText(file));
		}


	}
}
