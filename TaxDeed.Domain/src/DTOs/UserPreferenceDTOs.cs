/*
 * Holds a list of user preference DTOs and converts whole sets between entities and DTOs. It does
 * this by calling UserPreferenceDTO's single-item mappers in a loop, which keeps the input order.
 * The whole list is serialized as one XML document through the shared Serializer, and
 * LoadXMLFromFile reads a file and passes its text to LoadXML.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.Collections.Generic;
using System.IO;

namespace TaxDeed.Domain.DTOs
{
    public class UserPreferenceDTOs
    {
        public UserPreferenceDTOs()
        {
            // Items starts as an empty list, so an instance that was never filled can still be
            // iterated or serialized without a null check.
            Items = new List<UserPreferenceDTO>();
        }

        public List<UserPreferenceDTO> Items { get; set; }

        public static UserPreferenceDTOs GetDTOsFromDomainEntities(IEnumerable<UserPreference> UserPreferences)
        {
            UserPreferenceDTOs entity = new UserPreferenceDTOs();
            UserPreferenceDTO item = null;
            // Empty input gives an empty Items list. A null sequence throws when foreach asks it
            // for an enumerator.
            foreach (UserPreference userPreference in UserPreferences)
            {
                item = UserPreferenceDTO.GetDTOFromDomainEntity(userPreference);
                entity.Items.Add(item);
            }

            return entity;
        }

        /// <summary>
        /// Reads only the argument's Items and never this instance's own list, so the result
        /// depends only on dtos. A null dtos throws.
        /// </summary>
        public List<UserPreference> GetDomainEntitiesFromDTOs(UserPreferenceDTOs dtos)
        {
            List<UserPreference> UserPreferences = new List<UserPreference>();
            UserPreference userPreference = null;
            foreach (var item in dtos.Items)
            {
                userPreference = UserPreferenceDTO.GetDomainEntityFromDTO(item);
                UserPreferences.Add(userPreference);
            }

            return UserPreferences;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Temp file then move, so the target never holds partial text. An existing target file
        /// is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            string results = ToXML();
            string fileTemp = Path.GetTempFileName();
            File.WriteAllText(fileTemp, results);
            // The target is removed first because the two-argument File.Move throws when the
            // destination already exists.
            File.Delete(file);
            File.Move(fileTemp, file);
            File.Delete(fileTemp);
        }

        /// <summary>
        /// Converts xml to a UserPreferenceDTOs object.
        /// </summary>
        public static UserPreferenceDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<UserPreferenceDTOs>(xml);
        }

        public static UserPreferenceDTOs LoadXMLFromFile(string file)
        {
            return LoadXML(File.ReadAllText(file));
        }
    }
}
