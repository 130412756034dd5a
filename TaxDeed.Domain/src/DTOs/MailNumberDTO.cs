/*
 * Moves one mail-number record between the MailNumber entity and XML. GetDTOFromDomainEntity and
 * GetDomainEntityFromDTO copy all seventeen properties field by field. ToXML, SaveToXML, LoadXML
 * and LoadXMLFromFile route the instance or its text through the shared Serializer. A typical flow
 * maps an entity to this DTO and serializes it, or deserializes XML and maps the result back to an
 * entity. Instances share no state.
 */
using System;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class MailNumberDTO
    {
        #region Constructors

        /// <summary>
        /// Nothing is set here, so nullable ids and flags such as SurplusMailing start as null
        /// rather than 0 or false.
        /// </summary>
        public MailNumberDTO()
        {
        }

        #endregion

        #region Properties

        public long Id { get; set; }

        public long? PartyAddressId { get; set; }

        public long? CaseAuctionDateId { get; set; }

        public bool? SurplusMailing { get; set; }

        public string CertifiedMailNumber { get; set; }

        public string RegisteredMailNumber { get; set; }

        /// <summary>
        /// The audit fields here are non-nullable. An unfilled DTO has CreateByUserId 0 and
        /// CreateDate DateTime.MinValue, while ModifyByUserId and ModifyDate stay null.
        /// </summary>
        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// This is stored as a nullable decimal, not an integer type, and both mappers copy it
        /// unchanged, so no rounding happens here.
        /// </summary>
        public decimal? CertifiedMailSeq { get; set; }

        public decimal? RegisteredMailSeq { get; set; }

        public long? AuctonDateId { get; set; }

        public string CertifiedBarCodeNumber { get; set; }

        public string RegisteredBarCodeNumber { get; set; }

        public long? ReportID { get; set; }

        /// <summary>
        /// This nullable flag is copied as is in both directions, and neither mapper turns a null
        /// here into false.
        /// </summary>
        public bool? SentToMailIntegration { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a fresh DTO and assigns each entity property to the matching one. Mail numbers
        /// and bar code numbers are not trimmed, reformatted or checked. A null item throws
        /// NullReferenceException on the first property read.
        /// </summary>
        public static MailNumberDTO GetDTOFromDomainEntity(MailNumber item)
        {
            MailNumberDTO dtoItem = new MailNumberDTO();

            dtoItem.Id = item.Id;
            dtoItem.PartyAddressId = item.PartyAddressId;
            dtoItem.CaseAuctionDateId = item.CaseAuctionDateId;
            dtoItem.SurplusMailing = item.SurplusMailing;
            dtoItem.CertifiedMailNumber = item.CertifiedMailNumber;
            dtoItem.RegisteredMailNumber = item.RegisteredMailNumber;
            dtoItem.CreateByUserId = item.CreateByUserId;
            dtoItem.CreateDate = item.CreateDate;
            dtoItem.ModifyByUserId = item.ModifyByUserId;
            dtoItem.ModifyDate = item.ModifyDate;
            dtoItem.CertifiedMailSeq = item.CertifiedMailSeq;
            dtoItem.RegisteredMailSeq = item.RegisteredMailSeq;
            dtoItem.AuctonDateId = item.AuctonDateId;
            dtoItem.CertifiedBarCodeNumber = item.CertifiedBarCodeNumber;
            dtoItem.RegisteredBarCodeNumber = item.RegisteredBarCodeNumber;
            dtoItem.ReportID = item.ReportID;
            dtoItem.SentToMailIntegration = item.SentToMailIntegration;

            return dtoItem;
        }

        /// <summary>
        /// Reverses GetDTOFromDomainEntity over the same seventeen properties, including Id. A DTO
        /// built with the parameterless constructor and never given an Id produces an entity with
        /// Id 0.
        /// </summary>
        public static MailNumber GetDomainEntityFromDTO(MailNumberDTO item)
        {
            MailNumber entity = new MailNumber();

            entity.Id = item.Id;
            entity.PartyAddressId = item.PartyAddressId;
            entity.CaseAuctionDateId = item.CaseAuctionDateId;
            entity.SurplusMailing = item.SurplusMailing;
            entity.CertifiedMailNumber = item.CertifiedMailNumber;
            entity.RegisteredMailNumber = item.RegisteredMailNumber;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.CertifiedMailSeq = item.CertifiedMailSeq;
            entity.RegisteredMailSeq = item.RegisteredMailSeq;
            entity.AuctonDateId = item.AuctonDateId;
            entity.CertifiedBarCodeNumber = item.CertifiedBarCodeNumber;
            entity.RegisteredBarCodeNumber = item.RegisteredBarCodeNumber;
            entity.ReportID = item.ReportID;
            entity.SentToMailIntegration = item.SentToMailIntegration;

            return entity;
        }

        public string ToXML()
        {
            var dto = this;
            // The runtime type from GetType, not the declared class, is what the serializer is
            // given.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(dto, dto.GetType());
        }

        /// <summary>
        /// The text is fully written to a temporary file before it is moved to the target path, so
        /// readers never see a half-written file there. An existing target is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            // Creates a uniquely named empty file in the temp folder. WriteAllText then replaces
            // its contents with the XML.
            string tempFile = Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // The two-argument File.Move fails if the destination already exists, so any existing
            // target is deleted first. Deleting an absent file raises no error.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static MailNumberDTO LoadXML(string xml)
        {
            // Returns whatever the shared Serializer builds from the text. Converting the result
            // into a MailNumber is a separate step through GetDomainEntityFromDTO.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<MailNumberDTO>(xml);
        }

        public static MailNumberDTO LoadXMLFromFile(string file)
        {
            // ReadAllText loads the whole file as one string, which is then parsed by the same
            // call LoadXML uses.
            string xml = File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<MailNumberDTO>(xml);
        }

        #endregion
    }
}
