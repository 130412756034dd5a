/*
 * Holds a list of PartyTypeDTO so a set of party types can be converted, serialized and stored as
 * one object. Both conversion methods delegate element by element to PartyTypeDTO's static mappers
 * and keep input order. Saving and loading follow the same Serializer and temp-file path as the
 * single DTO, with this wrapper as the root.
 */
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;
using System.IO;

namespace TaxDeed.Domain.DTOs {

    public class PartyTypeDTOs {

        public PartyTypeDTOs() {
            Items = new List<PartyTypeDTO>();
        }

        public List<PartyTypeDTO> Items { get; set; }

        /// <summary>
        /// One DTO per entity in enumeration order; an empty input yields an empty Items list, and
        /// a null element throws.
        /// </summary>
        public static PartyTypeDTOs GetDTOsFromDomainEntities(IEnumerable<PartyType> PartyTypes) {
            PartyTypeDTOs result = new PartyTypeDTOs();
            PartyTypeDTO dtoItem = null;
            foreach (var item in PartyTypes) {
                dtoItem = PartyTypeDTO.GetDTOFromDomainEntity(item);
                result.Items.Add(dtoItem);
            }
            return result;
        }
        /// <summary>
        /// Converts the dtos argument's Items; the instance it is called on is not read, and a null
        /// dtos throws.
        /// </summary>
        public List<PartyType> GetDomainEntitiesFromDTOs(PartyTypeDTOs dtos) {
            List<PartyType> result = new List<PartyType>();
            PartyType entityItem = null;
            foreach (var item in dtos.Items) {
                entityItem = PartyTypeDTO.GetDomainEntityFromDTO(item);
                result.Add(entityItem);
            }
            return result;
        }

        public string ToXML() {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Uses the same temp-file-then-move save. An existing target file is replaced.
        /// </summary>
        public void SaveToXML(string file) {
            string xml = ToXML();
            string tempFileName = Path.GetTempFileName();
            File.WriteAllText(tempFileName, xml);
            File.Delete(file);
            File.Move(tempFileName, file);
            File.Delete(tempFileName);
        }

        public static PartyTypeDTOs LoadXML(string xml) {
            return Serializer.DeserializeResponse<PartyTypeDTOs>(xml);
        }

        public static PartyTypeDTOs LoadXMLFromFile(string file) {
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<PartyTypeDTOs>(xml);
        }

    }

}
