/*
 * Carries one LogInfo record's values between the domain entity and XML text. The two static
 * mappers copy the same 18 properties one assignment at a time in opposite directions, so a
 * property added here needs a line in both. ToXML and LoadXML use the shared Serializer, and
 * SaveToXML and LoadXMLFromFile add file access. LogInfoDTOs runs the mappers per item.
 */
namespace TaxDeed.Domain.DTOs
{
	public class LogInfoDTO
	{
		public LogInfoDTO()
		{
		}

		public long Id { get; set; }
		/// <summary>
		/// LogTime is nullable while CreateDate is not. An unset LogTime stays null, but an unset
		/// CreateDate reads DateTime.MinValue.
		/// </summary>
		public System.DateTime? LogTime { get; set; }
		public string LogCategory { get; set; }
		public string LogMessage { get; set; }
		public string LogType { get; set; }
		public string LogStack { get; set; }
		public string LogSource { get; set; }
		public long CreateByUserId { get; set; }
		public System.DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public System.DateTime? ModifyDate { get; set; }
		public string WorkstationName { get; set; }
		public long? ReceiptId { get; set; }
		public long? CheckRequestId { get; set; }
		public long? CaseId { get; set; }
		public long? DocumentId { get; set; }
		public string LogExtra1 { get; set; }
		public string LogExtra2 { get; set; }

		/// <summary>
		/// A null item throws NullReferenceException at the first read. The DTO receives only
		/// strings and values, so it does not follow later edits to the entity.
		/// </summary>
		public static LogInfoDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.LogInfo item)
		{
			LogInfoDTO itemDTO = new LogInfoDTO();

			itemDTO.Id = item.Id;
			itemDTO.LogTime = item.LogTime;
			itemDTO.LogCategory = item.LogCategory;
			itemDTO.LogMessage = item.LogMessage;
			itemDTO.LogType = item.LogType;
			itemDTO.LogStack = item.LogStack;
			itemDTO.LogSource = item.LogSource;
			itemDTO.CreateByUserId = item.CreateByUserId;
			itemDTO.CreateDate = item.CreateDate;
			itemDTO.ModifyByUserId = item.ModifyByUserId;
			itemDTO.ModifyDate = item.ModifyDate;
			itemDTO.WorkstationName = item.WorkstationName;
			itemDTO.ReceiptId = item.ReceiptId;
			itemDTO.CheckRequestId = item.CheckRequestId;
			itemDTO.CaseId = item.CaseId;
			itemDTO.DocumentId = item.DocumentId;
			itemDTO.LogExtra1 = item.LogExtra1;
			itemDTO.LogExtra2 = item.LogExtra2;
			return itemDTO;
		}

		/// <summary>
		/// Creates a fresh entity on each call and copies Id as it is, so a DTO with no Id set
		/// gives an entity with Id 0.
		/// </summary>
		public static TaxDeed.Domain.Entities.LogInfo GetDomainEntityFromDTO(LogInfoDTO item)
		{
			TaxDeed.Domain.Entities.LogInfo itemEntity = new Domain.Entities.LogInfo();

			itemEntity.Id = item.Id;
			itemEntity.LogTime = item.LogTime;
			itemEntity.LogCategory = item.LogCategory;
			itemEntity.LogMessage = item.LogMessage;
			itemEntity.LogType = item.LogType;
			itemEntity.LogStack = item.LogStack;
			itemEntity.LogSource = item.LogSource;
			itemEntity.CreateByUserId = item.CreateByUserId;
			itemEntity.CreateDate = item.CreateDate;
			itemEntity.ModifyByUserId = item.ModifyByUserId;
			itemEntity.ModifyDate = item.ModifyDate;
			itemEntity.WorkstationName = item.WorkstationName;
			itemEntity.ReceiptId = item.ReceiptId;
			itemEntity.CheckRequestId = item.CheckRequestId;
			itemEntity.CaseId = item.CaseId;
			itemEntity.DocumentId = item.DocumentId;
			itemEntity.LogExtra1 = item.LogExtra1;
			itemEntity.LogExtra2 = item.LogExtra2;
			return itemEntity;
		}

		/// <summary>
		/// GetType() is the runtime type, so a derived instance serializes as its own class.
		/// </summary>
		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}

		/// <summary>
		/// Temp file, then move, so the target never holds partial XML. Replaces the target if it
		/// exists. The final Delete then targets a path already moved away, which File.Delete
		/// tolerates.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string xmlTempFileName = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(xmlTempFileName, xml);
			// This delete is required before the move, since File.Move without an overwrite flag
			// throws IOException for an existing destination.
			System.IO.File.Delete(file);
			System.IO.File.Move(xmlTempFileName, file);
			System.IO.File.Delete(xmlTempFileName);
		}

		public static LogInfoDTO LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<LogInfoDTO>(xml);
		}

		/// <summary>
		/// Loads the entire file as text. ReadAllText follows a byte-order mark and otherwise
		/// assumes UTF-8, the encoding SaveToXML writes.
		/// </summary>
		public static LogInfoDTO LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<LogInfoDTO>(System.IO.File.ReadAllText(file));
		}


	}
}
