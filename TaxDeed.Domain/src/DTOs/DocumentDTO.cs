/*
 * Carries a document record and its image records as plain properties, converts them to and from
 * the Document and DocumentImage entities, and reads and writes them as XML.
 * GetDTOFromDomainEntity and GetDomainEntityFromDTO copy the same scalar fields in opposite
 * directions. Each also rebuilds the image list one image at a time, keeping the source order.
 * ToXML and LoadXML go through the shared Serializer, and SaveToXML and LoadXMLFromFile add file
 * handling around them, so a file written by SaveToXML is read back with LoadXMLFromFile.
 */
using TaxDeed.Domain.Entities;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    public class DocumentDTO
    {
        #region Public Properties

        public long Id { get; set; }
        public long? CaseId { get; set; }
        public string Description { get; set; }
        public long CreateByUserId { get; set; }
        public System.DateTime CreateDate { get; set; }
        public long? ModifyByUserId { get; set; }
        public System.DateTime? ModifyDate { get; set; }
        public long? DocumentTypeId { get; set; }
        public int? Sequence { get; set; }
        public long? ERecordId { get; set; }
        public string ERecordStatus { get; set; }
        public int? RedactStatus { get; set; }
        public string RedactKey { get; set; }
        public long? RedactId { get; set; }

        #endregion

        #region Collections

        /// <summary>
        /// Created empty by the constructor, so a DTO made with new DocumentDTO() can take images
        /// at once. The entity mapper appends to this list rather than replacing it.
        /// </summary>
        public List<DocumentImageDTO> DocumentImages { get; set; }

        #endregion

        #region Constructors

        public DocumentDTO()
        {
            this.DocumentImages = new List<DocumentImageDTO>();
        }

        #endregion

        #region Mapping Entity <-> DTO

        /// <summary>
        /// Copies each scalar field of item, then builds one new DocumentImageDTO for each entry of
        /// item.DocumentImages. A null item or a null DocumentImages collection throws
        /// NullReferenceException, and an empty collection gives a DTO with an empty list. For an
        /// entity with three images, the result holds three image DTOs in the same order.
        /// </summary>
        public static DocumentDTO GetDTOFromDomainEntity(Document item)
        {
            DocumentDTO dtoItem = new DocumentDTO();
            dtoItem.Id = item.Id;
            dtoItem.CaseId = item.CaseId; dtoItem.Description = item.Description; dtoItem.CreateByUserId = item.CreateByUserId; dtoItem.CreateDate = item.CreateDate; dtoItem.ModifyByUserId = item.ModifyByUserId; dtoItem.ModifyDate = item.ModifyDate; dtoItem.DocumentTypeId = item.DocumentTypeId; dtoItem.Sequence = item.Sequence; dtoItem.ERecordId = item.ERecordId; dtoItem.ERecordStatus = item.ERecordStatus; dtoItem.RedactStatus = item.RedactStatus; dtoItem.RedactKey = item.RedactKey; dtoItem.RedactId = item.RedactId;

            // Image fields are copied inline here, so a field added to DocumentImage or
            // DocumentImageDTO needs a matching assignment in this loop and in the reverse loop in
            // GetDomainEntityFromDTO.
            foreach (var childItem in item.DocumentImages)
            {
                DocumentImageDTO dtoChildItem = new DocumentImageDTO();
                dtoChildItem.Id = childItem.Id;
                dtoChildItem.DocumentId = childItem.DocumentId; dtoChildItem.ImageType = childItem.ImageType; dtoChildItem.ImageSequence = childItem.ImageSequence; dtoChildItem.ImageShare = childItem.ImageShare; dtoChildItem.ImagePath = childItem.ImagePath; dtoChildItem.ImageExtension = childItem.ImageExtension; dtoChildItem.ImageBytes = childItem.ImageBytes; dtoChildItem.Security = childItem.Security; dtoChildItem.Redacted = childItem.Redacted; dtoChildItem.Endorsed = childItem.Endorsed; dtoChildItem.BookType = childItem.BookType; dtoChildItem.BookNumber = childItem.BookNumber; dtoChildItem.PageNumber = childItem.PageNumber; dtoChildItem.ClerkFileNumber = childItem.ClerkFileNumber; dtoChildItem.HasSignature = childItem.HasSignature; dtoChildItem.BadImageQuality = childItem.BadImageQuality; dtoChildItem.RescanImage = childItem.RescanImage; dtoChildItem.HideFromWeb = childItem.HideFromWeb; dtoChildItem.ImageSequenceDisplay = childItem.ImageSequenceDisplay; dtoChildItem.Deleted = childItem.Deleted; dtoChildItem.RedactStatus = childItem.RedactStatus; dtoChildItem.CreateByUserId = childItem.CreateByUserId; dtoChildItem.CreateDate = childItem.CreateDate; dtoChildItem.ModifyByUserId = childItem.ModifyByUserId; dtoChildItem.ModifyDate = childItem.ModifyDate; dtoChildItem.Annotations = childItem.Annotations; dtoChildItem.Hash = childItem.Hash;
                dtoItem.DocumentImages.Add(dtoChildItem);
            }
            return dtoItem;
        }

        /// <summary>
        /// Reverses GetDTOFromDomainEntity over the same fields, so converting an entity to a DTO
        /// and back gives an entity with equal values for each copied field. Images are appended to
        /// the DocumentImages list of the new Document, so that list must be non-null right after
        /// construction.
        /// </summary>
        public static Document GetDomainEntityFromDTO(DocumentDTO item)
        {
            Document domainEntity = new Document();
            domainEntity.Id = item.Id;
            domainEntity.CaseId = item.CaseId; domainEntity.Description = item.Description; domainEntity.CreateByUserId = item.CreateByUserId; domainEntity.CreateDate = item.CreateDate; domainEntity.ModifyByUserId = item.ModifyByUserId; domainEntity.ModifyDate = item.ModifyDate; domainEntity.DocumentTypeId = item.DocumentTypeId; domainEntity.Sequence = item.Sequence; domainEntity.ERecordId = item.ERecordId; domainEntity.ERecordStatus = item.ERecordStatus; domainEntity.RedactStatus = item.RedactStatus; domainEntity.RedactKey = item.RedactKey; domainEntity.RedactId = item.RedactId;

            foreach (var childItem in item.DocumentImages)
            {
                DocumentImage domainChildEntity = new DocumentImage();
                domainChildEntity.Id = childItem.Id;
                domainChildEntity.DocumentId = childItem.DocumentId; domainChildEntity.ImageType = childItem.ImageType; domainChildEntity.ImageSequence = childItem.ImageSequence; domainChildEntity.ImageShare = childItem.ImageShare; domainChildEntity.ImagePath = childItem.ImagePath; domainChildEntity.ImageExtension = childItem.ImageExtension; domainChildEntity.ImageBytes = childItem.ImageBytes; domainChildEntity.Security = childItem.Security; domainChildEntity.Redacted = childItem.Redacted; domainChildEntity.Endorsed = childItem.Endorsed; domainChildEntity.BookType = childItem.BookType; domainChildEntity.BookNumber = childItem.BookNumber; domainChildEntity.PageNumber = childItem.PageNumber; domainChildEntity.ClerkFileNumber = childItem.ClerkFileNumber; domainChildEntity.HasSignature = childItem.HasSignature; domainChildEntity.BadImageQuality = childItem.BadImageQuality; domainChildEntity.RescanImage = childItem.RescanImage; domainChildEntity.HideFromWeb = childItem.HideFromWeb; domainChildEntity.ImageSequenceDisplay = childItem.ImageSequenceDisplay; domainChildEntity.Deleted = childItem.Deleted; domainChildEntity.RedactStatus = childItem.RedactStatus; domainChildEntity.CreateByUserId = childItem.CreateByUserId; domainChildEntity.CreateDate = childItem.CreateDate; domainChildEntity.ModifyByUserId = childItem.ModifyByUserId; domainChildEntity.ModifyDate = childItem.ModifyDate; domainChildEntity.Annotations = childItem.Annotations; domainChildEntity.Hash = childItem.Hash;
                domainEntity.DocumentImages.Add(domainChildEntity);
            }
            return domainEntity;
        }
    

        #endregion

        #region Xml Serialization / Deserialization

        /// <summary>
        /// Passes the runtime type rather than typeof(DocumentDTO), so an instance of a derived
        /// class is serialized with that class's type.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes to a temp file first and moves it into place, so a partly written target is never
        /// seen. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xmlString = ToXML();
            // GetTempFileName creates an empty, uniquely named file in the user's temp folder and
            // returns its path, and WriteAllText then overwrites it.
            string tempPath = Path.GetTempFileName();
            File.WriteAllText(tempPath, xmlString);
            // The two-argument File.Move throws IOException when the destination exists, so the
            // target is removed first. File.Delete raises no error when the file is missing, so a
            // first save to a new path also succeeds.
            File.Delete(file);
            File.Move(tempPath, file);
            File.Delete(tempPath);
        }

        /// <summary>
        /// The type argument fixes the result as a DocumentDTO, and this pairs with ToXML for round
        /// trips in memory.
        /// </summary>
        public static DocumentDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<DocumentDTO>(xml);
        }

        public static DocumentDTO LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory as text before deserializing it. A missing file
            // throws FileNotFoundException from File.ReadAllText.
            return Serializer.DeserializeResponse<DocumentDTO>(File.ReadAllText(file));
        }

        #endregion
    }
}
