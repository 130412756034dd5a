/*
 * Wraps a list of DocumentDTO so that a set of documents can be mapped to and from Document
 * entities and stored as one XML document. Both mapping methods hand each element to the
 * single-item mappers on DocumentDTO and keep the input order. The XML methods mirror those on
 * DocumentDTO but serialize the whole wrapper.
 */
using TaxDeed.Domain.Entities;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    public class DocumentDTOs
    {
        #region Collections

        public List<DocumentDTO> Items { get; set; }

        #endregion

        #region Constructors

        public DocumentDTOs()
        {
            this.Items = new List<DocumentDTO>();
        }

        #endregion

        #region Mapping Entity <-> DTO

        /// <summary>
        /// Enumerates Documents once and maps each entity with DocumentDTO.GetDTOFromDomainEntity.
        /// An empty sequence gives a wrapper with an empty Items list, and a null sequence throws
        /// NullReferenceException.
        /// </summary>
        public static DocumentDTOs GetDTOsFromDomainEntities(IEnumerable<Document> Documents)
        {
            DocumentDTOs dtoItems = new DocumentDTOs();
            DocumentDTO dtoItem = null;

            foreach (var item in Documents)
            {
                dtoItem = DocumentDTO.GetDTOFromDomainEntity(item);
                dtoItems.Items.Add(dtoItem);
            }
            return dtoItems;
        }

        /// <summary>
        /// Maps dtos.Items rather than this instance's Items, so the result depends only on the
        /// argument. Passing two DTOs gives two new Document objects in the same order.
        /// </summary>
        public List<Document> GetDomainEntitiesFromDTOs(DocumentDTOs dtos)
        {
            List<Document> domainEntities = new List<Document>();
            Document domainEntitiy = null;

            foreach (var item in dtos.Items)
            {
                domainEntitiy = DocumentDTO.GetDomainEntityFromDTO(item);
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
        /// Temp file, then move into place. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xmlString = ToXML();
            string tempPath = Path.GetTempFileName();
            File.WriteAllText(tempPath, xmlString);
            // The two-argument File.Move throws when the destination exists, so the target is
            // deleted first. File.Delete raises no error for a missing file.
            File.Delete(file);
            File.Move(tempPath, file);
            File.Delete(tempPath);
        }

        public static DocumentDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<DocumentDTOs>(xml);
        }

        public static DocumentDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<DocumentDTOs>(File.ReadAllText(file));
        }

        #endregion
    }
}
