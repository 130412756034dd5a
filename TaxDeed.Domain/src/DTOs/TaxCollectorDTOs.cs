/*
 * Collects TaxCollectorDTO items so that a batch of TaxCollector entities can be mapped and
 * serialized as one XML document. GetDTOsFromDomainEntities and GetDomainEntitiesFromDTOs call
 * TaxCollectorDTO's single-item converters in a loop, so element order and count are kept.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class TaxCollectorDTOs
    {
        public TaxCollectorDTOs()
        {
            // Initialized here so that Items is never null on a newly built wrapper.
            Items = new List<TaxCollectorDTO>();
        }

        public List<TaxCollectorDTO> Items { get; set; }

        /// <summary>
        /// Builds a new wrapper on each call. An empty input gives zero items, and a null input
        /// throws when the foreach begins.
        /// </summary>
        public static TaxCollectorDTOs GetDTOsFromDomainEntities(IEnumerable<TaxCollector> TaxCollectors)
        {
            TaxCollectorDTOs dtos = new TaxCollectorDTOs();
            TaxCollectorDTO dto = null;
            foreach (var item in TaxCollectors)
            {
                dto = TaxCollectorDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }

            return dtos;
        }

        /// <summary>
        /// Works on the dtos parameter and not on this instance, so a.GetDomainEntitiesFromDTOs(b)
        /// converts b's items. A null element in b.Items throws inside TaxCollectorDTO's mapping.
        /// </summary>
        public List<TaxCollector> GetDomainEntitiesFromDTOs(TaxCollectorDTOs dtos)
        {
            List<TaxCollector> TaxCollectors = new List<TaxCollector>();
            TaxCollector TaxCollector = null;

            foreach (var item in dtos.Items)
            {
                TaxCollector = TaxCollectorDTO.GetDomainEntityFromDTO(item);
                TaxCollectors.Add(TaxCollector);
            }

            return TaxCollectors;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Replaces the destination if it already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            String tempFileName = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, xml);
            // The target is deleted first because the two-argument File.Move will not overwrite
            // it. If the target does not exist, the delete is a harmless no-op.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFileName, file);
            System.IO.File.Delete(tempFileName);
        }

        public static TaxCollectorDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<TaxCollectorDTOs>(xml);
        }

        public static TaxCollectorDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<TaxCollectorDTOs>(System.IO.File.ReadAllText(file));
        }
    }
}
