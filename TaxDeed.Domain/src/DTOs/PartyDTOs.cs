/*
 * Wraps a list of PartyDTO so a whole set of parties can be converted, serialized and stored as
 * one object. The two conversion methods walk their input and hand each element to the single-item
 * mappers on PartyDTO, keeping input order. ToXML, SaveToXML and the two load methods follow the
 * same Serializer and temp-file path as PartyDTO, with the list wrapper as the root object.
 */
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;
using System.IO;

namespace TaxDeed.Domain.DTOs {

    public class PartyDTOs {

        public PartyDTOs() {
            Items = new List<PartyDTO>();
        }

        public List<PartyDTO> Items { get; set; }

        /// <summary>
        /// One DTO per entity in enumeration order; an empty sequence gives an empty Items list,
        /// while a null sequence or null element throws.
        /// </summary>
        public static PartyDTOs GetDTOsFromDomainEntities(IEnumerable<Party> Partys) {
            PartyDTOs result = new PartyDTOs();
            PartyDTO dtoItem = null;
            foreach (var item in Partys) {
                dtoItem = PartyDTO.GetDTOFromDomainEntity(item);
                result.Items.Add(dtoItem);
            }
            return result;
        }
        /// <summary>
        /// Converts the Items of the dtos argument; the instance this is called on is not read, and
        /// a null dtos or Items throws.
        /// </summary>
        public List<Party> GetDomainEntitiesFromDTOs(PartyDTOs dtos) {
            List<Party> result = new List<Party>();
            Party entityItem = null;
            foreach (var item in dtos.Items) {
                entityItem = PartyDTO.GetDomainEntityFromDTO(item);
                result.Add(entityItem);
            }
            return result;
        }

        public string ToXML() {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Uses the same temp-file-then-move save as PartyDTO.SaveToXML. It replaces the target
        /// file if it already exists.
        /// </summary>
        public void SaveToXML(string file) {
            string xml = ToXML();
            string tempFileName = Path.GetTempFileName();
            File.WriteAllText(tempFileName, xml);
            File.Delete(file);
            File.Move(tempFileName, file);
            File.Delete(tempFileName);
        }

        public static PartyDTOs LoadXML(string xml) {
            return Serializer.DeserializeResponse<PartyDTOs>(xml);
        }

        public static PartyDTOs LoadXMLFromFile(string file) {
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<PartyDTOs>(xml);
        }

    }

}
