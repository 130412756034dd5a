/*
 * Groups NoteDTO items so a set of notes can be converted and serialized as a single XML document.
 * Both conversions walk their input once and delegate each element to the single-item mappers in
 * NoteDTO, keeping the original order. Saving and loading work on the wrapper as a whole.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class NoteDTOs
    {
        #region Constructors

        public NoteDTOs()
        {
            // Items is a non-null empty list right after construction, which lets the static
            // factory add to it directly.
            Items = new List<NoteDTO>();
        }

        #endregion

        #region Properties

        public List<NoteDTO> Items { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// An empty sequence yields an empty Items list, and a null sequence throws when the
        /// foreach starts. Five notes give five DTOs in the same order.
        /// </summary>
        public static NoteDTOs GetDTOsFromDomainEntities(IEnumerable<Note> Notes)
        {
            NoteDTOs dtoItems = new NoteDTOs();

            NoteDTO dtoItem = null;

            foreach (var item in Notes)
            {
                dtoItem = NoteDTO.GetDTOFromDomainEntity(item);
                dtoItems.Items.Add(dtoItem);
            }

            return dtoItems;
        }

        /// <summary>
        /// Reads dtos.Items rather than this instance's Items, so the result depends only on the
        /// argument.
        /// </summary>
        public List<Note> GetDomainEntitiesFromDTOs(NoteDTOs dtos)
        {
            List<Note> entities = new List<Note>();

            Note entity = null;

            foreach (var item in dtos.Items)
            {
                entity = NoteDTO.GetDomainEntityFromDTO(item);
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
        /// Saves through a temporary file and a move. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // File.Move without an overwrite argument throws if the target exists, so the target
            // is deleted before the move.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static NoteDTOs LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<NoteDTOs>(xml);
        }

        public static NoteDTOs LoadXMLFromFile(string file)
        {
            // The file is read completely, then deserialized as a NoteDTOs wrapper.
            string xml = File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<NoteDTOs>(xml);
        }

        #endregion
    }
}
