/*
 * Carries a version record between the VersionInfo entity and a flat DTO: database and Windows
 * version strings plus audit fields. All seven properties are copied in both directions. The DTO
 * turns into XML text through the shared Serializer, saves to a file by way of a temp file, and
 * loads back from XML text or a file.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.IO;

namespace TaxDeed.Domain.DTOs
{
    public class VersionInfoDTO
    {
        public VersionInfoDTO()
        {
        }

        public long Id { get; set; }

        public string DBVersion { get; set; }

        public long CreateByUserId { get; set; }

        public System.DateTime CreateDate { get; set; }

        /// <summary>
        /// ModifyByUserId and ModifyDate stay null until a change is recorded. CreateByUserId and
        /// CreateDate are not nullable, so when they are unset they default to 0 and
        /// DateTime.MinValue.
        /// </summary>
        public long? ModifyByUserId { get; set; }

        public System.DateTime? ModifyDate { get; set; }

        public string WindowsVersion { get; set; }

        public static VersionInfoDTO GetDTOFromDomainEntity(VersionInfo item)
        {
            // Properties are copied one by one. A property added to both types must also be added
            // here and in GetDomainEntityFromDTO, or it is dropped on conversion.
            VersionInfoDTO dto = new VersionInfoDTO();

            dto.Id = item.Id;
            dto.DBVersion = item.DBVersion;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.WindowsVersion = item.WindowsVersion;

            return dto;
        }

        public static VersionInfo GetDomainEntityFromDTO(VersionInfoDTO item)
        {
            VersionInfo entity = new VersionInfo();

            entity.Id = item.Id;
            entity.DBVersion = item.DBVersion;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.WindowsVersion = item.WindowsVersion;

            return entity;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Saves by writing a temp file and moving it over. Replaces the target file if it already
        /// exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string results = ToXML();
            // GetTempFileName creates the empty temp file that WriteAllText then fills.
            string fileTemp = Path.GetTempFileName();
            File.WriteAllText(fileTemp, results);
            // The old target is deleted first because File.Move throws when the destination
            // exists. Deleting a target that does not exist is not an error.
            File.Delete(file);
            File.Move(fileTemp, file);
            File.Delete(fileTemp);
        }

        /// <summary>
        /// Converts xml to a VersionInfoDTO object.
        /// </summary>
        public static VersionInfoDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<VersionInfoDTO>(xml);
        }

        public static VersionInfoDTO LoadXMLFromFile(string file)
        {
            return LoadXML(File.ReadAllText(file));
        }
    }
}
