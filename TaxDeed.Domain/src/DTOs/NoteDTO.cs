/*
 * Transfers one note record between the Note entity and XML. The two static mappers copy all
 * thirteen properties field by field in each direction. The four XML methods pass the instance or
 * the text through the shared Serializer. Entities become DTOs before serialization, and loaded
 * DTOs become entities again through GetDomainEntityFromDTO.
 */
using System;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class NoteDTO
    {
        #region Constructors

        /// <summary>
        /// Sets nothing. Nullable properties such as NoteDate and Sequence begin as null, while Id
        /// and CreateByUserId begin as 0.
        /// </summary>
        public NoteDTO()
        {
        }

        #endregion

        #region Properties

        public long Id { get; set; }

        public long? CaseId { get; set; }

        /// <summary>
        /// This is nullable and separate from CreateDate. The mappers copy it as is and never fill
        /// it from CreateDate.
        /// </summary>
        public DateTime? NoteDate { get; set; }

        public string Description { get; set; }

        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        public bool? DisplayOnWeb { get; set; }

        public int? Sequence { get; set; }

        public long? NoteTypeId { get; set; }

        public long? PartyId { get; set; }

        public string Memo { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Copies each property straight across. Description and Memo are not trimmed or shortened.
        /// A null item throws NullReferenceException.
        /// </summary>
        public static NoteDTO GetDTOFromDomainEntity(Note item)
        {
            NoteDTO dtoItem = new NoteDTO();

            dtoItem.Id = item.Id;
            dtoItem.CaseId = item.CaseId;
            dtoItem.NoteDate = item.NoteDate;
            dtoItem.Description = item.Description;
            dtoItem.CreateByUserId = item.CreateByUserId;
            dtoItem.CreateDate = item.CreateDate;
            dtoItem.ModifyByUserId = item.ModifyByUserId;
            dtoItem.ModifyDate = item.ModifyDate;
            dtoItem.DisplayOnWeb = item.DisplayOnWeb;
            dtoItem.Sequence = item.Sequence;
            dtoItem.NoteTypeId = item.NoteTypeId;
            dtoItem.PartyId = item.PartyId;
            dtoItem.Memo = item.Memo;

            return dtoItem;
        }

        /// <summary>
        /// Performs the same thirteen assignments in the other direction. CaseId, PartyId and
        /// NoteTypeId stay null on the entity when they are null on the DTO.
        /// </summary>
        public static Note GetDomainEntityFromDTO(NoteDTO item)
        {
            Note entity = new Note();

            entity.Id = item.Id;
            entity.CaseId = item.CaseId;
            entity.NoteDate = item.NoteDate;
            entity.Description = item.Description;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.DisplayOnWeb = item.DisplayOnWeb;
            entity.Sequence = item.Sequence;
            entity.NoteTypeId = item.NoteTypeId;
            entity.PartyId = item.PartyId;
            entity.Memo = item.Memo;

            return entity;
        }

        public string ToXML()
        {
            var dto = this;
            // Serializes this instance under its runtime type as reported by GetType.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(dto, dto.GetType());
        }

        /// <summary>
        /// Writes to a temporary file first and then moves it into place. Replaces the target file
        /// if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // The XML is first written to a new, uniquely named file in the temp folder rather
            // than to the target.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // Without this delete, the two-argument File.Move would throw IOException on an
            // existing target. File.Delete stays silent when the file is missing.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static NoteDTO LoadXML(string xml)
        {
            // The text must describe a NoteDTO. The result is a DTO, not a Note entity.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<NoteDTO>(xml);
        }

        public static NoteDTO LoadXMLFromFile(string file)
        {
            // Reads the full file into a string and parses it the same way LoadXML does.
            string xml = File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<NoteDTO>(xml);
        }

        #endregion
    }
}
