/*
 * Bundles CaseCheckRequestDTO items so a set of check requests, each with its nested fee lines,
 * can be mapped to or from entities in one pass and written or read as one XML document through
 * the shared Serializer. Each element is handed to CaseCheckRequestDTO's static mappers, which
 * also copy the fee lists.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
	public class CaseCheckRequestDTOs
	{
		public CaseCheckRequestDTOs()
		{
			Items = new List<CaseCheckRequestDTO>();		
		}
	
		public List<CaseCheckRequestDTO> Items { get; set; }

		public static CaseCheckRequestDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.CaseCheckRequest> CaseCheckRequests)
		{
			CaseCheckRequestDTOs dtos = new CaseCheckRequestDTOs();
			CaseCheckRequestDTO currentItem = null;

			foreach (var item in CaseCheckRequests)
			{
				currentItem = CaseCheckRequestDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(currentItem);
			}

			return dtos;
		}

		/// <summary>
		/// Uses only the dtos argument's Items; this instance's own list is not read. A null
		/// argument or a null Items list throws.
		/// </summary>
		public List <TaxDeed.Domain.Entities.CaseCheckRequest> GetDomainEntitiesFromDTOs(CaseCheckRequestDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.CaseCheckRequest> CaseCheckRequests = new List<TaxDeed.Domain.Entities.CaseCheckRequest>();
			TaxDeed.Domain.Entities.CaseCheckRequest currentItem = null;

			foreach (var item in dtos.Items)
			{
				currentItem = CaseCheckRequestDTO.GetDomainEntityFromDTO(item);
				CaseCheckRequests.Add(currentItem);
			}

			return CaseCheckRequests;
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

		public static CaseCheckRequestDTOs LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseCheckRequestDTOs>(xml);
		}

		/// <summary>
		/// File.ReadAllText loads the whole document before deserializing; a missing file throws
		/// FileNotFoundException.
		/// </summary>
		public static CaseCheckRequestDTOs LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<CaseCheckRequestDTOs>(File.ReadAllText(file));
		}
	}
}
