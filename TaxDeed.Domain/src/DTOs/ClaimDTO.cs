/*
 * Maps a claim record between its domain entity and DTO form and serializes it to and from XML.
 * Both mapping methods copy all thirteen properties one to one, with no nested collections and no
 * checks on values. ClaimDTOs uses them for each item in a batch. The XML methods use the shared
 * Serializer with this type, and SaveToXML writes through a temp file before moving it into place.
 */
using System;

namespace TaxDeed.Domain.DTOs
{
    public class ClaimDTO
    {
        /// <summary>
        /// Leaves Id and CreateByUserId at 0, CreateDate at DateTime.MinValue, and every other
        /// property null.
        /// </summary>
        public ClaimDTO() { }
        public long Id { get; set; }
        public Nullable<long> CaseId { get; set; }
        public Nullable<System.DateTime> ReceivedDate { get; set; }
        public string Description { get; set; }
        public Nullable<decimal> Amount { get; set; }
        public Nullable<long> PartyId { get; set; }
        public Nullable<long> ClaimStatusId { get; set; }
        public Nullable<System.DateTime> DecisionDate { get; set; }
        public long CreateByUserId { get; set; }
        public System.DateTime CreateDate { get; set; }
        public Nullable<long> ModifyByUserId { get; set; }
        public Nullable<System.DateTime> ModifyDate { get; set; }
        public string DecisionReason { get; set; }

        /// <summary>
        /// Throws NullReferenceException on a null item. Amount, dates and status id stay null when
        /// null on the entity, and DecisionReason is copied as is.
        /// </summary>
        public static ClaimDTO GetDTOFromDomainEntity(Domain.Entities.Claim item)
        {
            var dto = new ClaimDTO();
            dto.Id = item.Id;
            dto.CaseId = item.CaseId;
            dto.ReceivedDate = item.ReceivedDate;
            dto.Description = item.Description;
            dto.Amount = item.Amount;
            dto.PartyId = item.PartyId;
            dto.ClaimStatusId = item.ClaimStatusId;
            dto.DecisionDate = item.DecisionDate;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.DecisionReason = item.DecisionReason;
            return dto;
        }
        /// <summary>
        /// Builds a new entity carrying the DTO's Id unchanged, including 0 for a DTO that was
        /// never filled.
        /// </summary>
        public static Domain.Entities.Claim GetDomainEntityFromDTO(ClaimDTO item)
        {
            var entity = new Domain.Entities.Claim();
            entity.Id = item.Id;
            entity.CaseId = item.CaseId;
            entity.ReceivedDate = item.ReceivedDate;
            entity.Description = item.Description;
            entity.Amount = item.Amount;
            entity.PartyId = item.PartyId;
            entity.ClaimStatusId = item.ClaimStatusId;
            entity.DecisionDate = item.DecisionDate;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.DecisionReason = item.DecisionReason;
            return entity;
        }
        public string ToXML()
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Saves via a temp file and a move. An existing target file is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            // Serializing before touching the file system means a serialization failure leaves the
            // target as it was.
            var xml = ToXML();

            var tempf = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(tempf, xml);
            // The two-argument File.Move throws on an existing destination, so the target is
            // removed first. File.Delete is silent when the target is missing.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempf, file);
            System.IO.File.Delete(tempf);

        }

        public static ClaimDTO LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ClaimDTO>(xml);
        }

        /// <summary>
        /// Reads the entire file, throwing FileNotFoundException if it is absent, then parses it as
        /// LoadXML does.
        /// </summary>
        public static ClaimDTO LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ClaimDTO>(xml);
        }
    }
}
