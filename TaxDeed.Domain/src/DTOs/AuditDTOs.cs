/*
 * Holds a list of AuditDTO items so a set of audit records can be mapped to and from Audit
 * entities in one call and written or read as a single XML document through the shared Serializer.
 * Each element is converted by AuditDTO's own mappers, in input order.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
	public class AuditDTOs
	{
		public AuditDTOs()
		{
			Items = new List<AuditDTO>();		
		}
	
		public List<AuditDTO> Items { get; set; }

		public static AuditDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.Audit> Audits)
		{
			AuditDTOs dtos = new AuditDTOs();
			AuditDTO currentItem = null;

			foreach (var item in Audits)
			{
				currentItem = AuditDTO.GetDTOFromDomainEntity(item);
				dtos.Items.Add(currentItem);
			}

			return dtos;
		}

		/// <summary>
		/// Reads only the Items of the argument, not of the instance it is called on; a null Items
		/// list throws when the loop starts.
		/// </summary>
		public List <TaxDeed.Domain.Entities.Audit> GetDomainEntitiesFromDTOs(AuditDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.Audit> Audits = new List<TaxDeed.Domain.Entities.Audit>();
			TaxDeed.Domain.Entities.Audit currentItem = null;

			foreach (var item in dtos.Items)
			{
				currentItem = AuditDTO.GetDomainEntityFromDTO(item);
				Audits.Add(currentItem);
			}

			return Audits;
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

		public static AuditDTOs LoadXML(string xml)
		{
			return Serializer.DeserializeResponse<AuditDTOs>(xml);
		}

		public static AuditDTOs LoadXMLFromFile(string file)
		{
			return Serializer.DeserializeResponse<AuditDTOs>(File.ReadAllText(file));
		}
	}
}
