/*
 * Wraps a list of PartyAddressDTO so a batch of addresses can be converted and written or read as
 * one XML document. Each conversion iterates its input once and calls the single-item mappers in
 * PartyAddressDTO for every element, in input order. The XML methods mirror those of the single
 * DTO, applied to the wrapper.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class PartyAddressDTOs
    {
        #region Constructors

        public PartyAddressDTOs()
        {
            // An empty list is created here so a new wrapper is ready for Add calls and never
            // exposes a null Items at first.
            Items = new List<PartyAddressDTO>();
        }

        #endregion

        #region Properties

        public List<PartyAddressDTO> Items { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Each address is mapped and appended in enumeration order, so addresses A, B and C give
        /// Items A, B and C. An empty input gives zero items, and a null input throws.
        /// </summary>
        public static PartyAddressDTOs GetDTOsFromDomainEntities(IEnumerable<PartyAddress> PartyAddresss)
        {
            PartyAddressDTOs dtoItems = new PartyAddressDTOs();

            PartyAddressDTO dtoItem = null;

            foreach (var item in PartyAddresss)
            {
                dtoItem = PartyAddressDTO.GetDTOFromDomainEntity(item);
                dtoItems.Items.Add(dtoItem);
            }

            return dtoItems;
        }

        /// <summary>
        /// Reads only dtos.Items and leaves this instance's Items alone. A null element throws
        /// inside PartyAddressDTO.GetDomainEntityFromDTO.
        /// </summary>
        public List<PartyAddress> GetDomainEntitiesFromDTOs(PartyAddressDTOs dtos)
        {
            List<PartyAddress> entities = new List<PartyAddress>();

            PartyAddress entity = null;

            foreach (var item in dtos.Items)
            {
                entity = PartyAddressDTO.GetDomainEntityFromDTO(item);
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
        /// Saves through a temporary file and a move. Replaces the target file if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // Deleting the target first is needed, because File.Move without an overwrite flag
            // throws when the destination exists.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static PartyAddressDTOs LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<PartyAddressDTOs>(xml);
        }

        public static PartyAddressDTOs LoadXMLFromFile(string file)
        {
            // The whole file is read before being deserialized as a PartyAddressDTOs wrapper.
            string xml = File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<PartyAddressDTOs>(xml);
        }

        #endregion
    }
}
