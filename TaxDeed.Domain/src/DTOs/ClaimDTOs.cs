/*
 * Wraps a list of claim DTOs so a batch can be mapped to and from entities and written to or read
 * from a single XML document. Each loop delegates per-claim work to ClaimDTO, and output order
 * matches input order.
 */
using System.Collections.Generic;

namespace TaxDeed.Domain.DTOs
{
    public class ClaimDTOs
    {
        /// <summary>
        /// Items is created empty so appends need no null check and an empty batch stays a valid
        /// object.
        /// </summary>
        public ClaimDTOs() { 
            this.Items = new List<ClaimDTO>();
        }
        public List<ClaimDTO> Items { get; set; }

        /// <summary>
        /// One DTO per claim, in enumeration order. A null sequence or element throws.
        /// </summary>
        public static ClaimDTOs GetDTOsFromDomainEntities(IEnumerable<Domain.Entities.Claim> Claims)
        {
            var dtos = new ClaimDTOs();
            TaxDeed.Domain.DTOs.ClaimDTO dto = null;
            foreach (var item in Claims)
            {
                dto = ClaimDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }
            return dtos;
        }
        /// <summary>
        /// Maps the dtos argument, not this instance's Items, into a new list of new entities.
        /// </summary>
        public List<Domain.Entities.Claim> GetDomainEntitiesFromDTOs(ClaimDTOs dtos)
        {
            var entities = new List<TaxDeed.Domain.Entities.Claim>();
            TaxDeed.Domain.Entities.Claim entity = null;
            foreach (var item in dtos.Items)
            {
                entity = ClaimDTO.GetDomainEntityFromDTO(item);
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
            // Removes an existing target first, because File.Move rejects an existing destination.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempf, file);
            System.IO.File.Delete(tempf);

        }

        public static ClaimDTOs LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ClaimDTOs>(xml);
        }

        public static ClaimDTOs LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<ClaimDTOs>(xml);
        }
    }
}
