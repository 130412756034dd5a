/*
 * Keeps a list of NoteTypeDTO so a set of note types can be mapped and stored as one XML document.
 * Conversion in both directions loops over its input and calls the single-item mappers in
 * NoteTypeDTO, preserving order. The XML methods serialize or deserialize the wrapper with its
 * Items.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class NoteTypeDTOs
    {
        #region Constructors

        public NoteTypeDTOs()
        {
            // The list exists from construction, so adding items never needs a null check first.
            Items = new List<NoteTypeDTO>();
        }

        #endregion

        #region Properties

        public List<NoteTypeDTO> Items { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Each entity is mapped through NoteTypeDTO.GetDTOFromDomainEntity and appended. An empty
        /// input gives an empty Items list, and a null input throws at the foreach.
        /// </summary>
        public static NoteTypeDTOs GetDTOsFromDomainEntities(IEnumerable<NoteType> NoteTypes)
        {
            NoteTypeDTOs dtoItems = new NoteTypeDTOs();

            NoteTypeDTO dtoItem = null;

            foreach (var item in NoteTypes)
            {
                dtoItem = NoteTypeDTO.GetDTOFromDomainEntity(item);
                dtoItems.Items.Add(dtoItem);
            }

            return dtoItems;
        }

        /// <summary>
        /// Works only on the dtos argument and not on this instance. Four DTOs give a new list of
        /// four entities in the same order.
        /// </summary>
        public List<NoteType> GetDomainEntitiesFromDTOs(NoteTypeDTOs dtos)
        {
            List<NoteType> entities = new List<NoteType>();

            NoteType entity = null;

            foreach (var item in dtos.Items)
            {
                entity = NoteTypeDTO.GetDomainEntityFromDTO(item);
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
            File.Delete(file);
            // The target is removed first, because File.Move without an overwrite flag throws on
            // an existing destination.
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static NoteTypeDTOs LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<NoteTypeDTOs>(xml);
        }

        public static NoteTypeDTOs LoadXMLFromFile(string file)
        {
            // Reads the full file before deserializing it as a NoteTypeDTOs.
            string xml = File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<NoteTypeDTOs>(xml);
        }

        #endregion
    }
}
