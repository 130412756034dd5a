/*
 * Holds a list of ReportParameterDTO items and maps it to and from ReportParameter entities by
 * calling ReportParameterDTO's static mappers for each item. The wrapper also serializes itself to
 * XML, writes through a temp file, and loads from a string or a file.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
	public class ReportParameterDTOs
	{
		public ReportParameterDTOs()
		{
			// An empty starting list lets the conversion loop add directly, and an empty input
			// returns an empty, non-null Items.
			Items = new List<ReportParameterDTO>();
		}
		public List<ReportParameterDTO> Items { get; set; }

		/// <summary>
		/// One DTO per entity, in the order the input is enumerated; duplicates are kept. A null
		/// sequence throws at the foreach.
		/// </summary>
		public static ReportParameterDTOs GetDTOsFromDomainEntities(IEnumerable<ReportParameter> ReportParameters)
		{
			ReportParameterDTOs dtos = new ReportParameterDTOs();
			ReportParameterDTO dto = null;
			foreach (ReportParameter ReportParameter in ReportParameters)
			{
				dto = ReportParameterDTO.GetDTOFromDomainEntity(ReportParameter);
				dtos.Items.Add(dto);
			}
			return dtos;
		}

		/// <summary>
		/// Reads only the dtos argument and never this instance's Items, so it behaves the same
		/// whichever wrapper it is called on. A null argument throws.
		/// </summary>
		public List<ReportParameter> GetDomainEntitiesFromDTOs(ReportParameterDTOs dtos)
		{
			List<ReportParameter> ReportParameters = new List<ReportParameter>();
			ReportParameter ReportParameter = null;
			foreach (ReportParameterDTO dto in dtos.Items)
			{
				ReportParameter = ReportParameterDTO.GetDomainEntityFromDTO(dto);
				ReportParameters.Add(ReportParameter);
			}
			return ReportParameters;
		}
		public string ToXML()
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}
		/// <summary>
		/// ToXML runs before any file is created or deleted, so a serialization error leaves the
		/// target untouched.
		/// </summary>
		public void SaveToXML(string file)
		{
			var xml = this.ToXML();
			// Write & Move the file to be sure the file is complete
			string tempFile = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(tempFile, xml);
			// Replaces the target if it already exists.
			System.IO.File.Delete(file);
			// File.Move throws if the destination exists, so the delete above is required;
			// afterwards, the target contains only the finished XML.
			System.IO.File.Move(tempFile, file);
			System.IO.File.Delete(tempFile);
		}
		public static ReportParameterDTOs LoadXML(string xml)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReportParameterDTOs>(xml);
		}
		public static ReportParameterDTOs LoadXMLFromFile(string file)
		{
			return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ReportParameterDTOs>(System.IO.File.ReadAllText(file));
		}
	}
}
