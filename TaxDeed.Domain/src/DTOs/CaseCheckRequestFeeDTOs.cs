/*
 * Wraps a list of CaseCheckRequestFeeDTO items so fee lines can be mapped to or from
 * CaseCheckRequestFee entities in bulk and stored or loaded as a single XML document through the
 * shared Serializer. Each element is converted by CaseCheckRequestFeeDTO's static mappers, keeping
 * order. These standalone fee lists are separate from the fee lists nested inside
 * CaseCheckRequestDTO.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
	public class CaseCheckRequestFeeDTOs
	{
		public CaseCheckRequestFeeDTOs()
		{
			Items = new List<CaseCheckRequestFeeDTO>();		
		}
	
		public List<CaseCheckRequestFeeDTO> Items { get; set; }

		/// <summary>
		/// Empty input gives an empty Items list; null input throws when the loop starts.
		/// </summary>
		public static CaseCheckRequestFeeDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.CaseCheckRequestFee> CaseCheckRequestFees)
		{
			CaseCheckRequestFeeDTOs dtos = new CaseCheckRequestFeeDTOs();
			CaseCheckRequestFeeDTO currentItem = null;

			foreach (var item in CaseCheckRequestFees)
			{
				currentItem = CaseCheckRequestFeeDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(currentItem);
			}

			return dtos;
		}

		/// <summary>
		/// Reads only the argument's Items, not this instance's; a null list throws.
		/// </summary>
		public List <TaxDeed.Domain.Entities.CaseCheckRequestFee> GetDomainEntitiesFromDTOs(CaseCheckRequestFeeDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.CaseCheckRequestFee> CaseCheckRequestFees = new List<TaxDeed.Domain.Entities.CaseCheckRequestFee>();
			TaxDeed.Domain.Entities.CaseCheckRequestFee currentItem = null;

			foreach (var item in dtos.Items)
			{
				currentItem = CaseCheckRequestFeeDTO.GetDomainEntityFromDTO(item);
				CaseCheckRequestFees.Add(currentItem);
			}

			return CaseCheckRequestFees;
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

		/// <summary>
		/// Counterpart of ToXML: returns whatever the Serializer rebuilds from the text.
		/// </summary>
		public static CaseCheckRequestFeeDTOs LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseCheckRequestFeeDTOs>(xml);
		}

		public static CaseCheckRequestFeeDTOs LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<CaseCheckRequestFeeDTOs>(File.ReadAllText(file));
		}
	}
}
