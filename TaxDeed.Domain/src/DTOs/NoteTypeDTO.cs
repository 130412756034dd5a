/*
 * Carries one note-type record between the NoteType entity and XML. GetDTOFromDomainEntity and
 * GetDomainEntityFromDTO copy all ten properties field by field. The XML methods hand the instance
 * or the text to the shared Serializer. A typical use maps an entity, then saves it, or loads XML,
 * then maps it back.
 */
using System;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class NoteTypeDTO
    {
        #region Constructors

        /// <summary>
        /// Leaves AddWithNewCase and AlertOnOpenCase as null, not false, until something assigns
        /// them.
        /// </summary>
        public NoteTypeDTO()
        {
        }

        #endregion

        #region Properties

        public long Id { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// This is non-nullable, so an unassigned DTO holds 0 here while ModifyByUserId holds null.
        /// </summary>
        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        public int? Sequence { get; set; }

        public bool? AddWithNewCase { get; set; }

        public bool? AlertOnOpenCase { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Assigns all ten properties from the entity to a new DTO without checks. Code is copied
        /// exactly, with its case and spacing. A null item throws NullReferenceException.
        /// </summary>
        public static NoteTypeDTO GetDTOFromDomainEntity(NoteType item)
        {
            NoteTypeDTO dtoItem = new NoteTypeDTO();

            dtoItem.Id = item.Id;
            dtoItem.Code = item.Code;
            dtoItem.Description = item.Description;
            dtoItem.CreateByUserId = item.CreateByUserId;
            dtoItem.CreateDate = item.CreateDate;
            dtoItem.ModifyByUserId = item.ModifyByUserId;
            dtoItem.ModifyDate = item.ModifyDate;
            dtoItem.Sequence = item.Sequence;
            dtoItem.AddWithNewCase = item.AddWithNewCase;
            dtoItem.AlertOnOpenCase = item.AlertOnOpenCase;

            return dtoItem;
        }

        /// <summary>
        /// Reverses GetDTOFromDomainEntity over the same ten properties, so a Sequence of 3 on the
        /// DTO gives a Sequence of 3 on the entity.
        /// </summary>
        public static NoteType GetDomainEntityFromDTO(NoteTypeDTO item)
        {
            NoteType entity = new NoteType();

            entity.Id = item.Id;
            entity.Code = item.Code;
            entity.Description = item.Description;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.Sequence = item.Sequence;
            entity.AddWithNewCase = item.AddWithNewCase;
            entity.AlertOnOpenCase = item.AlertOnOpenCase;

            return entity;
        }

        public string ToXML()
        {
            var dto = this;
            // The serializer receives the runtime type of this instance.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(dto, dto.GetType());
        }

        /// <summary>
        /// Writes to a temporary file first and then moves it to the target path. Replaces the
        /// target if it already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // Creates an empty, uniquely named temp file that WriteAllText then fills with the
            // XML.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // The old target is removed because the two-argument File.Move throws when the
            // destination exists. A missing target causes no error here.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static NoteTypeDTO LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<NoteTypeDTO>(xml);
        }

        public static NoteTypeDTO LoadXMLFromFile(string file)
        {
            // Loads the whole file, then parses it like LoadXML.
            string xml = File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<NoteTypeDTO>(xml);
        }

        #endregion
    }
}
