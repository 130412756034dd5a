/*
 * Carries one claim status record between the ClaimStatus domain entity and XML text or files. The
 * record holds an id, code, description, a programcontrol string and create/modify audit stamps.
 * The two static mappers copy every property one for one in each direction, so a property added to
 * the entity must also be added to the property list and to both mappers. ToXML and LoadXML hand
 * the work to the shared Serializer, and SaveToXML and LoadXMLFromFile wrap those two with file
 * writes and reads.
 */
using System;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    [Serializable]
    public class ClaimStatusDTO
    {
        public ClaimStatusDTO()
        {
        }

        public Int64 Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string programcontrol { get; set; }
        public Int64 CreateByUserId { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Only the modify stamps are nullable; a null here is copied unchanged by both mappers, so
        /// it survives a round trip between DTO and entity.
        /// </summary>
        public Int64? ModifyByUserId { get; set; }
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// Reads every property of item without a check, so a null item throws
        /// NullReferenceException on the first read.
        /// </summary>
        public static ClaimStatusDTO GetDTOFromDomainEntity(ClaimStatus item)
        {
            ClaimStatusDTO result = new ClaimStatusDTO();
            result.Id = item.Id;
            result.Code = item.Code;
            result.Description = item.Description;
            result.programcontrol = item.programcontrol;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            return result;
        }

        /// <summary>
        /// Builds a fresh ClaimStatus from the DTO alone, so Id is whatever the DTO held, including
        /// 0 if it was never set.
        /// </summary>
        public static ClaimStatus GetDomainEntityFromDTO(ClaimStatusDTO item)
        {
            ClaimStatus result = new ClaimStatus();
            result.Id = item.Id;
            result.Code = item.Code;
            result.Description = item.Description;
            result.programcontrol = item.programcontrol;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            return result;
        }

        public string ToXML()
        {
            // Passes GetType(), the runtime type of this object, rather than a fixed type to the
            // Serializer.
            string result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .SerializeResponse(this, this.GetType());
            return result;
        }

        /// <summary>
        /// The XML is written to a fresh temp file and then moved into place, replacing any
        /// existing target file.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            // GetTempFileName creates an empty, uniquely named file in the temp folder and returns
            // its path; WriteAllText then overwrites that empty file with the XML.
            string tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // The target must go first because the two-argument File.Move throws when the
            // destination already exists; File.Delete does nothing when the file is missing, so a
            // first save also works.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static ClaimStatusDTO LoadXML(string xml)
        {
            // The argument is XML text, not a path; LoadXMLFromFile reads a file into a string and
            // then makes this same call.
            ClaimStatusDTO result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<ClaimStatusDTO>(xml);
            return result;
        }

        public static ClaimStatusDTO LoadXMLFromFile(string file)
        {
            string xml = File.ReadAllText(file);
            ClaimStatusDTO result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<ClaimStatusDTO>(xml);
            return result;
        }
    }
}
