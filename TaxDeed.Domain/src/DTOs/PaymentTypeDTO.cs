/*
 * Carries a payment type record between the PaymentType entity and a text form produced by the
 * shared Serializer. The two static mappers copy the same flat set of properties in opposite
 * directions without conversion, so nullable ids and strings pass through as they are, null
 * included. ToXML serializes this object, SaveToXML writes that text via a temp file, and LoadXML
 * and LoadXMLFromFile deserialize it back, matching the other DTOs in this namespace.
 */
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;
using System.IO;

namespace TaxDeed.Domain.DTOs {

    public class PaymentTypeDTO {

        public PaymentTypeDTO() {
        }

        public long Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string ReportCategory { get; set; }
        public string ProgramControl { get; set; }
        /// <summary>
        /// RefundFeeId, OverageFeeId, EndorsementId and GLNumberId hold only id numbers; the
        /// mappers copy them without loading or checking the records they refer to.
        /// </summary>
        public long? RefundFeeId { get; set; }
        public long? OverageFeeId { get; set; }
        public long? EndorsementId { get; set; }
        public long? GLNumberId { get; set; }
        /// <summary>
        /// Copied as plain text in both directions; nothing in this class parses or evaluates it.
        /// </summary>
        public string OutsideCCFormula { get; set; }
        public bool? Active { get; set; }
        public long CreateByUserId { get; set; }
        public System.DateTime CreateDate { get; set; }
        public long? ModifyByUserId { get; set; }
        public System.DateTime? ModifyDate { get; set; }
        public string OnlineAuctionCode { get; set; }
        public bool? OnlineAuctionSkip { get; set; }

        /// <summary>
        /// item must not be null; the DTO gets the entity's values as they stand when called, and
        /// later entity changes do not reach it.
        /// </summary>
        public static PaymentTypeDTO GetDTOFromDomainEntity(PaymentType item) {
            PaymentTypeDTO result = new PaymentTypeDTO();
            result.Id = item.Id;
            result.Code = item.Code;
            result.Description = item.Description;
            result.ReportCategory = item.ReportCategory;
            result.ProgramControl = item.ProgramControl;
            result.RefundFeeId = item.RefundFeeId;
            result.OverageFeeId = item.OverageFeeId;
            result.EndorsementId = item.EndorsementId;
            result.GLNumberId = item.GLNumberId;
            result.OutsideCCFormula = item.OutsideCCFormula;
            result.Active = item.Active;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.OnlineAuctionCode = item.OnlineAuctionCode;
            result.OnlineAuctionSkip = item.OnlineAuctionSkip;
            return result;
        }

        /// <summary>
        /// Builds a new PaymentType with the same properties in the same order as the reverse
        /// mapper; keep both in step or a value is lost on a round trip.
        /// </summary>
        public static PaymentType GetDomainEntityFromDTO(PaymentTypeDTO item) {
            PaymentType result = new PaymentType();
            result.Id = item.Id;
            result.Code = item.Code;
            result.Description = item.Description;
            result.ReportCategory = item.ReportCategory;
            result.ProgramControl = item.ProgramControl;
            result.RefundFeeId = item.RefundFeeId;
            result.OverageFeeId = item.OverageFeeId;
            result.EndorsementId = item.EndorsementId;
            result.GLNumberId = item.GLNumberId;
            result.OutsideCCFormula = item.OutsideCCFormula;
            result.Active = item.Active;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.OnlineAuctionCode = item.OnlineAuctionCode;
            result.OnlineAuctionSkip = item.OnlineAuctionSkip;
            return result;
        }

        public string ToXML() {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The XML goes to a temp file that is then moved to the target path, so the target never
        /// holds a partial write. Replaces the target if it already exists.
        /// </summary>
        public void SaveToXML(string file) {
            string xml = ToXML();
            // GetTempFileName creates the empty temp file itself, so the write on the next line
            // replaces an existing file rather than creating one.
            string tempFileName = Path.GetTempFileName();
            File.WriteAllText(tempFileName, xml);
            // The two-argument File.Move fails when the destination exists, so the old target goes
            // first; a missing target is not an error for File.Delete.
            File.Delete(file);
            File.Move(tempFileName, file);
            File.Delete(tempFileName);
        }

        public static PaymentTypeDTO LoadXML(string xml) {
            return Serializer.DeserializeResponse<PaymentTypeDTO>(xml);
        }

        /// <summary>
        /// Whole-file read, then parse; File.ReadAllText throws if the path does not exist.
        /// </summary>
        public static PaymentTypeDTO LoadXMLFromFile(string file) {
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<PaymentTypeDTO>(xml);
        }

    }

}
