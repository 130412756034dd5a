/*
 * Carries one Status record as a flat DTO. GetDTOFromDomainEntity and GetDomainEntityFromDTO each
 * build a new object and copy every property declared here, one by one, between the Status entity
 * and the DTO. Nothing is validated or transformed along the way. ToXML and SaveToXML serialize
 * the DTO through the shared Serializer, and LoadXML and LoadXMLFromFile rebuild it from text or
 * from a file.
 */
using System;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class StatusDTO
    {
        public StatusDTO()
        {
        }

        public long Id { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public string ProgramControl { get; set; }

        public bool? Active { get; set; }

        /// <summary>
        /// CreateByUserId and CreateDate are not nullable, so a new DTO holds 0 and
        /// DateTime.MinValue until they are set. The nullable Active, HideFromWeb, ModifyByUserId
        /// and ModifyDate stay null.
        /// </summary>
        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        public bool? HideFromWeb { get; set; }

        public string OnlineAuctionCode { get; set; }

        /// <summary>
        /// Only reads the entity and never changes it. A null item throws at the first property
        /// read. Null values pass through as null, so an unset Active stays null.
        /// </summary>
        public static StatusDTO GetDTOFromDomainEntity(Status item)
        {
            StatusDTO dto = new StatusDTO();
            dto.Id = item.Id;
            dto.Code = item.Code;
            dto.Description = item.Description;
            dto.ProgramControl = item.ProgramControl;
            dto.Active = item.Active;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.HideFromWeb = item.HideFromWeb;
            dto.OnlineAuctionCode = item.OnlineAuctionCode;
            return dto;
        }

        /// <summary>
        /// Builds a fresh Status with Id copied as it is, so a DTO with Id 0 gives an entity with
        /// Id 0.
        /// </summary>
        public static Status GetDomainEntityFromDTO(StatusDTO item)
        {
            Status entity = new Status();
            entity.Id = item.Id;
            entity.Code = item.Code;
            entity.Description = item.Description;
            entity.ProgramControl = item.ProgramControl;
            entity.Active = item.Active;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.HideFromWeb = item.HideFromWeb;
            entity.OnlineAuctionCode = item.OnlineAuctionCode;
            return entity;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The content goes to a temp file first and is then moved to the target path. An existing
        /// target file is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            String tempFileName = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, xml);
            // The target is deleted first because the two-argument File.Move throws when the
            // destination exists. File.Delete on a missing path does not throw.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFileName, file);
            System.IO.File.Delete(tempFileName);
        }

        public static StatusDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<StatusDTO>(xml);
        }

        public static StatusDTO LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory as text and then follows the same path as LoadXML.
            return Serializer.DeserializeResponse<StatusDTO>(System.IO.File.ReadAllText(file));
        }
    }
}
