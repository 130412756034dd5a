/*
 * Wraps a list of CloseOutDTO objects so a set of closeouts can move between CloseOut entities and
 * a single XML document. The converters walk their input in order and delegate each element to the
 * single-item mappers on CloseOutDTO, so order is kept and an empty input gives an empty result.
 * The XML and file methods repeat CloseOutDTO's pattern for the wrapper type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    [Serializable]
    public class CloseOutDTOs
    {
        public CloseOutDTOs()
        {
            // An empty list from the start lets the converters Add at once; the public setter can
            // replace it.
            Items = new List<CloseOutDTO>();
        }
        public List<CloseOutDTO> Items { get; set; }

        /// <summary>
        /// A null sequence throws at the foreach; a null element throws inside
        /// CloseOutDTO.GetDTOFromDomainEntity.
        /// </summary>
        public static CloseOutDTOs GetDTOsFromDomainEntities(IEnumerable<CloseOut> CloseOuts)
        {
            CloseOutDTOs result = new CloseOutDTOs();
            CloseOutDTO itemDTO = null;
            foreach(CloseOut item in CloseOuts)
            {
                itemDTO = CloseOutDTO.GetDTOFromDomainEntity(item);
                result.Items.Add(itemDTO);
            }
            return result;
        }

        /// <summary>
        /// Only the dtos argument is read, not this instance's Items, so the method may be called
        /// on any CloseOutDTOs object.
        /// </summary>
        public List<CloseOut> GetDomainEntitiesFromDTOs(CloseOutDTOs dtos)
        {
            List<CloseOut> result = new List<CloseOut>();
            CloseOut itemEntity = null;
            foreach(CloseOutDTO item in dtos.Items)
            {
                itemEntity = CloseOutDTO.GetDomainEntityFromDTO(item);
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
        /// Writes through a temp file and a move. An existing target file is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            string tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // The file is deleted before the move because File.Move will not overwrite an existing
            // target.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static CloseOutDTOs LoadXML(string xml)
        {
            CloseOutDTOs result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<CloseOutDTOs>(xml);
            return result;
        }

        public static CloseOutDTOs LoadXMLFromFile(string file)
        {
            string xml = File.ReadAllText(file);
            CloseOutDTOs result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<CloseOutDTOs>(xml);
            return result;
        }
    }
}
