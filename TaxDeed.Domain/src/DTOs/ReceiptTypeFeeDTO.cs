/*
 * Mirrors one ReceiptTypeFee row as plain properties and copies it field by field to and from the
 * domain entity. The instance can also be converted to XML and saved or loaded through the shared
 * Serializer. The two mapping methods are static and keep no state, while ToXML and SaveToXML work
 * on the current instance.
 */
using System;

namespace TaxDeed.Domain.DTOs
{
	public class ReceiptTypeFeeDTO
	{
		/// <summary>
		/// Leaves every property at its default: 0 for Id and CreateByUserId, DateTime.MinValue for
		/// CreateDate, and null for all nullable properties.
		/// </summary>
		public ReceiptTypeFeeDTO()
		{
		}

		public long Id { get; set; }
		/// <summary>
		/// ReceiptTypeId and FeeId are nullable, so a fee row can exist with either link unset, and
		/// both mappers carry the null through.
		/// </summary>
		public Nullable<long> ReceiptTypeId { get; set; }
		public Nullable<long> FeeId { get; set; }
		public Nullable<int> Sequence { get; set; }
		public Nullable<bool> StopWhenFound { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public Nullable<long> ModifyByUserId { get; set; }
		public Nullable<DateTime> ModifyDate { get; set; }

		/// <summary>
		/// Nullable values pass through unchanged, so a null StopWhenFound stays null rather than
		/// becoming false. A null item throws at the first property read.
		/// </summary>
		public static ReceiptTypeFeeDTO GetDTOFromDomainEntity(Domain.Entities.ReceiptTypeFee item)
		{
			ReceiptTypeFeeDTO dto = new ReceiptTypeFeeDTO();
			dto.Id = item.Id;
			dto.ReceiptTypeId = item.ReceiptTypeId;
			dto.FeeId = item.FeeId;
			dto.Sequence = item.Sequence;
			dto.StopWhenFound = item.StopWhenFound;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			return dto;
		}

		/// <summary>
		/// Returns a new entity on each call; the DTO passed in is neither kept nor changed.
		/// </summary>
		public static Domain.Entities.ReceiptTypeFee GetDomainEntityFromDTO(ReceiptTypeFeeDTO item)
		{
			Domain.Entities.ReceiptTypeFee domainitem = new Domain.Entities.ReceiptTypeFee();
			domainitem.Id = item.Id;
			domainitem.ReceiptTypeId = item.ReceiptTypeId;
			domainitem.FeeId = item.FeeId;
			domainitem.Sequence = item.Sequence;
			domainitem.StopWhenFound = item.StopWhenFound;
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
		/// ToXML runs before any file is touched, so a serialization error leaves the target as it
		/// was.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Replaces the target if it already exists.
			System.IO.File.Delete(file);
			// File.Move refuses to overwrite an existing destination, so the delete above must run
			// first; after the move, the target holds only the fully written XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		/// <summary>
		/// Parses XML that is already in memory. LoadXMLFromFile reads the whole file as text and
		/// then hands it to the same deserializer.
		/// </summary>
		public static ReceiptTypeFeeDTO LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptTypeFeeDTO>(xml);
		}
		public static ReceiptTypeFeeDTO LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReceiptTypeFeeDTO>(System.IO.File.ReadAllText(file));
		}
	}
}
