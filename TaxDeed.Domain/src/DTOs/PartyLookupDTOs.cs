/*
 * Groups PartyLookupDTO objects in one Items list so a set of lookup records can be converted,
 * serialized and saved together. Conversion in either direction loops over the input and delegates
 * each element to PartyLookupDTO's static mappers, producing one output per input in the same
 * order. Serialization, temp-file saving and loading work as in PartyLookupDTO, with this wrapper
 * as the root.
 */
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;
using System.IO;

namespace TaxDeed.Domain.DTOs {

    public class PartyLookupDTOs {

        /// <summary>
        /// Starting Items as an empty list lets GetDTOsFromDomainEntities add to it directly, and a
        /// new wrapper has zero items rather than a null list.
        /// </summary>
        public PartyLookupDTOs() {
            Items = new List<PartyLookupDTO>();
        }

        public List<PartyLookupDTO> Items { get; set; }

        /// <summary>
        /// An empty sequence gives an empty Items list; a null sequence or element throws before
        /// anything is returned.
        /// </summary>
        public static PartyLookupDTOs GetDTOsFromDomainEntities(IEnumerable<PartyLookup> PartyLookups) {
            PartyLookupDTOs result = new PartyLookupDTOs();
            PartyLookupDTO dtoItem = null;
            foreach (var item in PartyLookups) {
                dtoItem = PartyLookupDTO.GetDTOFromDomainEntity(item);
                result.Items.Add(dtoItem);
            }
            return result;
        }
        /// <summary>
        /// Works only from the dtos argument; this instance's own Items are not consulted.
        /// </summary>
        public List<PartyLookup> GetDomainEntitiesFromDTOs(PartyLookupDTOs dtos) {
            List<PartyLookup> result = new List<PartyLookup>();
            PartyLookup entityItem = null;
            foreach (var item in dtos.Items) {
                entityItem = PartyLookupDTO.GetDomainEntityFromDTO(item);
                result.Add(entityItem);
            }
            return result;
        }

        public string ToXML() {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Uses the same temp-file-then-move save as the single DTOs. An existing target file is
        /// replaced.
        /// </summary>
        public void SaveToXML(string file) {
            string xml = ToXML();
            string tempFileName = Path.GetTempFileName();
            File.WriteAllText(tempFileName, xml);
            File.Delete(file);
            File.Move(tempFileName, file);
            File.Delete(tempFileName);
        }

        public static PartyLookupDTOs LoadXML(string xml) {
            return Serializer.DeserializeResponse<PartyLookupDTOs>(xml);
        }

        public static PartyLookupDTOs LoadXMLFromFile(string file) {
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<PartyLookupDTOs>(xml);
        }

    }

}
