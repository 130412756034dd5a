/*
 * Holds a list of ReportDTO items and converts it to and from Report entities by handing each item
 * to ReportDTO's static mappers. The wrapper also produces XML through the shared Serializer,
 * saves it by way of a temp file, and loads it back from a string or a file.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
	public class ReportDTOs
	{
		public ReportDTOs()
		{
			// Creating the list here lets GetDTOsFromDomainEntities add without a null check, and
			// an empty input yields an empty list.
			Items = new List<ReportDTO>();
		}
		public List<ReportDTO> Items { get; set; }

		/// <summary>
		/// Output order matches input order, one DTO per entity. A null sequence throws at the
		/// foreach.
		/// </summary>
		public static ReportDTOs GetDTOsFromDomainEntities(IEnumerable<Report> Reports)
		{
			ReportDTOs dtos = new ReportDTOs();
			ReportDTO dto = null;
			foreach (Report Report in Reports)
			{
				dto = ReportDTO.GetDTOFromDomainEntity(Report);
				dtos.Items.Add(dto);
			}
			return dtos;
		}

		/// <summary>
		/// Uses the dtos argument, not this instance's Items; a null dtos or a null dtos.Items
		/// throws.
		/// </summary>
		public List<Report> GetDomainEntitiesFromDTOs(ReportDTOs dtos)
		{
			List<Report> Reports = new List<Report>();
			Report Report = null;
			foreach (ReportDTO dto in dtos.Items)
			{
				Report = ReportDTO.GetDomainEntityFromDTO(dto);
				Reports.Add(Report);
			}
			return Reports;
		}
		public string ToXML()
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}
		/// <summary>
		/// ToXML runs first, so a serialization error never deletes or replaces the existing target
		/// file.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Replaces the target if it exists.
			System.IO.File.Delete(file);
			// File.Move throws when the destination exists, hence the delete above; after the
			// move, the target holds only the finished XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		public static ReportDTOs LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReportDTOs>(xml);
		}
		public static ReportDTOs LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReportDTOs>(System.IO.File.ReadAllText(file));
		}
	}
}
