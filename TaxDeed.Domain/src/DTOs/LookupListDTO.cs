/*
 * Carries one lookup-list row between the LookupList entity and XML. Two static mappers copy all
 * thirteen properties field by field in each direction, and the XML methods pass the instance or
 * the text to the shared Serializer. The usual path is entity to DTO through
 * GetDTOFromDomainEntity, then ToXML or SaveToXML. The reverse is LoadXML or LoadXMLFromFile,
 * followed by GetDomainEntityFromDTO. Instances share no state, and no call order is needed beyond
 * having a filled instance before serializing it.
 */
using System;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class LookupListDTO
    {
        #region Constructors

        /// <summary>
        /// Assigns nothing. Strings and nullable properties start as null, Id and CreateByUserId
        /// start as 0, and CreateDate starts as DateTime.MinValue.
        /// </summary>
        public LookupListDTO()
        {
        }

        #endregion

        #region Properties

        public long Id { get; set; }

        public string ListName { get; set; }

        public string ListValue { get; set; }

        /// <summary>
        /// This is non-nullable, unlike ModifyByUserId, so a DTO that was never filled carries 0
        /// here rather than null.
        /// </summary>
        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        public string Description { get; set; }

        public string StringValue { get; set; }

        public int? IntegerValue { get; set; }

        public DateTime? DateValue { get; set; }

        public int? DisplayOrder { get; set; }

        public bool? Active { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a new DTO and copies each property one to one, with no conversion or validation.
        /// A null item throws NullReferenceException at the first read. Nullable values pass
        /// through unchanged, so a null Active stays null rather than becoming false.
        /// </summary>
        public static LookupListDTO GetDTOFromDomainEntity(LookupList item)
        {
            LookupListDTO dtoItem = new LookupListDTO();

            dtoItem.Id = item.Id;
            dtoItem.ListName = item.ListName;
            dtoItem.ListValue = item.ListValue;
            dtoItem.CreateByUserId = item.CreateByUserId;
            dtoItem.CreateDate = item.CreateDate;
            dtoItem.ModifyByUserId = item.ModifyByUserId;
            dtoItem.ModifyDate = item.ModifyDate;
            dtoItem.Description = item.Description;
            dtoItem.StringValue = item.StringValue;
            dtoItem.IntegerValue = item.IntegerValue;
            dtoItem.DateValue = item.DateValue;
            dtoItem.DisplayOrder = item.DisplayOrder;
            dtoItem.Active = item.Active;

            return dtoItem;
        }

        /// <summary>
        /// Copies the same thirteen properties in the opposite direction, including Id. A DTO whose
        /// Id was never set yields an entity with Id 0.
        /// </summary>
        public static LookupList GetDomainEntityFromDTO(LookupListDTO item)
        {
            LookupList entity = new LookupList();

            entity.Id = item.Id;
            entity.ListName = item.ListName;
            entity.ListValue = item.ListValue;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.Description = item.Description;
            entity.StringValue = item.StringValue;
            entity.IntegerValue = item.IntegerValue;
            entity.DateValue = item.DateValue;
            entity.DisplayOrder = item.DisplayOrder;
            entity.Active = item.Active;

            return entity;
        }

        public string ToXML()
        {
            var dto = this;
            // GetType gives the runtime type rather than the declared one, and that type is what
            // the serializer receives.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(dto, dto.GetType());
        }

        /// <summary>
        /// The XML is written to a temporary file first and then moved to the target, so the target
        /// path only appears once the whole text is on disk. An existing target is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // GetTempFileName creates an empty, uniquely named file in the temp folder.
            // WriteAllText then overwrites that file with the XML.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // The two-argument File.Move throws IOException when the destination exists, so any
            // old target is removed first. File.Delete raises no error when the file is absent.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static LookupListDTO LoadXML(string xml)
        {
            // Parsing is left entirely to the shared Serializer. The text must describe a
            // LookupListDTO, and no entity mapping happens here.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<LookupListDTO>(xml);
        }

        public static LookupListDTO LoadXMLFromFile(string file)
        {
            // ReadAllText loads the whole file into one string, using a byte order mark if present
            // and UTF-8 otherwise. The string then goes through the same deserialization as
            // LoadXML.
            string xml = File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<LookupListDTO>(xml);
        }

        #endregion
    }
}
