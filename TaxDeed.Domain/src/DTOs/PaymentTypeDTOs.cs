/*
 * Wraps a list of PaymentTypeDTO so a set of payment types can be converted, serialized and saved
 * as one object. Each conversion loops over its input and passes every element to PaymentTypeDTO's
 * static mappers, producing one output per input in the same order. ToXML, SaveToXML and the load
 * methods use the same Serializer and temp-file path as the single DTO, with this wrapper as the
 * root.
 */
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;
using System.IO;

namespace TaxDeed.Domain.DTOs {

    public class PaymentTypeDTOs {

        /// <summary>
        /// Items starts as an empty list, so GetDTOsFromDomainEntities can add to it directly, and
        /// a new wrapper has zero items rather than a null list.
        /// </summary>
        public PaymentTypeDTOs() {
            Items = new List<PaymentTypeDTO>();
        }

        public List<PaymentTypeDTO> Items { get; set; }

        /// <summary>
        /// An empty sequence gives an empty Items list; a null sequence or element throws.
        /// </summary>
        public static PaymentTypeDTOs GetDTOsFromDomainEntities(IEnumerable<PaymentType> PaymentTypes) {
            PaymentTypeDTOs result = new PaymentTypeDTOs();
            PaymentTypeDTO dtoItem = null;
            foreach (var item in PaymentTypes) {
                dtoItem = PaymentTypeDTO.GetDTOFromDomainEntity(item);
                result.Items.Add(dtoItem);
            }
            return result;
        }
        /// <summary>
        /// Reads only the dtos argument's Items, not this instance's; a null dtos throws.
        /// </summary>
        public List<PaymentType> GetDomainEntitiesFromDTOs(PaymentTypeDTOs dtos) {
            List<PaymentType> result = new List<PaymentType>();
            PaymentType entityItem = null;
            foreach (var item in dtos.Items) {
                entityItem = PaymentTypeDTO.GetDomainEntityFromDTO(item);
                result.Add(entityItem);
            }
            return result;
        }

        public string ToXML() {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Uses the same temp-file-then-move save as the single DTOs. It replaces the target
        /// file if it already exists and leaves the temp file behind on failure.
        /// </summary>
        public void SaveToXML(string file) {
            string xml = ToXML();
            string tempFileName = Path.GetTempFileName();
            File.WriteAllText(tempFileName, xml);
            File.Delete(file);
            File.Move(tempFileName, file);
            File.Delete(tempFileName);
        }

        public static PaymentTypeDTOs LoadXML(string xml) {
            return Serializer.DeserializeResponse<PaymentTypeDTOs>(xml);
        }

        public static PaymentTypeDTOs LoadXMLFromFile(string file) {
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<PaymentTypeDTOs>(xml);
        }

    }

}
