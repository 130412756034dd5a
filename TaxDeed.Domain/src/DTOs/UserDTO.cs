/*
 * Carries one User record as a DTO together with its preference entries, which are held as
 * UserPreferenceDTO objects. GetDTOFromDomainEntity copies the scalar fields and then builds one
 * preference DTO per entity preference. GetDomainEntityFromDTO does the reverse, creating a new
 * User and appending new UserPreference objects to its collection. The XML methods serialize the
 * whole DTO, preferences included, through the shared Serializer.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class UserDTO
    {
        public UserDTO()
        {
            // The preference list is created here because both mapping directions and
            // deserialization add to it. Without it, the first Add would throw.
            UserPreferences = new List<UserPreferenceDTO>();
        }

        public long Id { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// PasswordHash is copied as an opaque string in both directions. Nothing here hashes or
        /// compares it.
        /// </summary>
        public string PasswordHash { get; set; }

        public string FullName { get; set; }

        public long? AgentId { get; set; }

        public bool? Active { get; set; }

        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// Arrays are reference types, so both mapping methods share the same Signature array
        /// between the entity and the DTO. A change to its bytes on one side shows on the other.
        /// </summary>
        public byte[] Signature { get; set; }

        public bool? ReadOnly { get; set; }

        public List<UserPreferenceDTO> UserPreferences { get; set; }

        /// <summary>
        /// Scalars are copied first, then each preference. A null item.UserPreferences throws in
        /// the foreach.
        /// </summary>
        public static UserDTO GetDTOFromDomainEntity(User item)
        {
            UserDTO dto = new UserDTO();
            dto.Id = item.Id;
            dto.UserName = item.UserName;
            dto.PasswordHash = item.PasswordHash;
            dto.FullName = item.FullName;
            dto.AgentId = item.AgentId;
            dto.Active = item.Active;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.Signature = item.Signature;
            dto.ReadOnly = item.ReadOnly;
            UserPreferenceDTO uPreference;
            foreach (UserPreference u in item.UserPreferences)
            {
                 // The preference fields are copied inline here rather than through a
                 // UserPreferenceDTO mapping method. A property added to the preference types must
                 // also be added here and in the reverse loop.
                 uPreference = new UserPreferenceDTO();
                uPreference.Id = u.Id;
                uPreference.UserId = u.UserId;
                uPreference.SettingKey = u.SettingKey;
                uPreference.SettingValue = u.SettingValue;
                uPreference.Category = u.Category;
                uPreference.CreateByUserId = u.CreateByUserId;
                uPreference.CreateDate = u.CreateDate;
                uPreference.ModifyByUserId = u.ModifyByUserId;
                uPreference.ModifyDate = u.ModifyDate;
                // Preferences are appended in source order, so two entries give list positions 0
                // and 1. Duplicate setting keys are kept, not merged.
                dto.UserPreferences.Add(uPreference);
            }
            return dto;
        }

        /// <summary>
        /// Returns a new User built from the DTO. If UserPreferences on the DTO has been set to
        /// null, the loop throws.
        /// </summary>
        public static User GetDomainEntityFromDTO(UserDTO item)
        {
            User entity = new User();
            entity.Id = item.Id;
            entity.UserName = item.UserName;
            entity.PasswordHash = item.PasswordHash;
            entity.FullName = item.FullName;
            entity.AgentId = item.AgentId;
            entity.Active = item.Active;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.Signature = item.Signature;
            entity.ReadOnly = item.ReadOnly;
            UserPreference uPreference;
            foreach (UserPreferenceDTO u in item.UserPreferences)
            {
                uPreference = new UserPreference();
                uPreference.Id = u.Id;
                uPreference.UserId = u.UserId;
                uPreference.SettingKey = u.SettingKey;
                uPreference.SettingValue = u.SettingValue;
                uPreference.Category = u.Category;
                uPreference.CreateByUserId = u.CreateByUserId;
                uPreference.CreateDate = u.CreateDate;
                uPreference.ModifyByUserId = u.ModifyByUserId;
                uPreference.ModifyDate = u.ModifyDate;
                // New preferences are added to whatever collection the new User exposes, after any
                // entries it already holds.
                entity.UserPreferences.Add(uPreference);
            }
            return entity;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Temp file then move. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            String tempFileName = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, xml);
            // The destination is removed first because the two-argument File.Move throws when it
            // exists. Deleting a missing file is silent.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFileName, file);
            System.IO.File.Delete(tempFileName);
        }

        public static UserDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<UserDTO>(xml);
        }

        public static UserDTO LoadXMLFromFile(string file)
        {
            // Reads the whole file as text and deserializes it the same way as in LoadXML.
            return Serializer.DeserializeResponse<UserDTO>(System.IO.File.ReadAllText(file));
        }
    }
}
