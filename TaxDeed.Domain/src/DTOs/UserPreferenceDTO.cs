/*
 * Copies a user preference record between the UserPreference entity and a flat DTO, one property
 * at a time in each direction, and moves the DTO to and from XML through the shared Serializer.
 * The two mapping methods mirror each other, so a round trip returns the same nine values.
 * SaveToXML builds its text with ToXML, and LoadXMLFromFile reads the whole file and passes the
 * text to LoadXML.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.IO;

namespace TaxDeed.Domain.DTOs
{
    public class UserPreferenceDTO
    {
        public UserPreferenceDTO()
        {
        }

        public long Id { get; set; }

        public long UserId { get; set; }

        public string SettingKey { get; set; }

        public string SettingValue { get; set; }

        public string Category { get; set; }

        public long CreateByUserId { get; set; }

        public System.DateTime CreateDate { get; set; }

        /// <summary>
        /// Null until a change is recorded, and both mapping methods copy the nullable value
        /// through unchanged, null included.
        /// </summary>
        public long? ModifyByUserId { get; set; }

        public System.DateTime? ModifyDate { get; set; }

        public static UserPreferenceDTO GetDTOFromDomainEntity(UserPreference item)
        {
            // The item is not checked, so a null item throws NullReferenceException at the first
            // property read.
            UserPreferenceDTO dto = new UserPreferenceDTO();

            dto.Id = item.Id;
            dto.UserId = item.UserId;
            dto.SettingKey = item.SettingKey;
            dto.SettingValue = item.SettingValue;
            dto.Category = item.Category;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;

            return dto;
        }

        public static UserPreference GetDomainEntityFromDTO(UserPreferenceDTO item)
        {
            UserPreference entity = new UserPreference();

            entity.Id = item.Id;
            entity.UserId = item.UserId;
            entity.SettingKey = item.SettingKey;
            entity.SettingValue = item.SettingValue;
            entity.Category = item.Category;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;

            return entity;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes through a temp file and then moves it, so a failed write never leaves a
        /// half-written target. Replaces the target if it already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            // Path.GetTempFileName creates an empty file under a unique name, which WriteAllText
            // then overwrites with the XML.
            string results = ToXML();
            string fileTemp = Path.GetTempFileName();
            File.WriteAllText(fileTemp, results);
            // The two-argument File.Move throws if the destination exists, so the old target is
            // deleted first. File.Delete does nothing when the path is missing, so the first save
            // to a new path also works.
            File.Delete(file);
            File.Move(fileTemp, file);
            File.Delete(fileTemp);
        }

        /// <summary>
        /// Converts xml to a UserPreferenceDTO object.
        /// </summary>
        public static UserPreferenceDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<UserPreferenceDTO>(xml);
        }

        public static UserPreferenceDTO LoadXMLFromFile(string file)
        {
            return LoadXML(File.ReadAllText(file));
        }
    }
}
