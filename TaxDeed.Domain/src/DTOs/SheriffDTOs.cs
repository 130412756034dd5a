/*
 * Wraps a list of SheriffDTO objects so that a whole set of Sheriff entities can be converted to
 * DTOs and back, and moved as one XML document. The two mapping methods walk the input in order
 * and pass each element to SheriffDTO's single-item methods, so the output keeps the input order.
 * The XML methods hand this wrapper type to the shared Serializer.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class SheriffDTOs
    {
        public SheriffDTOs()
        {
            // Items starts as an empty list so the mapping loop can Add to it without a null
            // check.
            Items = new List<SheriffDTO>();
        }

        public List<SheriffDTO> Items { get; set; }

        /// <summary>
        /// An empty sequence gives a wrapper with an empty Items list. A null sequence throws as
        /// soon as the foreach starts.
        /// </summary>
        public static SheriffDTOs GetDTOsFromDomainEntities(IEnumerable<Sheriff> Sheriffs)
        {
            SheriffDTOs dtos = new SheriffDTOs();
            SheriffDTO dto = null;
            foreach (var item in Sheriffs)
            {
                dto = SheriffDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }

            return dtos;
        }

        /// <summary>
        /// This reads only the dtos argument and never this instance's Items, so the caller must
        /// pass in the wrapper to convert.
        /// </summary>
        public List<Sheriff> GetDomainEntitiesFromDTOs(SheriffDTOs dtos)
        {
            List<Sheriff> Sheriffs = new List<Sheriff>();
            Sheriff Sheriff = null;

            foreach (var item in dtos.Items)
            {
                Sheriff = SheriffDTO.GetDomainEntityFromDTO(item);
                Sheriffs.Add(Sheriff);
            }

            return Sheriffs;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The XML is first written to a temp file and then moved to the target name. An existing
        /// target is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            String tempFileName = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, xml);
            // The two-argument File.Move throws if the destination exists, so the target is
            // deleted first. File.Delete does not throw for a missing file, so a first save still
            // works.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFileName, file);
            System.IO.File.Delete(tempFileName);
        }

        public static SheriffDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<SheriffDTOs>(xml);
        }

        public static SheriffDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<SheriffDTOs>(System.IO.File.ReadAllText(file));
        }
    }
}
