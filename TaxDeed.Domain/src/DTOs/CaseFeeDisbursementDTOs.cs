/*
 * Batches CaseFeeDisbursementDTO objects in an Items list and converts whole sequences of
 * CaseFeeDisbursement entities in either direction. The batch is written or read as a single XML
 * document through the shared Serializer. Conversion hands each element to the single-item
 * mappers, so the field set stays defined in CaseFeeDisbursementDTO.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.DTOs 
{ 
	public  class CaseFeeDisbursementDTOs 
	{ 
		public CaseFeeDisbursementDTOs()
		{
			Items = new List<CaseFeeDisbursementDTO>();
		}

		public List<CaseFeeDisbursementDTO> Items { get; set; }
		/// <summary>
		/// Makes one pass in enumeration order: three entities give three Items at indexes 0 to 2.
		/// An empty sequence gives an empty list, and a null one throws.
		/// </summary>
		public static CaseFeeDisbursementDTOs GetDTOsFromDomainEntities(IEnumerable<CaseFeeDisbursement> CaseFeeDisbursements)
		{
			CaseFeeDisbursementDTOs dtos = new CaseFeeDisbursementDTOs();
			CaseFeeDisbursementDTO dto = null;
			foreach(CaseFeeDisbursement t in  CaseFeeDisbursements )
			{
				dto = CaseFeeDisbursementDTO.GetDTOFromDomainEntity(t);
				dtos.Items.Add(dto);
			}


			return dtos;
		}

		/// <summary>
		/// Reads only the argument's Items; the instance it is called on is not consulted.
		/// </summary>
		public List<CaseFeeDisbursement > GetDomainEntitiesFromDTOs(CaseFeeDisbursementDTOs dtos)
		{
			List<CaseFeeDisbursement> items = new List<CaseFeeDisbursement>();
			CaseFeeDisbursement item = null;
			foreach(CaseFeeDisbursementDTO dto in dtos.Items)
			{
				item = CaseFeeDisbursementDTO.GetDomainEntityFromDTO(dto);
				items.Add(item);
			}
			return items;
		}
		
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// A file already at the target path is replaced.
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
		
		public static CaseFeeDisbursementDTOs LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseFeeDisbursementDTOs>(xml);
		}
		
		public static CaseFeeDisbursementDTOs LoadXMLFromFile(string file)
		{
			string xml = File.ReadAllText(file);
			return Serializer.DeserializeResponse<CaseFeeDisbursementDTOs>(xml);
		}
	} 
} 
