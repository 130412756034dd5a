/*
 * Carries a party lookup record between the PartyLookup entity and a text form produced by the
 * shared Serializer. GetDTOFromDomainEntity and GetDomainEntityFromDTO copy the same set of
 * properties in each direction without conversion or validation, so nulls in strings and nullable
 * fields pass through unchanged. There is no nested collection, so each mapping is a flat,
 * one-level copy. ToXML, SaveToXML, LoadXML and LoadXMLFromFile give the same save and load path
 * as the other DTOs in this namespace.
 */
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;
using System.IO;

namespace TaxDeed.Domain.DTOs {

    public class PartyLookupDTO {

        /// <summary>
        /// Nothing to set up here, so every property starts at its type default: Id and
        /// CreateByUserId are 0, CreateDate is DateTime.MinValue and the nullable fields are null.
        /// </summary>
        public PartyLookupDTO() {
        }

        public long Id { get; set; }
        public bool? Active { get; set; }
        public string Code { get; set; }
        public long? PartyTypeId { get; set; }
        public string PartyName { get; set; }
        public string CareOf { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string TaxNumber { get; set; }
        public bool? Business { get; set; }
        public long CreateByUserId { get; set; }
        public System.DateTime CreateDate { get; set; }
        public long? ModifyByUserId { get; set; }
        public System.DateTime? ModifyDate { get; set; }
        public bool? AddWithNewCase { get; set; }
        public bool? CanEscrowPayment { get; set; }
        /// <summary>
        /// Both escrow amounts are nullable decimals copied exactly; neither mapper compares
        /// EscrowBalance with MinAllowedEscrowBalance or looks at CanEscrowPayment.
        /// </summary>
        public decimal? EscrowBalance { get; set; }
        public decimal? MinAllowedEscrowBalance { get; set; }
        public string OnLineAuctionNumber { get; set; }
        public bool? BadCheck { get; set; }
        public long? GLNumberId { get; set; }

        /// <summary>
        /// Reads every property of item, which must not be null. The DTO holds the values the
        /// entity had at the moment of the call; later changes to the entity do not reach it.
        /// </summary>
        public static PartyLookupDTO GetDTOFromDomainEntity(PartyLookup item) {
            PartyLookupDTO result = new PartyLookupDTO();
            result.Id = item.Id;
            result.Active = item.Active;
            result.Code = item.Code;
            result.PartyTypeId = item.PartyTypeId;
            result.PartyName = item.PartyName;
            result.CareOf = item.CareOf;
            result.Address1 = item.Address1;
            result.Address2 = item.Address2;
            result.City = item.City;
            result.State = item.State;
            result.Zip = item.Zip;
            result.Country = item.Country;
            result.Phone = item.Phone;
            result.Fax = item.Fax;
            result.Email = item.Email;
            result.TaxNumber = item.TaxNumber;
            result.Business = item.Business;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.AddWithNewCase = item.AddWithNewCase;
            result.CanEscrowPayment = item.CanEscrowPayment;
            result.EscrowBalance = item.EscrowBalance;
            result.MinAllowedEscrowBalance = item.MinAllowedEscrowBalance;
            result.OnLineAuctionNumber = item.OnLineAuctionNumber;
            result.BadCheck = item.BadCheck;
            result.GLNumberId = item.GLNumberId;
            return result;
        }

        /// <summary>
        /// Property-for-property reverse of GetDTOFromDomainEntity into a new PartyLookup; keep the
        /// two lists in step, since a property copied in only one direction is lost on a round
        /// trip.
        /// </summary>
        public static PartyLookup GetDomainEntityFromDTO(PartyLookupDTO item) {
            PartyLookup result = new PartyLookup();
            result.Id = item.Id;
            result.Active = item.Active;
            result.Code = item.Code;
            result.PartyTypeId = item.PartyTypeId;
            result.PartyName = item.PartyName;
            result.CareOf = item.CareOf;
            result.Address1 = item.Address1;
            result.Address2 = item.Address2;
            result.City = item.City;
            result.State = item.State;
            result.Zip = item.Zip;
            result.Country = item.Country;
            result.Phone = item.Phone;
            result.Fax = item.Fax;
            result.Email = item.Email;
            result.TaxNumber = item.TaxNumber;
            result.Business = item.Business;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.AddWithNewCase = item.AddWithNewCase;
            result.CanEscrowPayment = item.CanEscrowPayment;
            result.EscrowBalance = item.EscrowBalance;
            result.MinAllowedEscrowBalance = item.MinAllowedEscrowBalance;
            result.OnLineAuctionNumber = item.OnLineAuctionNumber;
            result.BadCheck = item.BadCheck;
            result.GLNumberId = item.GLNumberId;
            return result;
        }

        /// <summary>
        /// Serializes using the runtime type of this object.
        /// </summary>
        public string ToXML() {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The XML goes to a temp file that is then moved to the target path, so the target never
        /// holds a partial write. Replaces the target if it already exists. If the write or
        /// the move fails, the temp file is left behind.
        /// </summary>
        public void SaveToXML(string file) {
            string xml = ToXML();
            // Creates an empty, uniquely named temp file and returns its path; the XML overwrites
            // it on the next line.
            string tempFileName = Path.GetTempFileName();
            File.WriteAllText(tempFileName, xml);
            // File.Move without an overwrite argument throws when the destination exists, hence
            // the delete on the line before.
            File.Delete(file);
            File.Move(tempFileName, file);
            File.Delete(tempFileName);
        }

        /// <summary>
        /// Takes the text directly, for example a string returned by ToXML; no file access.
        /// </summary>
        public static PartyLookupDTO LoadXML(string xml) {
            return Serializer.DeserializeResponse<PartyLookupDTO>(xml);
        }

        /// <summary>
        /// The whole file is read into one string before parsing; a missing path makes
        /// File.ReadAllText throw.
        /// </summary>
        public static PartyLookupDTO LoadXMLFromFile(string file) {
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<PartyLookupDTO>(xml);
        }

    }

}
