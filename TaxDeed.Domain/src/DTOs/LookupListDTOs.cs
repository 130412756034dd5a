/*
 * Wraps a list of LookupListDTO so a whole set of lookup rows can be mapped, and written or read,
 * as one XML document. Each conversion loops over its input once and delegates every element to
 * the single-item mappers in LookupListDTO, keeping input order. The XML methods mirror those of
 * the single DTO but serialize the wrapper with its Items.
 */
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class LookupListDTOs
    {
        #region Constructors

        public LookupListDTOs()
        {
            // Items starts as an empty list so callers, including GetDTOsFromDomainEntities, can
            // Add without a null check.
            Items = new List<LookupListDTO>();
        }

        #endregion

        #region Properties

        public List<LookupListDTO> Items { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Three entities yield three DTOs at the same positions. An empty sequence gives a wrapper
        /// with zero items, and a null sequence throws when the foreach starts.
        /// </summary>
        public static LookupListDTOs GetDTOsFromDomainEntities(IEnumerable<LookupList> LookupLists)
        {
            LookupListDTOs dtoItems = new LookupListDTOs();

            LookupListDTO dtoItem = null;

            foreach (var item in LookupLists)
            {
                dtoItem = LookupListDTO.GetDTOFromDomainEntity(item);
                dtoItems.Items.Add(dtoItem);
            }

            return dtoItems;
        }

        /// <summary>
        /// This is an instance method, but it reads only the dtos argument and never this
        /// instance's Items. A null element in dtos.Items throws inside GetDomainEntityFromDTO.
        /// </summary>
        public List<LookupList> GetDomainEntitiesFromDTOs(LookupListDTOs dtos)
        {
            List<LookupList> entities = new List<LookupList>();

            LookupList entity = null;

            foreach (var item in dtos.Items)
            {
                entity = LookupListDTO.GetDomainEntityFromDTO(item);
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
        /// Writes to a temporary file and then moves it into place. Replaces the target file if it
        /// already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // Deleting the existing target lets the two-argument File.Move succeed, since that
            // call throws when the destination exists.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static LookupListDTOs LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<LookupListDTOs>(xml);
        }

        public static LookupListDTOs LoadXMLFromFile(string file)
        {
            // The entire file is read into memory before it is deserialized as a LookupListDTOs.
            string xml = File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<LookupListDTOs>(xml);
        }

        #endregion
    }
}
