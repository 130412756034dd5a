/*
 * Wraps a list of ClaimStatusDTO objects so a whole set of claim statuses can be converted to and
 * from ClaimStatus entities and stored as one XML document. Both list converters walk their input
 * in order and hand each element to the single-item mappers on ClaimStatusDTO. Output order
 * therefore matches input order, and an empty input gives an empty result. The XML and file
 * methods follow the same steps as those on ClaimStatusDTO but serialize the wrapper type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    [Serializable]
    public class ClaimStatusDTOs
    {
        public ClaimStatusDTOs()
        {
            // Items starts as an empty list so Add in the converters never meets null; the public
            // setter can still replace it.
            Items = new List<ClaimStatusDTO>();
        }
        public List<ClaimStatusDTO> Items { get; set; }

        /// <summary>
        /// A null sequence throws at the foreach, and a null element makes GetDTOFromDomainEntity
        /// throw on its first read.
        /// </summary>
        public static ClaimStatusDTOs GetDTOsFromDomainEntities(IEnumerable<ClaimStatus> ClaimStatuss)
        {
            ClaimStatusDTOs result = new ClaimStatusDTOs();
            ClaimStatusDTO itemDTO = null;
            foreach(ClaimStatus item in ClaimStatuss)
            {
                itemDTO = ClaimStatusDTO.GetDTOFromDomainEntity(item);
                result.Items.Add(itemDTO);
            }
            return result;
        }

        /// <summary>
        /// Reads only the dtos argument; the instance it is called on plays no part, so it may be
        /// called on any ClaimStatusDTOs object. A dtos whose Items is null throws at the foreach.
        /// </summary>
        public List<ClaimStatus> GetDomainEntitiesFromDTOs(ClaimStatusDTOs dtos)
        {
            List<ClaimStatus> result = new List<ClaimStatus>();
            ClaimStatus itemEntity = null;
            foreach(ClaimStatusDTO item in dtos.Items)
            {
                itemEntity = ClaimStatusDTO.GetDomainEntityFromDTO(item);
                result.Add(itemEntity);
            }
            return result;
        }

        public string ToXML()
        {
            string result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .SerializeResponse(this, this.GetType());
            return result;
        }

        /// <summary>
        /// Same temp-then-move write as the single DTO, so an existing target file is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            // Same steps as ClaimStatusDTO.SaveToXML: the existing file is deleted before the move
            // because File.Move will not overwrite.
            string xml = this.ToXML();
            string tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static ClaimStatusDTOs LoadXML(string xml)
        {
            ClaimStatusDTOs result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<ClaimStatusDTOs>(xml);
            return result;
        }

        public static ClaimStatusDTOs LoadXMLFromFile(string file)
        {
            // ReadAllText loads the whole file before deserializing; a missing file throws
            // FileNotFoundException.
            string xml = File.ReadAllText(file);
            ClaimStatusDTOs result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<ClaimStatusDTOs>(xml);
            return result;
        }
    }
}
