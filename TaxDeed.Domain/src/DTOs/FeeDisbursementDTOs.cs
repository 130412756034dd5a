/*
 * Bundles FeeDisbursementDTO items into one list for mapping and XML storage. Both conversion
 * methods loop in order and delegate every item to FeeDisbursementDTO's static mappers, so the
 * n-th output matches the n-th input. ToXML, LoadXML and LoadXMLFromFile pass the whole list
 * through the shared Serializer.
 */
namespace TaxDeed.Domain.DTOs
{
	using System.Collections.Generic;

	public class FeeDisbursementDTOs
	{
		public FeeDisbursementDTOs()
		{
			// Items is created here so that it is not null on a fresh instance.
			this.Items = new List<FeeDisbursementDTO>();
		}

		public List<FeeDisbursementDTO> Items { get; set; }

		/// <summary>
		/// A null sequence throws as iteration starts, and an empty one returns an object whose
		/// Items is empty.
		/// </summary>
		public static FeeDisbursementDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.FeeDisbursement> FeeDisbursements)
		{
			FeeDisbursementDTOs itemDTOs = new FeeDisbursementDTOs();
			FeeDisbursementDTO itemDTO = null;
			foreach (TaxDeed.Domain.Entities.FeeDisbursement item in FeeDisbursements)
			{
				itemDTO = FeeDisbursementDTO.GetDTOFromDomainEntity(item);
				itemDTOs.Items.Add(itemDTO);
			}
			return itemDTOs;
		}

		/// <summary>
		/// Reads dtos.Items into a new list, and a null dtos or Items throws
		/// NullReferenceException.
		/// </summary>
		public List<TaxDeed.Domain.Entities.FeeDisbursement> GetDomainEntitiesFromDTOs(FeeDisbursementDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.FeeDisbursement> itemEntities = new List<Domain.Entities.FeeDisbursement>();

			TaxDeed.Domain.Entities.FeeDisbursement itemEntity = null;
			foreach (FeeDisbursementDTO item in dtos.Items)
			{
				itemEntity = FeeDisbursementDTO.GetDomainEntityFromDTO(item);
				itemEntities.Add(itemEntity);
			}
			return itemEntities;
		}

		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}

		/// <summary>
		/// Writes to a temp file, then moves it into place. Replaces the target if it exists.
		/// The trailing Delete hits a path that no longer exists, which File.Delete tolerates.
		/// </summary>
		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string xmlTempFileName = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(xmlTempFileName, xml);
			// This delete must precede the move because File.Move without an overwrite flag throws
			// IOException for an existing destination.
			System.IO.File.Delete(file);
			System.IO.File.Move(xmlTempFileName, file);
			System.IO.File.Delete(xmlTempFileName);
		}

		public static FeeDisbursementDTOs LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<FeeDisbursementDTOs>(xml);
		}

		/// <summary>
		/// The file is read whole with ReadAllText, which honours a byte-order mark and otherwise
		/// assumes UTF-8.
		/// </summary>
		public static FeeDisbursementDTOs LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<FeeDisbursementDTOs>(System.IO.File.ReadAllText(file));
		}


	}
}
