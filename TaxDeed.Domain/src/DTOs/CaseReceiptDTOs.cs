/*
 * Carries a batch of CaseReceiptDTO objects, each with its fee lines, in an Items list. It
 * converts whole sequences of CaseReceipt entities in both directions by calling CaseReceiptDTO's
 * per-item mappers in input order, and stores or restores the batch as one XML document.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.DTOs 
{ 
	public  class CaseReceiptDTOs 
	{ 
		public CaseReceiptDTOs()
		{
			Items = new List<CaseReceiptDTO>();
		}

		public List<CaseReceiptDTO> Items { get; set; }
		public static CaseReceiptDTOs GetDTOsFromDomainEntities(IEnumerable<CaseReceipt> CaseReceipts)
		{
			CaseReceiptDTOs dtos = new CaseReceiptDTOs();
			CaseReceiptDTO dto = null;
			foreach(CaseReceipt t in  CaseReceipts )
			{
				dto = CaseReceiptDTO.GetDTOFromDomainEntity(t);
				dtos.Items.Add(dto);
			}


			return dtos;
		}

		/// <summary>
		/// Works on the dtos argument rather than on this instance, so the result depends only on
		/// that argument's Items; a null argument throws at dtos.Items.
		/// </summary>
		public List<CaseReceipt > GetDomainEntitiesFromDTOs(CaseReceiptDTOs dtos)
		{
			List<CaseReceipt> items = new List<CaseReceipt>();
			CaseReceipt item = null;
			foreach(CaseReceiptDTO dto in dtos.Items)
			{
				item = CaseReceiptDTO.GetDomainEntityFromDTO(dto);
				items.Add(item);
			}
			return items;
		}
		
		public string ToXML()
		{
			return Serializer.SerializeResponse(this, this.GetType());
		}
		
		/// <summary>
		/// Temp file first, then a move to file. Replaces file if it exists.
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
		
		public static CaseReceiptDTOs LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<CaseReceiptDTOs>(xml);
		}
		
		/// <summary>
		/// Loads the whole file as text, then parses it the same way LoadXML does.
		/// </summary>
		public static CaseReceiptDTOs LoadXMLFromFile(string file)
		{
			string xml = File.ReadAllText(file);
			return Serializer.DeserializeResponse<CaseReceiptDTOs>(xml);
		}
	} 
} 
