/*
 * Wraps a list of check request type DTOs so a batch can be mapped to and from entities and saved
 * to or loaded from one XML document. Each mapping loop delegates per-record work, fee rows
 * included, to CheckRequestTypeDTO.
 */
using System.Collections.Generic;

namespace TaxDeed.Domain.DTOs
{
    public class CheckRequestTypeDTOs
    {
        /// <summary>
        /// Items is never null after construction, so an empty batch serializes and maps as an
        /// empty list.
        /// </summary>
        public CheckRequestTypeDTOs() { 
            this.Items = new List<CheckRequestTypeDTO>();
        }
        public List<CheckRequestTypeDTO> Items { get; set; }

        /// <summary>
        /// Preserves input order: two entities give two DTOs in the same order. A null sequence or
        /// element throws.
        /// </summary>
        public static CheckRequestTypeDTOs GetDTOsFromDomainEntities(IEnumerable<Domain.Entities.CheckRequestType> CheckRequestTypes)
        {
            var dtos = new CheckRequestTypeDTOs();
            TaxDeed.Domain.DTOs.CheckRequestTypeDTO dto = null;
            foreach (var item in CheckRequestTypes)
            {
                dto = CheckRequestTypeDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }
            return dtos;
        }
        /// <summary>
        /// Uses the dtos argument, not this instance's Items, and returns a new list of new
        /// entities.
        /// </summary>
        public List<Domain.Entities.CheckRequestType> GetDomainEntitiesFromDTOs(CheckRequestTypeDTOs dtos)
        {
            var entities = new List<TaxDeed.Domain.Entities.CheckRequestType>();
            TaxDeed.Domain.Entities.CheckRequestType entity = null;
            foreach (var item in dtos.Items)
            {
                entity = CheckRequestTypeDTO.GetDomainEntityFromDTO(item);
                entities.Add(entity);
            }
            return entities;
        }
        public string ToXML()
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Temp-then-move save. Replaces the target file if it already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            var xml = ToXML();

            var tempf = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(tempf, xml);
            // Clears the target so the two-argument File.Move, which rejects an existing
            // destination, can succeed.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempf, file);
            System.IO.File.Delete(tempf);

        }

        public static CheckRequestTypeDTOs LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestTypeDTOs>(xml);
        }

        public static CheckRequestTypeDTOs LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestTypeDTOs>(xml);
        }
    }
}
