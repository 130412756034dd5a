/*
 * Holds a list of StatusDTO items so that a set of Status entities can be mapped and serialized as
 * one XML document. GetDTOsFromDomainEntities and GetDomainEntitiesFromDTOs delegate each element
 * to StatusDTO's per-item methods and preserve the order. ToXML, SaveToXML and both loaders work
 * on the wrapper as a whole.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class StatusDTOs
    {
        public StatusDTOs()
        {
            // Starts empty, never null, so Add calls in the mapping loop and callers reading Count
            // work at once.
            Items = new List<StatusDTO>();
        }

        public List<StatusDTO> Items { get; set; }

        /// <summary>
        /// For example, three Status entities give a wrapper with three items in the same order. No
        /// input gives an empty list, and a null argument throws.
        /// </summary>
        public static StatusDTOs GetDTOsFromDomainEntities(IEnumerable<Status> Statuss)
        {
            StatusDTOs dtos = new StatusDTOs();
            StatusDTO dto = null;
            foreach (var item in Statuss)
            {
                dto = StatusDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }

            return dtos;
        }

        /// <summary>
        /// Converts the passed-in wrapper, not this one. Calling a.GetDomainEntitiesFromDTOs(b)
        /// returns b's items as entities.
        /// </summary>
        public List<Status> GetDomainEntitiesFromDTOs(StatusDTOs dtos)
        {
            List<Status> Statuss = new List<Status>();
            Status Status = null;

            foreach (var item in dtos.Items)
            {
                Status = StatusDTO.GetDomainEntityFromDTO(item);
                Statuss.Add(Status);
            }

            return Statuss;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The temp file is moved onto the target path, replacing any file already there.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            String tempFileName = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, xml);
            // The existing target is removed because the two-argument File.Move refuses to
            // overwrite. Deleting a path that does not exist raises no error.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFileName, file);
            System.IO.File.Delete(tempFileName);
        }

        public static StatusDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<StatusDTOs>(xml);
        }

        public static StatusDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<StatusDTOs>(System.IO.File.ReadAllText(file));
        }
    }
}
