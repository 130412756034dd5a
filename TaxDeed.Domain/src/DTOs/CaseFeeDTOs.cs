/*
 * Wraps a list of CaseFeeDTO objects so that a batch of fees, each with its disbursements, can be
 * converted to and from CaseFee entities. The batch can also be saved or loaded as one XML
 * document. Each element goes through CaseFeeDTO's single-item mappers in input order.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.DTOs 
{ 
	public  class CaseFeeDTOs 
	{ 
		public CaseFeeDTOs()
		{
			Items = new List<CaseFeeDTO>();
		}

		public List<CaseFeeDTO> Items { get; set; }
		public static CaseFeeDTOs GetDTOsFromDomainEntities(IEnumerable<CaseFee> CaseFees)
		{
			CaseFeeDTOs dtos = new CaseFeeDTOs();
			CaseFeeDTO dto = null;
			foreach(CaseFee t in  CaseFees )
			{
				dto = CaseFeeDTO.GetDTOFromDomainEntity(t);
				dtos.Items.Add(dto);
			}


			return dtos;
		}

		/// <summary>
		/// Converts the Items of the dtos argument, not of the instance it is called on, so any
		/// instance, even an empty one, can be used to call it.
		/// </summary>
		public List<CaseFee > GetDomainEntitiesFromDTOs(CaseFeeDTOs dtos)
		{
			List<CaseFee> items = new List<CaseFee>();
			CaseFee item = null;
			foreach(CaseFeeDTO dto in dtos.Items)
			{
				item = CaseFeeDTO.GetDomainEntityFromDTO(dto);
				items.Add(item);
			}
			return items;
		}
		
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Replaces the target file if it is already present.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();
			string temp = Path.GetTempFileName();
            File.WriteAllText(temp, xml);
            File.Delete(file);
            File.Move(temp,file);
			File.Delete(temp);
		}
		
		public static CaseFeeDTOs LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseFeeDTOs>(xml);
		}
		
		public static CaseFeeDTOs LoadXMLFromFile(string file)
		{
			string xml = File.ReadAllText(file);
			return Serializer.DeserializeResponse<CaseFeeDTOs>(xml);
		}
	} 
} 
