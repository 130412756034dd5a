/*
 * Mirrors one Right record, its name, description and audit fields, as plain properties, and
 * copies all seven of them each way with the Right domain entity. The instance can also be
 * converted to XML through the shared Serializer, saved by way of a temp file, and reloaded from a
 * string or a file.
 */
using System;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
	public class RightDTO
	{
		/// <summary>
		/// Leaves Id and CreateByUserId at 0, CreateDate at DateTime.MinValue, and the string and
		/// nullable properties null.
		/// </summary>
		public RightDTO()
		{
		}

		public long Id { get; set; }
		public string RightName { get; set; }
		public string RightDescription { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public Nullable<long> ModifyByUserId { get; set; }
		public Nullable<DateTime> ModifyDate { get; set; }

		/// <summary>
		/// Straight one-to-one copy; null strings and null modify fields stay null. A null item
		/// throws at the first read.
		/// </summary>
		public static RightDTO GetDTOFromDomainEntity(Domain.Entities.Right item)
		{
			RightDTO dto = new RightDTO();
			dto.Id = item.Id;
			dto.RightName = item.RightName;
			dto.RightDescription = item.RightDescription;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			return dto;
		}

		/// <summary>
		/// Builds a new Right from the DTO's values without changing the DTO; the two mappers are
		/// exact inverses over these seven properties.
		/// </summary>
		public static Domain.Entities.Right GetDomainEntityFromDTO(RightDTO item)
		{
			Domain.Entities.Right domainitem = new Domain.Entities.Right();
			domainitem.Id = item.Id;
			domainitem.RightName = item.RightName;
			domainitem.RightDescription = item.RightDescription;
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
		/// ToXML is called before any file work, so a serialization failure leaves the existing
		/// target file in place.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Replaces the target file if it already exists.
			System.IO.File.Delete(file);
			// Since File.Move does not overwrite, the delete above has to run first; the target
			// then holds either no file or the complete XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		public static RightDTO LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<RightDTO>(xml);
		}
		/// <summary>
		/// Reads the whole file as text before deserializing, so a missing file throws before the
		/// Serializer is called.
		/// </summary>
		public static RightDTO LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<RightDTO>(System.IO.File.ReadAllText(file));
		}
	}
}
