using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.Collections.Generic;
using System.IO;

namespace TaxDeed.Domain.DTOs
{
    /// <summary>
    /// Wraps a list of UserDTO so the whole set can be serialized to and loaded from XML as one
    /// document.
    /// </summary>
    public class UserDTOs
    {
        public UserDTOs()
        {
            Items = new List<UserDTO>();
        }

        public List<UserDTO> Items { get; set; }

        /// <summary>
        /// Builds one DTO per entity, in the order the source yields them. An empty source gives an
        /// empty Items list, and a null source throws.
        /// </summary>
        public static UserDTOs GetDTOsFromDomainEntities(IEnumerable<User> Users)
        {
            UserDTOs entity = new UserDTOs();
            UserDTO item = null;
            foreach (User user in Users)
            {
                item = UserDTO.GetDTOFromDomainEntity(user);
                entity.Items.Add(item);
            }

            return entity;
        }

        /// <summary>
        /// This is an instance method but it reads only the dtos argument, never this.Items. It
        /// returns a new list with one entity per DTO, in the same order.
        /// </summary>
        public List<User> GetDomainEntitiesFromDTOs(UserDTOs dtos)
        {
            List<User> Users = new List<User>();
            User user = null;
            foreach (var item in dtos.Items)
            {
                user = UserDTO.GetDomainEntityFromDTO(item);
                Users.Add(user);
            }

            return Users;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The XML goes to a temp file first and is then moved into place, so the target path holds
        /// either nothing or the full text. An existing target is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            string results = ToXML();
            string fileTemp = Path.GetTempFileName();
            File.WriteAllText(fileTemp, results);
            File.Delete(file);
            File.Move(fileTemp, file);
            File.Delete(fileTemp);
        }

        /// <summary>
        /// Converts xml to a UserDTOs object.
        /// </summary>
        public static UserDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<UserDTOs>(xml);
        }

        public static UserDTOs LoadXMLFromFile(string file)
        {
            return LoadXML(File.ReadAllText(file));
        }

    }
}
