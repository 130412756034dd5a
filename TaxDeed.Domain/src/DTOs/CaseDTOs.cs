/*
 * Converts between sequences of Case entities and a CaseDTOs wrapper whose Items list holds one
 * CaseDTO per case. It also moves that wrapper to and from XML text or files through the shared
 * Serializer. Each item goes through CaseDTO's own converters, one at a time, so the output keeps
 * the input order.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.DTOs 
{ 
	public  class CaseDTOs 
	{ 
		public CaseDTOs()
		{
			Items = new List<CaseDTO>();
		}

		public List<CaseDTO> Items { get; set; }
		/// <summary>
		/// Walks the entities once in enumeration order. An empty sequence gives an empty Items
		/// list, and a null one throws at the foreach.
		/// </summary>
		public static CaseDTOs GetDTOsFromDomainEntities(IEnumerable<Case> Cases)
		{
			CaseDTOs dtos = new CaseDTOs();
			CaseDTO dto = null;
			foreach(Case t in  Cases )
			{
				dto = CaseDTO.GetDTOFromDomainEntity(t);
				dtos.Items.Add(dto);
			}


			return dtos;
		}

		public List<Case > GetDomainEntitiesFromDTOs(CaseDTOs dtos)
		{
			List<Case> items = new List<Case>();
			Case item = null;
			foreach(CaseDTO dto in dtos.Items)
			{
				item = CaseDTO.GetDomainEntityFromDTO(dto);
				items.Add(item);
			}
			return items;
		}
		
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		public void SaveToXML(string file)
		{
			string xml = this.ToXML();
			string temp = Path.GetTempFileName();
            File.WriteAllText(temp, xml);
            // Replaces file if it already exists.
            File.Delete(file);
            File.Move(temp,file);
			File.Delete(temp);
		}
		
		public static CaseDTOs LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseDTOs>(xml);
		}
		
		public static CaseDTOs LoadXMLFromFile(string file)
		{
			string xml = File.ReadAllText(file);
			return Serializer.DeserializeResponse<CaseDTOs>(xml);
		}
	} 
} 
