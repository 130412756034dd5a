/*
 * Wraps a list of AuctionDateDTO items so a whole set of auction dates can be converted to and
 * from domain entities and moved as one XML document. Conversion in either direction hands each
 * element to AuctionDateDTO's per-item mappers and keeps input order. The XML methods pass this
 * whole object to the shared Serializer, and LoadXML or LoadXMLFromFile rebuild it.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
	public class AuctionDateDTOs
	{
		public AuctionDateDTOs()
		{
			Items = new List<AuctionDateDTO>();		
		}
	
		public List<AuctionDateDTO> Items { get; set; }

		/// <summary>
		/// A null sequence throws when the loop starts; an empty one returns a wrapper whose Items
		/// is an empty list, not null.
		/// </summary>
		public static AuctionDateDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.AuctionDate> AuctionDates)
		{
			AuctionDateDTOs dtos = new AuctionDateDTOs();
			AuctionDateDTO currentItem = null;

			foreach (var item in AuctionDates)
			{
				currentItem = AuctionDateDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(currentItem);
			}

			return dtos;
		}

		public List <TaxDeed.Domain.Entities.AuctionDate> GetDomainEntitiesFromDTOs(AuctionDateDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.AuctionDate> AuctionDates = new List<TaxDeed.Domain.Entities.AuctionDate>();
			TaxDeed.Domain.Entities.AuctionDate currentItem = null;

			foreach (var item in dtos.Items)
			{
				currentItem = AuctionDateDTO.GetDomainEntityFromDTO(item);
				AuctionDates.Add(currentItem);
			}

			return AuctionDates;
		}
		
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string tempPath = Path.GetTempFileName();
			File.WriteAllText(tempPath, xml);

			File.Copy(tempPath, file, true);
			File.Delete(tempPath);
		}

		public static AuctionDateDTOs LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<AuctionDateDTOs>(xml);
		}

		public static AuctionDateDTOs LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<AuctionDateDTOs>(File.ReadAllText(file));
		}
	}
}
