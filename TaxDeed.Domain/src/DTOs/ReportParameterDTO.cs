/*
 * Mirrors one ReportParameter row, including its prompt text, parameter type, required flag, combo
 * list and default value, and copies it field by field each way with the ReportParameter domain
 * entity. The same twelve properties are assigned in both directions. The instance can also be
 * serialized to XML, saved through a temp file, and reloaded from a string or a file.
 */
using System;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
	public class ReportParameterDTO
	{
		/// <summary>
		/// Leaves Id and CreateByUserId at 0, CreateDate at DateTime.MinValue, and the rest null.
		/// </summary>
		public ReportParameterDTO()
		{
		}

		public long Id { get; set; }
		/// <summary>
		/// ReportId is nullable, so a parameter can be carried without a link to any report, and
		/// both mappers keep that null.
		/// </summary>
		public Nullable<long> ReportId { get; set; }
		public string Parameter { get; set; }
		public string Prompt { get; set; }
		public string ParameterType { get; set; }
		/// <summary>
		/// Required is a nullable bool, so both mappers pass through three states, true, false and
		/// null, without turning null into false.
		/// </summary>
		public Nullable<bool> Required { get; set; }
		/// <summary>
		/// ComboListValue, DefaultValue and ParameterType are opaque strings here; neither mapper
		/// parses or checks them.
		/// </summary>
		public string ComboListValue { get; set; }
		public string DefaultValue { get; set; }
		public long CreateByUserId { get; set; }
		public DateTime CreateDate { get; set; }
		public Nullable<long> ModifyByUserId { get; set; }
		public Nullable<DateTime> ModifyDate { get; set; }

		/// <summary>
		/// Plain one-to-one copy with nothing derived. For example, an entity with Required null
		/// and DefaultValue empty yields a DTO with Required null and DefaultValue empty. A null
		/// item throws.
		/// </summary>
		public static ReportParameterDTO GetDTOFromDomainEntity(Domain.Entities.ReportParameter item)
		{
			ReportParameterDTO dto = new ReportParameterDTO();
			dto.Id = item.Id;
			dto.ReportId = item.ReportId;
			dto.Parameter = item.Parameter;
			dto.Prompt = item.Prompt;
			dto.ParameterType = item.ParameterType;
			dto.Required = item.Required;
			dto.ComboListValue = item.ComboListValue;
			dto.DefaultValue = item.DefaultValue;
			dto.CreateByUserId = item.CreateByUserId;
			dto.CreateDate = item.CreateDate;
			dto.ModifyByUserId = item.ModifyByUserId;
			dto.ModifyDate = item.ModifyDate;
			return dto;
		}

		/// <summary>
		/// Returns a new entity on each call; running GetDTOFromDomainEntity and then this method
		/// gives a separate entity with equal values.
		/// </summary>
		public static Domain.Entities.ReportParameter GetDomainEntityFromDTO(ReportParameterDTO item)
		{
			Domain.Entities.ReportParameter domainitem = new Domain.Entities.ReportParameter();
			domainitem.Id = item.Id;
			domainitem.ReportId = item.ReportId;
			domainitem.Parameter = item.Parameter;
			domainitem.Prompt = item.Prompt;
			domainitem.ParameterType = item.ParameterType;
			domainitem.Required = item.Required;
			domainitem.ComboListValue = item.ComboListValue;
			domainitem.DefaultValue = item.DefaultValue;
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
		/// The XML is built before the disk is touched, so a serialization failure leaves the
		/// target as it was.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Replaces the target if it already exists.
			System.IO.File.Delete(file);
			// File.Move will not overwrite an existing destination, which is why the delete above
			// must precede it; the target then holds either nothing or the complete XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		public static ReportParameterDTO LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReportParameterDTO>(xml);
		}
		public static ReportParameterDTO LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReportParameterDTO>(System.IO.File.ReadAllText(file));
		}
	}
}
