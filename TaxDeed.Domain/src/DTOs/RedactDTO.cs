/*
 * Holds one Redact record, with its source and redacted image paths, send, return and check times,
 * status, error details and audit fields, and copies it one to one with the Redact domain entity.
 * Both mapping directions assign the same sixteen properties, so adding a field means changing the
 * property list and both methods. The instance can also be serialized to XML, saved through a temp
 * file, and reloaded from a string or a file.
 */
using System;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
	public class RedactDTO
	{
		/// <summary>
		/// Leaves Id and CreateByUserId at 0, CreateDate at DateTime.MinValue, and every other
		/// property null until it is set.
		/// </summary>
		public RedactDTO()
		{
		}

		public long Id { get; set; }
		public string SourceImagePath { get; set; }
		public Nullable<DateTime> DateSent { get; set; }
		/// <summary>
		/// RedactionStatus and ErrorCode are nullable ints copied without any checks, so any value,
		/// including null, passes through both mappers unchanged.
		/// </summary>
		public Nullable<int> RedactionStatus { get; set; }
		public string RedactedImagePath { get; set; }
		public Nullable<DateTime> DateReturned { get; set; }
		public Nullable<DateTime> LastImageCheck { get; set; }
		public string LastCheckInformation { get; set; }
		public Nullable<bool> HasRedactions { get; set; }
		public Nullable<int> ErrorCode { get; set; }
		public string ErrorInformation { get; set; }
		public string RedactKey { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public Nullable<long> ModifyByUserId { get; set; }
		public Nullable<DateTime> ModifyDate { get; set; }

		/// <summary>
		/// No field is derived or defaulted. For example, an entity with DateSent set and
		/// DateReturned null produces a DTO with the same DateSent and a null DateReturned. A null
		/// item throws at the first read.
		/// </summary>
		public static RedactDTO GetDTOFromDomainEntity(Domain.Entities.Redact item)
		{
			RedactDTO dto = new RedactDTO();
			dto.Id = item.Id;
			dto.SourceImagePath = item.SourceImagePath;
			dto.DateSent = item.DateSent;
			dto.RedactionStatus = item.RedactionStatus;
			dto.RedactedImagePath = item.RedactedImagePath;
			dto.DateReturned = item.DateReturned;
			dto.LastImageCheck = item.LastImageCheck;
			dto.LastCheckInformation = item.LastCheckInformation;
			dto.HasRedactions = item.HasRedactions;
			dto.ErrorCode = item.ErrorCode;
			dto.ErrorInformation = item.ErrorInformation;
			dto.RedactKey = item.RedactKey;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			return dto;
		}

		/// <summary>
		/// Creates a new Redact on each call from the DTO's values; the DTO itself is not changed.
		/// </summary>
		public static Domain.Entities.Redact GetDomainEntityFromDTO(RedactDTO item)
		{
			Domain.Entities.Redact domainitem = new Domain.Entities.Redact();
			domainitem.Id = item.Id;
			domainitem.SourceImagePath = item.SourceImagePath;
			domainitem.DateSent = item.DateSent;
			domainitem.RedactionStatus = item.RedactionStatus;
			domainitem.RedactedImagePath = item.RedactedImagePath;
			domainitem.DateReturned = item.DateReturned;
			domainitem.LastImageCheck = item.LastImageCheck;
			domainitem.LastCheckInformation = item.LastCheckInformation;
			domainitem.HasRedactions = item.HasRedactions;
			domainitem.ErrorCode = item.ErrorCode;
			domainitem.ErrorInformation = item.ErrorInformation;
			domainitem.RedactKey = item.RedactKey;
			domainitem.CreateByUserId = item.CreateByUserId;
			domainitem.CreateDate = item.CreateDate;
			domainitem.ModifyByUserId = item.ModifyByUserId;
			domainitem.ModifyDate = item.ModifyDate;
			return domainitem;
		}
		public string ToXML()
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}
		/// <summary>
		/// Serialization runs before any file operation, so an exception there leaves the target as
		/// it was.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Replaces the target if it already exists.
			System.IO.File.Delete(file);
			// File.Move throws if the destination exists, so the delete above has to run first;
			// after it, the target is either missing or holds the complete XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		public static RedactDTO LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<RedactDTO>(xml);
		}
		/// <summary>
		/// Reads the entire file into a string before deserializing, so a missing or unreadable
		/// file throws before the Serializer is reached.
		/// </summary>
		public static RedactDTO LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<RedactDTO>(System.IO.File.ReadAllText(file));
		}
	}
}
