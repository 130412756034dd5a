/*
 * Holds a list of DocumentTypeDTO and converts it to and from DocumentType entities by calling the
 * per-item mappers on DocumentTypeDTO in order, so N entities give N DTOs in the same sequence.
 * The XML methods serialize or restore the whole list through the shared Serializer. SaveToXML
 * writes a temp file before moving it to the target path.
 */
using TaxDeed.Domain.Entities;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    public class DocumentTypeDTOs
    {
        #region Collections

        public List<DocumentTypeDTO> Items { get; set; }

        #endregion

        #region Constructors

        public DocumentTypeDTOs()
        {
            this.Items = new List<DocumentTypeDTO>();
        }

        #endregion

        #region Mapping Entity <-> DTO

        /// <summary>
        /// An empty input returns a wrapper whose Items list is empty, not null. A null input
        /// throws NullReferenceException when the foreach starts.
        /// </summary>
        public static DocumentTypeDTOs GetDTOsFromDomainEntities(IEnumerable<DocumentType> DocumentTypes)
        {
            DocumentTypeDTOs dtoItems = new DocumentTypeDTOs();
            DocumentTypeDTO dtoItem = null;

            foreach (var item in DocumentTypes)
            {
                dtoItem = DocumentTypeDTO.GetDTOFromDomainEntity(item);
                dtoItems.Items.Add(dtoItem);
            }
            return dtoItems;
        }

        /// <summary>
        /// Reads only the Items of the argument, not this.Items, and returns a newly created
        /// List&lt;DocumentType&gt;.
        /// </summary>
        public List<DocumentType> GetDomainEntitiesFromDTOs(DocumentTypeDTOs dtos)
        {
            List<DocumentType> domainEntities = new List<DocumentType>();
            DocumentType domainEntitiy = null;

            foreach (var item in dtos.Items)
            {
                domainEntitiy = DocumentTypeDTO.GetDomainEntityFromDTO(item);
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
            File.Delete(file);
            File.Move(tempPath, file);
            File.Delete(tempPath);
        }

        public static DocumentTypeDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<DocumentTypeDTOs>(xml);
        }

        /// <summary>
        /// File.ReadAllText reads the whole file before it is deserialized. A file written by
        /// SaveToXML loads back through this method.
        /// </summary>
        public static DocumentTypeDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<DocumentTypeDTOs>(File.ReadAllText(file));
        }

        #endregion
    }
}
