/*
 * Holds a list of MailNumberDTO so a batch of mail-number records can be mapped, and saved or
 * loaded, as one XML document. Each conversion loops over its input and calls the matching
 * single-item mapper in MailNumberDTO, adding results in input order. The XML methods treat the
 * wrapper and all its items as a single serialized unit.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class MailNumberDTOs
    {
        #region Constructors

        public MailNumberDTOs()
        {
            // Starting with an empty list lets the static factory append right away, and gives an
            // empty wrapper zero items instead of a null list.
            Items = new List<MailNumberDTO>();
        }

        #endregion

        #region Properties

        public List<MailNumberDTO> Items { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Two entities in give two DTOs out, at index 0 and 1 in enumeration order. An empty input
        /// returns an empty Items list, and a null input throws at the foreach.
        /// </summary>
        public static MailNumberDTOs GetDTOsFromDomainEntities(IEnumerable<MailNumber> MailNumbers)
        {
            MailNumberDTOs dtoItems = new MailNumberDTOs();

            MailNumberDTO dtoItem = null;

            foreach (var item in MailNumbers)
            {
                dtoItem = MailNumberDTO.GetDTOFromDomainEntity(item);
                dtoItems.Items.Add(dtoItem);
            }

            return dtoItems;
        }

        /// <summary>
        /// Uses only the passed wrapper's Items and ignores this instance's own list. The returned
        /// list is new and holds one entity per DTO.
        /// </summary>
        public List<MailNumber> GetDomainEntitiesFromDTOs(MailNumberDTOs dtos)
        {
            List<MailNumber> entities = new List<MailNumber>();

            MailNumber entity = null;

            foreach (var item in dtos.Items)
            {
                entity = MailNumberDTO.GetDomainEntityFromDTO(item);
                entities.Add(entity);
            }

            return entities;
        }

        public string ToXML()
        {
            var dto = this;
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(dto, dto.GetType());
        }

        /// <summary>
        /// Saves through a temporary file and a move. Replaces the target file if it already
        /// exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // Deleting the target first is required, because File.Move without an overwrite flag
            // throws when the destination exists.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static MailNumberDTOs LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<MailNumberDTOs>(xml);
        }

        public static MailNumberDTOs LoadXMLFromFile(string file)
        {
            // The whole file is read into memory, then deserialized exactly as LoadXML would do
            // with the same text.
            string xml = File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<MailNumberDTOs>(xml);
        }

        #endregion
    }
}
