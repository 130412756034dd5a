/*
 * Holds a list of LogInfoDTO so a batch of log records maps and serializes as one object. Both
 * conversions loop over their input in order and call LogInfoDTO's per-item mappers, so positions
 * are kept.
 */
namespace TaxDeed.Domain.DTOs
{
	using System.Collections.Generic;

	public class LogInfoDTOs
	{
		public LogInfoDTOs()
		{
			// Items is created here, so a new instance has an empty list rather than null.
			this.Items = new List<LogInfoDTO>();
		}

		public List<LogInfoDTO> Items { get; set; }

		/// <summary>
		/// A null sequence throws on entering the loop, and an empty one returns an empty Items.
		/// </summary>
		public static LogInfoDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.LogInfo> LogInfos)
		{
			LogInfoDTOs itemDTOs = new LogInfoDTOs();
			LogInfoDTO itemDTO = null;
			foreach (TaxDeed.Domain.Entities.LogInfo item in LogInfos)
			{
				itemDTO = LogInfoDTO.GetDTOFromDomainEntity(item);
				itemDTOs.Items.Add(itemDTO);
			}
			return itemDTOs;
		}

		/// <summary>
		/// Builds a new list from dtos.Items, and a null dtos or a null Items throws
		/// NullReferenceException.
		/// </summary>
		public List<TaxDeed.Domain.Entities.LogInfo> GetDomainEntitiesFromDTOs(LogInfoDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.LogInfo> itemEntities = new List<Domain.Entities.LogInfo>();

			TaxDeed.Domain.Entities.LogInfo itemEntity = null;
			foreach (LogInfoDTO item in dtos.Items)
			{
				itemEntity = LogInfoDTO.GetDomainEntityFromDTO(item);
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
			// This delete must come before File.Move, which throws IOException when the
			// destination already exists.
			System.IO.File.Delete(file);
			System.IO.File.Move(xmlTempFileName, file);
			System.IO.File.Delete(xmlTempFileName);
		}

		public static LogInfoDTOs LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<LogInfoDTOs>(xml);
		}

		public static LogInfoDTOs LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<LogInfoDTOs>(System.IO.File.ReadAllText(file));
		}


	}
}
