/*
 * Wraps a list of check request queue DTOs so a batch can be mapped to and from domain entities
 * and round-tripped through XML as one document. Each mapping loop hands the per-record work,
 * including approval rows, to CheckRequestQueueDTO. The file methods follow the same serialize,
 * temp-write and move steps as the single record.
 */
using System.Collections.Generic;

namespace TaxDeed.Domain.DTOs
{
    public class CheckRequestQueueDTOs
    {
        /// <summary>
        /// Items starts empty, so GetDTOsFromDomainEntities can append at once, and an empty input
        /// gives an empty, non-null list.
        /// </summary>
        public CheckRequestQueueDTOs() { 
            this.Items = new List<CheckRequestQueueDTO>();
        }
        public List<CheckRequestQueueDTO> Items { get; set; }

        /// <summary>
        /// Output order follows input enumeration: three entities give three DTOs, each with its
        /// own approval copies. A null sequence or a null element throws.
        /// </summary>
        public static CheckRequestQueueDTOs GetDTOsFromDomainEntities(IEnumerable<Domain.Entities.CheckRequestQueue> CheckRequestQueues)
        {
            var dtos = new CheckRequestQueueDTOs();
            TaxDeed.Domain.DTOs.CheckRequestQueueDTO dto = null;
            foreach (var item in CheckRequestQueues)
            {
                dto = CheckRequestQueueDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }
            return dtos;
        }
        /// <summary>
        /// Reads only the dtos argument, not this instance's Items, and returns a new list that is
        /// empty when dtos.Items is empty.
        /// </summary>
        public List<Domain.Entities.CheckRequestQueue> GetDomainEntitiesFromDTOs(CheckRequestQueueDTOs dtos)
        {
            var entities = new List<TaxDeed.Domain.Entities.CheckRequestQueue>();
            TaxDeed.Domain.Entities.CheckRequestQueue entity = null;
            foreach (var item in dtos.Items)
            {
                entity = CheckRequestQueueDTO.GetDomainEntityFromDTO(item);
                entities.Add(entity);
            }
            return entities;
        }
        public string ToXML()
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Same temp-then-move save as the single record: it replaces the target file if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            var xml = ToXML();

            var tempf = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(tempf, xml);
            // Removes an existing target so the following move does not fail on an existing
            // destination.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempf, file);
            System.IO.File.Delete(tempf);

        }

        public static CheckRequestQueueDTOs LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestQueueDTOs>(xml);
        }

        public static CheckRequestQueueDTOs LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<CheckRequestQueueDTOs>(xml);
        }
    }
}
