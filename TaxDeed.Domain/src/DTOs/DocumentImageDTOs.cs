/*
 * Groups DocumentImageDTO objects in one list so that a set of document images can be converted to
 * and from DocumentImage entities and written to or read from XML as a single unit. Conversion is
 * passed element by element to the mapping methods on DocumentImageDTO, keeping the order. The XML
 * members wrap the shared Serializer.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    public class DocumentImageDTOs
    {
        #region Collections

        public List<DocumentImageDTO> Items { get; set; }

        #endregion

        #region Constructors

        public DocumentImageDTOs()
        {
            // Starting with an empty list lets the mapper call Items.Add without a null check.
            this.Items = new List<DocumentImageDTO>();
        }

        #endregion

        #region Mapping Entity <-> DTO

        /// <summary>
        /// Each source image yields exactly one DTO, appended in enumeration order. A null argument
        /// throws NullReferenceException at the foreach.
        /// </summary>
        public static DocumentImageDTOs GetDTOsFromDomainEntities(IEnumerable<DocumentImage> DocumentImages)
        {
            DocumentImageDTOs dtoItems = new DocumentImageDTOs();
            DocumentImageDTO dtoItem = null;

            foreach (var item in DocumentImages)
            {
                dtoItem = DocumentImageDTO.GetDTOFromDomainEntity(item);
                dtoItems.Items.Add(dtoItem);
            }
            return dtoItems;
        }

        /// <summary>
        /// Uses only the dtos argument and does not read this instance's Items. An empty dtos.Items
        /// gives an empty list.
        /// </summary>
        public List<DocumentImage> GetDomainEntitiesFromDTOs(DocumentImageDTOs dtos)
        {
            List<DocumentImage> domainEntities = new List<DocumentImage>();
            DocumentImage domainEntitiy = null;

            foreach (var item in dtos.Items)
            {
                domainEntitiy = DocumentImageDTO.GetDomainEntityFromDTO(item);
                domainEntities.Add(domainEntitiy);
            }
            return domainEntities;
        }
    

        #endregion

        #region Xml Serialization / Deserialization

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Temp file, then move into place. Replaces the target if it already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xmlString = ToXML();
            string tempPath = Path.GetTempFileName();
            File.WriteAllText(tempPath, xmlString);
            // Deleting first is required because the two-argument File.Move throws when the
            // destination already exists. File.Delete does not fail on a missing file.
            File.Delete(file);
            File.Move(tempPath, file);
            File.Delete(tempPath);
        }

        public static DocumentImageDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<DocumentImageDTOs>(xml);
        }

        public static DocumentImageDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<DocumentImageDTOs>(File.ReadAllText(file));
        }

        #endregion
    }
}
