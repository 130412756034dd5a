/*
 * Wraps a list of GLNumberDTO so a set of GLNumber records maps and serializes as one object. Each
 * conversion walks its input in order and delegates to GLNumberDTO's per-item mapper, so output
 * order follows input order.
 */
namespace TaxDeed.Domain.DTOs
{
	using System.Collections.Generic;

	public class GLNumberDTOs
	{
		public GLNumberDTOs()
		{
			// Items starts empty, not null, so a new instance maps and serializes as zero items.
			this.Items = new List<GLNumberDTO>();
		}

		public List<GLNumberDTO> Items { get; set; }

		/// <summary>
		/// A null sequence throws when the loop begins, and an empty one yields an empty Items. A
		/// null element throws inside GLNumberDTO.GetDTOFromDomainEntity.
		/// </summary>
		public static GLNumberDTOs GetDTOsFromDomainEntities(IEnumerable<TaxDeed.Domain.Entities.GLNumber> GLNumbers)
		{
			GLNumberDTOs itemDTOs = new GLNumberDTOs();
			GLNumberDTO itemDTO = null;
			foreach (TaxDeed.Domain.Entities.GLNumber item in GLNumbers)
			{
				itemDTO = GLNumberDTO.GetDTOFromDomainEntity(item);
				itemDTOs.Items.Add(itemDTO);
			}
			return itemDTOs;
		}

		/// <summary>
		/// Maps dtos.Items into a new list, and a null dtos or Items throws.
		/// </summary>
		public List<TaxDeed.Domain.Entities.GLNumber> GetDomainEntitiesFromDTOs(GLNumberDTOs dtos)
		{
			List<TaxDeed.Domain.Entities.GLNumber> itemEntities = new List<Domain.Entities.GLNumber>();

			TaxDeed.Domain.Entities.GLNumber itemEntity = null;
			foreach (GLNumberDTO item in dtos.Items)
			{
				itemEntity = GLNumberDTO.GetDomainEntityFromDTO(item);
				itemEntities.Add(itemEntity);
			}
			return itemEntities;
		}

		public string ToXML()
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
		}

		public void SaveToXML(string file)
		{
			string xml = ToXML();

			string xmlTempFileName = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(xmlTempFileName, xml);
			// The old file is removed first because File.Move refuses an existing destination. The
			// final Delete finds the temp path already moved and does nothing.
			System.IO.File.Delete(file);
			System.IO.File.Move(xmlTempFileName, file);
			System.IO.File.Delete(xmlTempFileName);
		}

		public static GLNumberDTOs LoadXML(string xml)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<GLNumberDTOs>(xml);
		}

		public static GLNumberDTOs LoadXMLFromFile(string file)
		{
			return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<GLNumberDTOs>(System.IO.File.ReadAllText(file));
		}


	}
}
