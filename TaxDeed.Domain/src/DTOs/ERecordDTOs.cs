/*
 * Wraps a list of ERecordDTO so a batch of records maps and serializes as one unit. Both
 * conversion methods walk the list in order and hand each item to ERecordDTO's own mapper, so
 * output order follows input order.
 */
namespace TaxDeed.Domain.DTOs
{
	using System.Collections.Generic;

	public class ERecordDTOs
	{
		/// <summary>
		/// Items starts empty, so a new instance maps and serializes as zero records rather than
		/// throwing.
		/// </summary>
		public ERecordDTOs()
		{
			this.Items = new List<ERecordDTO>();
		}

		public List<ERecordDTO> Items { get; set; }

		/// <summary>
		/// A null sequence throws when the loop starts, and an empty one gives an empty Items. A
		/// null element throws inside ERecordDTO.GetDTOFromDomainEntity.
		/// </summary>
		public static ERecordDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.ERecord> ERecords)
		{
			ERecordDTOs itemDTOs = new ERecordDTOs();
			ERecordDTO itemDTO = null;
			foreach (TaxDeed.Domain.Entities.ERecord item in ERecords)
			{
				itemDTO = ERecordDTO.GetDTOFromDomainEntity(item);
				itemDTOs.Items.Add(itemDTO);
			}
			return itemDTOs;
		}

		/// <summary>
		/// Builds its result from dtos.Items, and a null dtos or Items throws
		/// NullReferenceException.
		/// </summary>
		public List<TaxDeed.Domain.Entities.ERecord> GetDomainEntitiesFromDTOs(ERecordDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.ERecord> itemEntities = new List<Domain.Entities.ERecord>();

			TaxDeed.Domain.Entities.ERecord itemEntity = null;
			foreach (ERecordDTO item in dtos.Items)
			{
				itemEntity = ERecordDTO.GetDomainEntityFromDTO(item);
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
			// The old file is cleared first because File.Move will not overwrite an existing file.
			System.IO.File.Delete(file);
			System.IO.File.Move(xmlTempFileName, file);
			System.IO.File.Delete(xmlTempFileName);
		}

		public static ERecordDTOs LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ERecordDTOs>(xml);
		}

		public static ERecordDTOs LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ERecordDTOs>(System.IO.File.ReadAllText(file));
		}


	}
}
