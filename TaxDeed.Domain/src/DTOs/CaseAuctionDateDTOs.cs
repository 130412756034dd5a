/*
 * Collects CaseAuctionDateDTO items under Items so a batch of case auction records can be mapped
 * to or from CaseAuctionDate entities and saved or loaded as one XML document through the shared
 * Serializer. Each element goes through CaseAuctionDateDTO's static mappers, and output order
 * matches input order.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
	public class CaseAuctionDateDTOs
	{
		public CaseAuctionDateDTOs()
		{
			Items = new List<CaseAuctionDateDTO>();		
		}
	
		public List<CaseAuctionDateDTO> Items { get; set; }

		/// <summary>
		/// Builds a new wrapper and appends one converted DTO per entity; an empty sequence gives
		/// an empty Items list, and a null sequence throws.
		/// </summary>
		public static CaseAuctionDateDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.CaseAuctionDate> CaseAuctionDates)
		{
			CaseAuctionDateDTOs dtos = new CaseAuctionDateDTOs();
			CaseAuctionDateDTO currentItem = null;

			foreach (var item in CaseAuctionDates)
			{
				currentItem = CaseAuctionDateDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(currentItem);
			}

			return dtos;
		}

		public List <TaxDeed.Domain.Entities.CaseAuctionDate> GetDomainEntitiesFromDTOs(CaseAuctionDateDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.CaseAuctionDate> CaseAuctionDates = new List<TaxDeed.Domain.Entities.CaseAuctionDate>();
			TaxDeed.Domain.Entities.CaseAuctionDate currentItem = null;

			foreach (var item in dtos.Items)
			{
				currentItem = CaseAuctionDateDTO.GetDomainEntityFromDTO(item);
				CaseAuctionDates.Add(currentItem);
			}

			return CaseAuctionDates;
		}
		
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Same write path as the single DTO: the text is built first, then written to a temp file,
		/// copied over the target with overwrite on, and the temp file is deleted.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string tempPath = Path.GetTempFileName();
			File.WriteAllText(tempPath, xml);

			File.Copy(tempPath, file, true);
			File.Delete(tempPath);
		}

		public static CaseAuctionDateDTOs LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseAuctionDateDTOs>(xml);
		}

		public static CaseAuctionDateDTOs LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<CaseAuctionDateDTOs>(File.ReadAllText(file));
		}
	}
}
