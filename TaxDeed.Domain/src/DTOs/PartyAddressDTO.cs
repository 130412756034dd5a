/*
 * Carries one party address between the PartyAddress entity and XML. The two static mappers copy
 * all twenty properties field by field in each direction, covering address lines, mail flags,
 * sheriff data, fees and audit fields. ToXML, SaveToXML, LoadXML and LoadXMLFromFile pass the
 * instance or the text through the shared Serializer. Entities are mapped to this DTO before
 * saving, and loaded DTOs are mapped back with GetDomainEntityFromDTO.
 */
using System;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class PartyAddressDTO
    {
        #region Constructors

        /// <summary>
        /// Sets nothing. Flags such as RegularMail and CertifiedMail start as null, and the fees
        /// start as null, not 0.
        /// </summary>
        public PartyAddressDTO()
        {
        }

        #endregion

        #region Properties

        public long Id { get; set; }

        public long? PartyId { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public long? SheriffId { get; set; }

        public bool? RegularMail { get; set; }

        public bool? CertifiedMail { get; set; }

        public bool? ForeignAddress { get; set; }

        /// <summary>
        /// The audit creator id and date are non-nullable, so an unfilled DTO carries 0 and
        /// DateTime.MinValue. The modify pair stays null.
        /// </summary>
        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        public bool? LocalSheriff { get; set; }

        /// <summary>
        /// Fee amounts are nullable decimals that pass through both mappers untouched, so 12.50
        /// stays 12.50 and null stays null.
        /// </summary>
        public decimal? ForeignMailFee { get; set; }

        public decimal? SheriffFee { get; set; }

        public string Country { get; set; }

        public int? Sequence { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a new DTO and assigns every entity property to its counterpart. Address text, Zip
        /// and Country are not trimmed, validated or reformatted. A null item throws
        /// NullReferenceException at the first read.
        /// </summary>
        public static PartyAddressDTO GetDTOFromDomainEntity(PartyAddress item)
        {
            PartyAddressDTO dtoItem = new PartyAddressDTO();

            dtoItem.Id = item.Id;
            dtoItem.PartyId = item.PartyId;
            dtoItem.Address1 = item.Address1;
            dtoItem.Address2 = item.Address2;
            dtoItem.City = item.City;
            dtoItem.State = item.State;
            dtoItem.Zip = item.Zip;
            dtoItem.SheriffId = item.SheriffId;
            dtoItem.RegularMail = item.RegularMail;
            dtoItem.CertifiedMail = item.CertifiedMail;
            dtoItem.ForeignAddress = item.ForeignAddress;
            dtoItem.CreateByUserId = item.CreateByUserId;
            dtoItem.CreateDate = item.CreateDate;
            dtoItem.ModifyByUserId = item.ModifyByUserId;
            dtoItem.ModifyDate = item.ModifyDate;
            dtoItem.LocalSheriff = item.LocalSheriff;
            dtoItem.ForeignMailFee = item.ForeignMailFee;
            dtoItem.SheriffFee = item.SheriffFee;
            dtoItem.Country = item.Country;
            dtoItem.Sequence = item.Sequence;

            return dtoItem;
        }

        /// <summary>
        /// Performs the same twenty assignments toward the entity, including Id and Sequence. A DTO
        /// with Sequence 2 gives an entity with Sequence 2.
        /// </summary>
        public static PartyAddress GetDomainEntityFromDTO(PartyAddressDTO item)
        {
            PartyAddress entity = new PartyAddress();

            entity.Id = item.Id;
            entity.PartyId = item.PartyId;
            entity.Address1 = item.Address1;
            entity.Address2 = item.Address2;
            entity.City = item.City;
            entity.State = item.State;
            entity.Zip = item.Zip;
            entity.SheriffId = item.SheriffId;
            entity.RegularMail = item.RegularMail;
            entity.CertifiedMail = item.CertifiedMail;
            entity.ForeignAddress = item.ForeignAddress;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.LocalSheriff = item.LocalSheriff;
            entity.ForeignMailFee = item.ForeignMailFee;
            entity.SheriffFee = item.SheriffFee;
            entity.Country = item.Country;
            entity.Sequence = item.Sequence;

            return entity;
        }

        public string ToXML()
        {
            var dto = this;
            // GetType supplies the runtime type of this instance to the serializer.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(dto, dto.GetType());
        }

        /// <summary>
        /// Writes the full text to a temporary file before moving it to the target, so the target
        /// path never holds a partial address. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // The XML goes first into a new, uniquely named, empty file that GetTempFileName
            // creates in the temp folder.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // The two-argument File.Move throws when the destination exists, so the current target
            // is deleted first. Deleting a missing file raises no error.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static PartyAddressDTO LoadXML(string xml)
        {
            // Only builds the DTO from text. Turning it into a PartyAddress is a separate call.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<PartyAddressDTO>(xml);
        }

        public static PartyAddressDTO LoadXMLFromFile(string file)
        {
            // ReadAllText brings the whole file into memory, then the text is parsed as in
            // LoadXML.
            string xml = File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<PartyAddressDTO>(xml);
        }

        #endregion
    }
}
