/*
 * Maps a single check request type fee row between entity and DTO form, and to or from XML. Both
 * mapping methods copy the nine properties one to one, and with no nested collection the copy is
 * complete after those assignments. CheckRequestTypeFeeDTOs uses these methods for each item. The
 * fee loops in CheckRequestTypeDTO copy the same fields without calling them, so field changes
 * must be made in both places.
 */
using System;

namespace TaxDeed.Domain.DTOs
{
    public class CheckRequestTypeFeeDTO
    {
        /// <summary>
        /// Leaves Id and CreateByUserId at 0, CreateDate at DateTime.MinValue, and the rest null.
        /// </summary>
        public CheckRequestTypeFeeDTO() {  }
        public long Id { get; set; }
        public Nullable<long> CheckRequestTypeId { get; set; }
        public Nullable<long> FeeId { get; set; }
        public Nullable<int> Sequence { get; set; }
        public string PaymentAmountType { get; set; }
        public long CreateByUserId { get; set; }
        public System.DateTime CreateDate { get; set; }
        public Nullable<long> ModifyByUserId { get; set; }
        public Nullable<System.DateTime> ModifyDate { get; set; }

        /// <summary>
        /// Throws NullReferenceException on a null item. PaymentAmountType is copied as a string
        /// with no validation.
        /// </summary>
        public static CheckRequestTypeFeeDTO GetDTOFromDomainEntity(Domain.Entities.CheckRequestTypeFee item)
        {
            var dto = new CheckRequestTypeFeeDTO();
            dto.Id = item.Id;
            dto.CheckRequestTypeId = item.CheckRequestTypeId;
            dto.FeeId = item.FeeId;
            dto.Sequence = item.Sequence;
            dto.PaymentAmountType = item.PaymentAmountType;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            return dto;
        }
        /// <summary>
        /// Produces a new entity whose Id equals the DTO's, including 0 for a DTO that was never
        /// filled.
        /// </summary>
        public static Domain.Entities.CheckRequestTypeFee GetDomainEntityFromDTO(CheckRequestTypeFeeDTO item)
        {
            var entity = new Domain.Entities.CheckRequestTypeFee();
            entity.Id = item.Id;
            entity.CheckRequestTypeId = item.CheckRequestTypeId;
            entity.FeeId = item.FeeId;
            entity.Sequence = item.Sequence;
            entity.PaymentAmountType = item.PaymentAmountType;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            return entity;
        }
        public string ToXML()
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Writes to a temp file, then moves it to the target. Replaces the target if it already
        /// exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            // Serializes first, so an error throws before the temp file or the target is touched.
            var xml = ToXML();

            var tempf = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(tempf, xml);
            // Needed because the two-argument File.Move fails if the destination exists.
            // File.Delete tolerates a missing target.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempf, file);
            System.IO.File.Delete(tempf);

        }

        public static CheckRequestTypeFeeDTO LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestTypeFeeDTO>(xml);
        }

        /// <summary>
        /// ReadAllText throws FileNotFoundException for a missing file. Otherwise the text is
        /// parsed like LoadXML input.
        /// </summary>
        public static CheckRequestTypeFeeDTO LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestTypeFeeDTO>(xml);
        }
    }
}
