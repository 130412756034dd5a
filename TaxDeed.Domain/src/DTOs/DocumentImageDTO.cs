/*
 * Carries one page image between the DocumentImage entity and other layers, and to and from XML.
 * The two static mappers copy all 28 properties one to one in each direction. A new property must
 * therefore be added to both copy lines, or it is dropped on the round trip. DocumentDTO builds
 * its images with its own inline copy rather than these methods, so it needs the same change.
 * ToXML hands the instance to the shared Serializer, SaveToXML writes that text through a temp
 * file, and LoadXML and LoadXMLFromFile parse text into a new instance.
 */
using TaxDeed.Domain.Entities;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    /// <summary>
    /// One page image of a document. ImageBytes holds the raw image. ImageShare, ImagePath and
    /// ImageExtension describe where the image is stored.
    /// </summary>
    public class DocumentImageDTO
    {
        #region Public Properties

        /// <summary>
        /// Id and DocumentId are plain longs, so an unset value reads 0 rather than null, and the
        /// mappers pass 0 through unchanged.
        /// </summary>
        public long Id { get; set; }
        public long DocumentId { get; set; }
        public string ImageType { get; set; }
        public int? ImageSequence { get; set; }
        public string ImageShare { get; set; }
        public string ImagePath { get; set; }
        public string ImageExtension { get; set; }
        /// <summary>
        /// A null array passes through both mappers as null, and no length or format is checked
        /// here.
        /// </summary>
        public byte[] ImageBytes { get; set; }
        /// <summary>
        /// The nullable int and bool fields keep null apart from 0 or false, and neither mapper
        /// fills in a default for them.
        /// </summary>
        public int? Security { get; set; }
        public bool? Redacted { get; set; }
        public bool? Endorsed { get; set; }
        public string BookType { get; set; }
        public string BookNumber { get; set; }
        public string PageNumber { get; set; }
        public string ClerkFileNumber { get; set; }
        public bool? HasSignature { get; set; }
        public bool? BadImageQuality { get; set; }
        public bool? RescanImage { get; set; }
        public bool? HideFromWeb { get; set; }
        public string ImageSequenceDisplay { get; set; }
        public bool? Deleted { get; set; }
        public int? RedactStatus { get; set; }
        public long CreateByUserId { get; set; }
        /// <summary>
        /// Not nullable, so an instance made by the constructor alone holds DateTime.MinValue here
        /// until it is set.
        /// </summary>
        public System.DateTime CreateDate { get; set; }
        public long? ModifyByUserId { get; set; }
        public System.DateTime? ModifyDate { get; set; }
        public string Annotations { get; set; }
        public string Hash { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every property at its default, so ImageBytes and all strings start as null.
        /// </summary>
        public DocumentImageDTO()
        {
        }

        #endregion

        #region Mapping Entity <-> DTO

        /// <summary>
        /// Field-by-field copy. ImageBytes is assigned by reference, so both objects point at the
        /// same array. Throws if item is null.
        /// </summary>
        public static DocumentImageDTO GetDTOFromDomainEntity(DocumentImage item)
        {
            DocumentImageDTO dtoItem = new DocumentImageDTO();
            dtoItem.Id = item.Id;
            // Each assignment reads only item, so their order does not matter. This list must stay
            // in step with the property list and with the copy at 316.
            dtoItem.DocumentId = item.DocumentId; dtoItem.ImageType = item.ImageType; dtoItem.ImageSequence = item.ImageSequence; dtoItem.ImageShare = item.ImageShare; dtoItem.ImagePath = item.ImagePath; dtoItem.ImageExtension = item.ImageExtension; dtoItem.ImageBytes = item.ImageBytes; dtoItem.Security = item.Security; dtoItem.Redacted = item.Redacted; dtoItem.Endorsed = item.Endorsed; dtoItem.BookType = item.BookType; dtoItem.BookNumber = item.BookNumber; dtoItem.PageNumber = item.PageNumber; dtoItem.ClerkFileNumber = item.ClerkFileNumber; dtoItem.HasSignature = item.HasSignature; dtoItem.BadImageQuality = item.BadImageQuality; dtoItem.RescanImage = item.RescanImage; dtoItem.HideFromWeb = item.HideFromWeb; dtoItem.ImageSequenceDisplay = item.ImageSequenceDisplay; dtoItem.Deleted = item.Deleted; dtoItem.RedactStatus = item.RedactStatus; dtoItem.CreateByUserId = item.CreateByUserId; dtoItem.CreateDate = item.CreateDate; dtoItem.ModifyByUserId = item.ModifyByUserId; dtoItem.ModifyDate = item.ModifyDate; dtoItem.Annotations = item.Annotations; dtoItem.Hash = item.Hash;
            return dtoItem;
        }

        /// <summary>
        /// Field-by-field copy back to the entity. ImageBytes is shared by reference in this
        /// direction too.
        /// </summary>
        public static DocumentImage GetDomainEntityFromDTO(DocumentImageDTO item)
        {
            DocumentImage domainEntity = new DocumentImage();
            domainEntity.Id = item.Id;
            // Mirrors the copy at 304 field for field, so a property missing from either line is
            // lost in that direction.
            domainEntity.DocumentId = item.DocumentId; domainEntity.ImageType = item.ImageType; domainEntity.ImageSequence = item.ImageSequence; domainEntity.ImageShare = item.ImageShare; domainEntity.ImagePath = item.ImagePath; domainEntity.ImageExtension = item.ImageExtension; domainEntity.ImageBytes = item.ImageBytes; domainEntity.Security = item.Security; domainEntity.Redacted = item.Redacted; domainEntity.Endorsed = item.Endorsed; domainEntity.BookType = item.BookType; domainEntity.BookNumber = item.BookNumber; domainEntity.PageNumber = item.PageNumber; domainEntity.ClerkFileNumber = item.ClerkFileNumber; domainEntity.HasSignature = item.HasSignature; domainEntity.BadImageQuality = item.BadImageQuality; domainEntity.RescanImage = item.RescanImage; domainEntity.HideFromWeb = item.HideFromWeb; domainEntity.ImageSequenceDisplay = item.ImageSequenceDisplay; domainEntity.Deleted = item.Deleted; domainEntity.RedactStatus = item.RedactStatus; domainEntity.CreateByUserId = item.CreateByUserId; domainEntity.CreateDate = item.CreateDate; domainEntity.ModifyByUserId = item.ModifyByUserId; domainEntity.ModifyDate = item.ModifyDate; domainEntity.Annotations = item.Annotations; domainEntity.Hash = item.Hash;
            return domainEntity;
        }
    

        #endregion

        #region Xml Serialization / Deserialization

        public string ToXML()
        {
            // GetType() passes the runtime type, so an instance of a derived class is serialized
            // as that derived type.
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes to a temp file and moves it into place. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xmlString = ToXML();
            // GetTempFileName creates an empty file in the user's temp folder and returns its
            // path, so the next line overwrites an existing file rather than creating one.
            string tempPath = Path.GetTempFileName();
            File.WriteAllText(tempPath, xmlString);
            // File.Move throws when the destination exists, which is why the target is deleted
            // first. File.Delete does not throw for a missing target. Between this delete and the
            // move, no file sits at the target path.
            File.Delete(file);
            File.Move(tempPath, file);
            // The temp file has already been moved away, so this only deletes something when the
            // move failed before this line, and the move throwing skips it anyway.
            File.Delete(tempPath);
        }

        public static DocumentImageDTO LoadXML(string xml)
        {
            // Builds a new instance from the text, and no existing object is changed.
            return Serializer.DeserializeResponse<DocumentImageDTO>(xml);
        }

        public static DocumentImageDTO LoadXMLFromFile(string file)
        {
            // File.ReadAllText detects a byte order mark and otherwise reads the file as UTF-8. A
            // missing file throws before the serializer is called.
            return Serializer.DeserializeResponse<DocumentImageDTO>(File.ReadAllText(file));
        }

        #endregion
    }
}
