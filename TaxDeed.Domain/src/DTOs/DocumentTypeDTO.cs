/*
 * Carries one document type's settings between the DocumentType entity and other layers, and to
 * and from XML, with no child collections. The two static mappers copy all 22 properties one to
 * one, so a new property must go into the class and into both copy lines. ToXML passes the
 * instance to the shared Serializer, and SaveToXML writes that text through a temp file. LoadXML
 * and LoadXMLFromFile rebuild a new instance from text. No method keeps state between calls or
 * needs another to run first.
 */
using TaxDeed.Domain.Entities;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    /// <summary>
    /// Document type settings, including e-recording and redaction options. ErecordAgentPassword is
    /// an ordinary property, so ToXML and SaveToXML write it into the XML as it is held.
    /// </summary>
    public class DocumentTypeDTO
    {
        #region Public Properties

        /// <summary>
        /// A plain long, so an unset Id reads 0, and both mappers copy it as it is.
        /// </summary>
        public long Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The bool? and int? settings keep null apart from false or 0, and both mappers carry null
        /// across without filling in a default.
        /// </summary>
        public bool? AddWithNewCase { get; set; }
        public int? DefaultPageCount { get; set; }
        public int? Sequence { get; set; }
        public string ProgramControl { get; set; }
        public bool? HideFromWeb { get; set; }
        public bool? Active { get; set; }
        public long CreateByUserId { get; set; }
        /// <summary>
        /// Not nullable, so a DTO made only by the constructor holds DateTime.MinValue here.
        /// </summary>
        public System.DateTime CreateDate { get; set; }
        public long? ModifyByUserId { get; set; }
        public System.DateTime? ModifyDate { get; set; }
        public bool? CanERecord { get; set; }
        public string ERecordDirectNames { get; set; }
        public string ERecordReverseNames { get; set; }
        public bool? Redaction { get; set; }
        public string ErecordAgent { get; set; }
        /// <summary>
        /// Both mappers copy this string reference unchanged, like every other string in the class.
        /// </summary>
        public string ErecordAgentPassword { get; set; }
        public string ErecordPaymentType { get; set; }
        public string ErecordConsideration { get; set; }
        public bool? StampImage { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves all properties at their defaults: null for strings and nullable values, 0 for the
        /// ids and DateTime.MinValue for CreateDate.
        /// </summary>
        public DocumentTypeDTO()
        {
        }

        #endregion

        #region Mapping Entity <-> DTO

        /// <summary>
        /// Field-by-field copy with no child collections. Throws if item is null.
        /// </summary>
        public static DocumentTypeDTO GetDTOFromDomainEntity(DocumentType item)
        {
            DocumentTypeDTO dtoItem = new DocumentTypeDTO();
            dtoItem.Id = item.Id;
            // Each assignment reads only item, so their order does not matter. This list must stay
            // in step with the properties above and with the copy at 528.
            dtoItem.Code = item.Code; dtoItem.Description = item.Description; dtoItem.AddWithNewCase = item.AddWithNewCase; dtoItem.DefaultPageCount = item.DefaultPageCount; dtoItem.Sequence = item.Sequence; dtoItem.ProgramControl = item.ProgramControl; dtoItem.HideFromWeb = item.HideFromWeb; dtoItem.Active = item.Active; dtoItem.CreateByUserId = item.CreateByUserId; dtoItem.CreateDate = item.CreateDate; dtoItem.ModifyByUserId = item.ModifyByUserId; dtoItem.ModifyDate = item.ModifyDate; dtoItem.CanERecord = item.CanERecord; dtoItem.ERecordDirectNames = item.ERecordDirectNames; dtoItem.ERecordReverseNames = item.ERecordReverseNames; dtoItem.Redaction = item.Redaction; dtoItem.ErecordAgent = item.ErecordAgent; dtoItem.ErecordAgentPassword = item.ErecordAgentPassword; dtoItem.ErecordPaymentType = item.ErecordPaymentType; dtoItem.ErecordConsideration = item.ErecordConsideration; dtoItem.StampImage = item.StampImage;
            return dtoItem;
        }

        /// <summary>
        /// Field-by-field copy back to a new entity. Throws if item is null.
        /// </summary>
        public static DocumentType GetDomainEntityFromDTO(DocumentTypeDTO item)
        {
            DocumentType domainEntity = new DocumentType();
            domainEntity.Id = item.Id;
            // Mirrors the copy at 517 field for field, so a property left out of either line is
            // lost in that direction.
            domainEntity.Code = item.Code; domainEntity.Description = item.Description; domainEntity.AddWithNewCase = item.AddWithNewCase; domainEntity.DefaultPageCount = item.DefaultPageCount; domainEntity.Sequence = item.Sequence; domainEntity.ProgramControl = item.ProgramControl; domainEntity.HideFromWeb = item.HideFromWeb; domainEntity.Active = item.Active; domainEntity.CreateByUserId = item.CreateByUserId; domainEntity.CreateDate = item.CreateDate; domainEntity.ModifyByUserId = item.ModifyByUserId; domainEntity.ModifyDate = item.ModifyDate; domainEntity.CanERecord = item.CanERecord; domainEntity.ERecordDirectNames = item.ERecordDirectNames; domainEntity.ERecordReverseNames = item.ERecordReverseNames; domainEntity.Redaction = item.Redaction; domainEntity.ErecordAgent = item.ErecordAgent; domainEntity.ErecordAgentPassword = item.ErecordAgentPassword; domainEntity.ErecordPaymentType = item.ErecordPaymentType; domainEntity.ErecordConsideration = item.ErecordConsideration; domainEntity.StampImage = item.StampImage;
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
        /// Temp file, then move into place. Replaces the target if it already exists.
        /// The written file includes ErecordAgentPassword.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xmlString = ToXML();
            // GetTempFileName creates an empty file and returns its path, so the write below
            // overwrites that file.
            string tempPath = Path.GetTempFileName();
            File.WriteAllText(tempPath, xmlString);
            // File.Move fails if the destination exists, so the old target is removed first.
            // Deleting a missing target does not throw. Until the move finishes, the target path
            // holds no file.
            File.Delete(file);
            File.Move(tempPath, file);
            File.Delete(tempPath);
        }

        public static DocumentTypeDTO LoadXML(string xml)
        {
            // Returns a new instance built from the text.
            return Serializer.DeserializeResponse<DocumentTypeDTO>(xml);
        }

        public static DocumentTypeDTO LoadXMLFromFile(string file)
        {
            // The whole file is read as text first, using UTF-8 unless a byte order mark says
            // otherwise. A missing file throws here.
            return Serializer.DeserializeResponse<DocumentTypeDTO>(File.ReadAllText(file));
        }

        #endregion
    }
}
