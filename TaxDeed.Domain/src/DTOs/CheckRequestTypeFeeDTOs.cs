/*
 * Wraps a list of check request type fee DTOs for batch mapping to and from entities and for XML
 * round trips as one document. Per-item work goes to CheckRequestTypeFeeDTO's mapping methods, and
 * saving uses the same serialize, temp-write and move sequence as the other records.
 */
using System.Collections.Generic;

namespace TaxDeed.Domain.DTOs
{
    public class CheckRequestTypeFeeDTOs
    {
        /// <summary>
        /// Starting Items as an empty list means a batch with no fees is still a valid, enumerable
        /// object.
        /// </summary>
        public CheckRequestTypeFeeDTOs() { 
            this.Items = new List<CheckRequestTypeFeeDTO>();
        }
        public List<CheckRequestTypeFeeDTO> Items { get; set; }

        /// <summary>
        /// Keeps input order, one DTO per entity. A null sequence or a null element throws.
        /// </summary>
        public static CheckRequestTypeFeeDTOs GetDTOsFromDomainEntities(IEnumerable<Domain.Entities.CheckRequestTypeFee> CheckRequestTypeFees)
        {
            var dtos = new CheckRequestTypeFeeDTOs();
            TaxDeed.Domain.DTOs.CheckRequestTypeFeeDTO dto = null;
            foreach (var item in CheckRequestTypeFees)
            {
                dto = CheckRequestTypeFeeDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }
            return dtos;
        }
        /// <summary>
        /// Works on the dtos argument only and ignores this instance's Items. An empty input gives
        /// an empty list.
        /// </summary>
        public List<Domain.Entities.CheckRequestTypeFee> GetDomainEntitiesFromDTOs(CheckRequestTypeFeeDTOs dtos)
        {
            var entities = new List<TaxDeed.Domain.Entities.CheckRequestTypeFee>();
            TaxDeed.Domain.Entities.CheckRequestTypeFee entity = null;
            foreach (var item in dtos.Items)
            {
                entity = CheckRequestTypeFeeDTO.GetDomainEntityFromDTO(item);
                entities.Add(entity);
            }
            return entities;
        }
        public string ToXML()
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Same temp-file save as the other records: it replaces the target file if it is already
        /// present.
        /// </summary>
        public void SaveToXML(string file)
        {
            var xml = ToXML();

            var tempf = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(tempf, xml);
            // Deletes any existing target so the following move into that path does not throw.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempf, file);
            System.IO.File.Delete(tempf);

        }

        public static CheckRequestTypeFeeDTOs LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestTypeFeeDTOs>(xml);
        }

        public static CheckRequestTypeFeeDTOs LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestTypeFeeDTOs>(xml);
        }
    }
}
