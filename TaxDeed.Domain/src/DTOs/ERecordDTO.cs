/*
 * Moves one ERecord's values between the domain entity and XML text. GetDTOFromDomainEntity and
 * GetDomainEntityFromDTO copy the same 28 properties, one assignment each, in opposite directions.
 * A property added here must therefore be added to both methods, or it is dropped on that side.
 * ToXML and LoadXML call the shared Serializer, and SaveToXML and LoadXMLFromFile wrap those calls
 * with file access. ERecordDTOs calls the two mapping methods once per list item.
 */
namespace TaxDeed.Domain.DTOs
{
	public class ERecordDTO
	{
		/// <summary>
		/// Nothing is set here, so every property starts at its type default: null for the strings
		/// and nullable values, 0 for Id and CreateByUserId, and DateTime.MinValue for CreateDate.
		/// </summary>
		public ERecordDTO()
		{
		}

		public long Id { get; set; }
		public string PackageReturnedS { get; set; }
		public string PackageSubmittedS { get; set; }
		public System.DateTime? SubmitDate { get; set; }
		public System.DateTime? ReturnDate { get; set; }
		public string Status { get; set; }
		public string Errors { get; set; }
		public long? CrossRefID { get; set; }
		public int? NumberOfPages { get; set; }
		public System.DateTime? RecordDate { get; set; }
		public string ClerkNumber { get; set; }
		public string BookType { get; set; }
		public string BookNumber { get; set; }
		public string PageNumber { get; set; }
		public string ReceiptNumber { get; set; }
		public decimal? RecordingFees { get; set; }
		public long CreateByUserId { get; set; }
		public System.DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public System.DateTime? ModifyDate { get; set; }
		public long? CaseId { get; set; }
		public string DirectNames { get; set; }
		public string ReverseNames { get; set; }
		public long? DocumentId { get; set; }
		public string CrossRefNum { get; set; }
		public long? TransactionId { get; set; }
		public string DocType { get; set; }
		public long? DocumentTypeID { get; set; }

		/// <summary>
		/// Reads every property from item, so a null item throws NullReferenceException on the
		/// first read. Each copied value is a string, a nullable value or a plain value, so the new
		/// DTO shares no mutable object with the entity.
		/// </summary>
		public static ERecordDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.ERecord item)
		{
			ERecordDTO itemDTO = new ERecordDTO();

			itemDTO.Id = item.Id;
			itemDTO.PackageReturnedS = item.PackageReturnedS;
			itemDTO.PackageSubmittedS = item.PackageSubmittedS;
			itemDTO.SubmitDate = item.SubmitDate;
			itemDTO.ReturnDate = item.ReturnDate;
			itemDTO.Status = item.Status;
			itemDTO.Errors = item.Errors;
			itemDTO.CrossRefID = item.CrossRefID;
			itemDTO.NumberOfPages = item.NumberOfPages;
			itemDTO.RecordDate = item.RecordDate;
			itemDTO.ClerkNumber = item.ClerkNumber;
			itemDTO.BookType = item.BookType;
			itemDTO.BookNumber = item.BookNumber;
			itemDTO.PageNumber = item.PageNumber;
			itemDTO.ReceiptNumber = item.ReceiptNumber;
			itemDTO.RecordingFees = item.RecordingFees;
			itemDTO.CreateByUserId = item.CreateByUserId;
			itemDTO.CreateDate = item.CreateDate;
			itemDTO.ModifyByUserId = item.ModifyByUserId;
			itemDTO.ModifyDate = item.ModifyDate;
			itemDTO.CaseId = item.CaseId;
			itemDTO.DirectNames = item.DirectNames;
			itemDTO.ReverseNames = item.ReverseNames;
			itemDTO.DocumentId = item.DocumentId;
			itemDTO.CrossRefNum = item.CrossRefNum;
			itemDTO.TransactionId = item.TransactionId;
			itemDTO.DocType = item.DocType;
			itemDTO.DocumentTypeID = item.DocumentTypeID;
			return itemDTO;
		}

		/// <summary>
		/// Builds a new entity on each call and copies Id as it stands, so a DTO whose Id was never
		/// set yields an entity with Id 0. A null item throws NullReferenceException.
		/// </summary>
		public static TaxDeed.Domain.Entities.ERecord GetDomainEntityFromDTO(ERecordDTO item)
		{
			TaxDeed.Domain.Entities.ERecord itemEntity = new Domain.Entities.ERecord();

			itemEntity.Id = item.Id;
			itemEntity.PackageReturnedS = item.PackageReturnedS;
			itemEntity.PackageSubmittedS = item.PackageSubmittedS;
			itemEntity.SubmitDate = item.SubmitDate;
			itemEntity.ReturnDate = item.ReturnDate;
			itemEntity.Status = item.Status;
			itemEntity.Errors = item.Errors;
			itemEntity.CrossRefID = item.CrossRefID;
			itemEntity.NumberOfPages = item.NumberOfPages;
			itemEntity.RecordDate = item.RecordDate;
			itemEntity.ClerkNumber = item.ClerkNumber;
			itemEntity.BookType = item.BookType;
			itemEntity.BookNumber = item.BookNumber;
			itemEntity.PageNumber = item.PageNumber;
			itemEntity.ReceiptNumber = item.ReceiptNumber;
			itemEntity.RecordingFees = item.RecordingFees;
			itemEntity.CreateByUserId = item.CreateByUserId;
			itemEntity.CreateDate = item.CreateDate;
			itemEntity.ModifyByUserId = item.ModifyByUserId;
			itemEntity.ModifyDate = item.ModifyDate;
			itemEntity.CaseId = item.CaseId;
			itemEntity.DirectNames = item.DirectNames;
			itemEntity.ReverseNames = item.ReverseNames;
			itemEntity.DocumentId = item.DocumentId;
			itemEntity.CrossRefNum = item.CrossRefNum;
			itemEntity.TransactionId = item.TransactionId;
			itemEntity.DocType = item.DocType;
			itemEntity.DocumentTypeID = item.DocumentTypeID;
			return itemEntity;
		}

		/// <summary>
		/// GetType() gives the runtime type, so an instance of a derived class is serialized as
		/// that class.
		/// </summary>
		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}

		/// <summary>
		/// The temp file is written first and then moved, so the target never holds half-written
		/// XML. An existing target is deleted first. The closing Delete acts on the already moved
		/// temp path, and File.Delete ignores missing files.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			// GetTempFileName creates an empty file in the temp folder, and WriteAllText then
			// replaces its contents with the XML as UTF-8.
			string xmlTempFileName = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(xmlTempFileName, xml);
			// File.Move without an overwrite flag throws IOException when the destination exists,
			// which is why the target is deleted before the move.
			System.IO.File.Delete(file);
			System.IO.File.Move(xmlTempFileName, file);
			System.IO.File.Delete(xmlTempFileName);
		}

		public static ERecordDTO LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ERecordDTO>(xml);
		}

		/// <summary>
		/// Reads the whole file into memory before parsing. ReadAllText honours a byte-order mark
		/// and otherwise assumes UTF-8, which matches what SaveToXML writes.
		/// </summary>
		public static ERecordDTO LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ERecordDTO>(System.IO.File.ReadAllText(file));
		}


	}
}
