/*
 * Carries one Endorsement's values between the domain entity and XML text. The two static mappers
 * copy the same 21 properties one by one in opposite directions, so any new property needs an
 * assignment in both. ToXML and LoadXML go through the shared Serializer, and SaveToXML and
 * LoadXMLFromFile add the file step. EndorsementDTOs applies the mappers to each item of a list.
 */
namespace TaxDeed.Domain.DTOs
{
	public class EndorsementDTO
	{
		public EndorsementDTO()
		{
		}

		public long Id { get; set; }
		public string Code { get; set; }
		public string EndorsementText { get; set; }
		public long CreateByUserId { get; set; }
		public System.DateTime CreateDate { get; set; }
		public long? ModifyByUserId { get; set; }
		public System.DateTime? ModifyDate { get; set; }
		public int? XLoc { get; set; }
		public int? YLoc { get; set; }
		public int? FontSize { get; set; }
		public string FontName { get; set; }
		public string TextColor { get; set; }
		public string AnnotationTextDirection { get; set; }
		/// <summary>
		/// AddWhiteSpace, PreserveOriginalImageDimensions, IsHtml and IsBarcode are bool?, so null
		/// stays distinct from false, and both mappers pass a null through as null.
		/// </summary>
		public bool? AddWhiteSpace { get; set; }
		public bool? PreserveOriginalImageDimensions { get; set; }
		public string PageSideToApplyAnnotation { get; set; }
		/// <summary>
		/// Unlike the nullable fields, SequenceNumber, Id, CreateByUserId and CreateDate always
		/// hold a value. Left unset, they read 0, 0, 0 and DateTime.MinValue.
		/// </summary>
		public int SequenceNumber { get; set; }
		public string ImageFile { get; set; }
		public int? HorzTextOffset { get; set; }
		public bool? IsHtml { get; set; }
		public bool? IsBarcode { get; set; }

		/// <summary>
		/// Reads each property of item, so a null item throws NullReferenceException. The DTO
		/// receives only strings and values, so later edits to the entity do not reach it.
		/// </summary>
		public static EndorsementDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.Endorsement item)
		{
			EndorsementDTO itemDTO = new EndorsementDTO();

			itemDTO.Id = item.Id;
			itemDTO.Code = item.Code;
			itemDTO.EndorsementText = item.EndorsementText;
			itemDTO.CreateByUserId = item.CreateByUserId;
			itemDTO.CreateDate = item.CreateDate;
			itemDTO.ModifyByUserId = item.ModifyByUserId;
			itemDTO.ModifyDate = item.ModifyDate;
			itemDTO.XLoc = item.XLoc;
			itemDTO.YLoc = item.YLoc;
			itemDTO.FontSize = item.FontSize;
			itemDTO.FontName = item.FontName;
			itemDTO.TextColor = item.TextColor;
			itemDTO.AnnotationTextDirection = item.AnnotationTextDirection;
			itemDTO.AddWhiteSpace = item.AddWhiteSpace;
			itemDTO.PreserveOriginalImageDimensions = item.PreserveOriginalImageDimensions;
			itemDTO.PageSideToApplyAnnotation = item.PageSideToApplyAnnotation;
			itemDTO.SequenceNumber = item.SequenceNumber;
			itemDTO.ImageFile = item.ImageFile;
			itemDTO.HorzTextOffset = item.HorzTextOffset;
			itemDTO.IsHtml = item.IsHtml;
			itemDTO.IsBarcode = item.IsBarcode;
			return itemDTO;
		}

		/// <summary>
		/// Returns a new entity on every call rather than updating one the caller holds. A null DTO
		/// throws NullReferenceException.
		/// </summary>
		public static TaxDeed.Domain.Entities.Endorsement GetDomainEntityFromDTO(EndorsementDTO item)
		{
			TaxDeed.Domain.Entities.Endorsement itemEntity = new Domain.Entities.Endorsement();

			itemEntity.Id = item.Id;
			itemEntity.Code = item.Code;
			itemEntity.EndorsementText = item.EndorsementText;
			itemEntity.CreateByUserId = item.CreateByUserId;
			itemEntity.CreateDate = item.CreateDate;
			itemEntity.ModifyByUserId = item.ModifyByUserId;
			itemEntity.ModifyDate = item.ModifyDate;
			itemEntity.XLoc = item.XLoc;
			itemEntity.YLoc = item.YLoc;
			itemEntity.FontSize = item.FontSize;
			itemEntity.FontName = item.FontName;
			itemEntity.TextColor = item.TextColor;
			itemEntity.AnnotationTextDirection = item.AnnotationTextDirection;
			itemEntity.AddWhiteSpace = item.AddWhiteSpace;
			itemEntity.PreserveOriginalImageDimensions = item.PreserveOriginalImageDimensions;
			itemEntity.PageSideToApplyAnnotation = item.PageSideToApplyAnnotation;
			itemEntity.SequenceNumber = item.SequenceNumber;
			itemEntity.ImageFile = item.ImageFile;
			itemEntity.HorzTextOffset = item.HorzTextOffset;
			itemEntity.IsHtml = item.IsHtml;
			itemEntity.IsBarcode = item.IsBarcode;
			return itemEntity;
		}

		/// <summary>
		/// this.GetType() picks the runtime type, so a derived instance serializes as its own
		/// class.
		/// </summary>
		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}

		/// <summary>
		/// Writes to a temp file first, then moves it into place, so the target path never holds
		/// partly written XML. An existing target is replaced. The final Delete targets the temp
		/// path, which no longer exists after the move, and File.Delete does not throw for a
		/// missing file.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string xmlTempFileName = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(xmlTempFileName, xml);
			// This delete is needed because File.Move without an overwrite flag throws IOException
			// if the target already exists.
			System.IO.File.Delete(file);
			System.IO.File.Move(xmlTempFileName, file);
			System.IO.File.Delete(xmlTempFileName);
		}

		public static EndorsementDTO LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<EndorsementDTO>(xml);
		}

		/// <summary>
		/// The whole file is read as text first. ReadAllText follows a byte-order mark and
		/// otherwise assumes UTF-8, the encoding WriteAllText used when saving.
		/// </summary>
		public static EndorsementDTO LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<EndorsementDTO>(System.IO.File.ReadAllText(file));
		}


	}
}
