/*
 * Wraps a list of version DTOs and converts whole sets by looping over VersionInfoDTO's
 * single-item mappers, which keeps the input order. The whole collection serializes to one XML
 * document through the shared Serializer, and it can be saved to a file through a temp file or
 * read back from text or a file.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.Collections.Generic;
using System.IO;

namespace TaxDeed.Domain.DTOs
{
    public class VersionInfoDTOs
    {
        public VersionInfoDTOs()
        {
            // Items is created empty here, so a fresh or empty collection iterates and serializes
            // without a null check.
            Items = new List<VersionInfoDTO>();
        }

        public List<VersionInfoDTO> Items { get; set; }

        public static VersionInfoDTOs GetDTOsFromDomainEntities(IEnumerable<VersionInfo> VersionInfos)
        {
            VersionInfoDTOs entity = new VersionInfoDTOs();
            VersionInfoDTO item = null;
            // Each entity becomes a new DTO appended in enumeration order. Empty input gives an
            // empty list, and a null sequence throws.
            foreach (VersionInfo versionInfo in VersionInfos)
            {
                item = VersionInfoDTO.GetDTOFromDomainEntity(versionInfo);
                entity.Items.Add(item);
            }

            return entity;
        }

        public List<VersionInfo> GetDomainEntitiesFromDTOs(VersionInfoDTOs dtos)
        {
            // Builds a new list of new entities, so later changes to the result do not touch
            // dtos.Items. Only the argument is read, not this instance.
            List<VersionInfo> VersionInfos = new List<VersionInfo>();
            VersionInfo versionInfo = null;
            foreach (var item in dtos.Items)
            {
                versionInfo = VersionInfoDTO.GetDomainEntityFromDTO(item);
                VersionInfos.Add(versionInfo);
            }

            return VersionInfos;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Temp file then move, so a crash mid-write leaves the target untouched. Replaces the
        /// target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string results = ToXML();
            string fileTemp = Path.GetTempFileName();
            File.WriteAllText(fileTemp, results);
            File.Delete(file);
            File.Move(fileTemp, file);
            File.Delete(fileTemp);
        }

        /// <summary>
        /// Converts xml to a VersionInfoDTOs object.
        /// </summary>
        public static VersionInfoDTOs LoadXML(string xml)
        {
            // Restores the whole collection, every item included, from one XML text produced by
            // ToXML.
            return Serializer.DeserializeResponse<VersionInfoDTOs>(xml);
        }

        public static VersionInfoDTOs LoadXMLFromFile(string file)
        {
            return LoadXML(File.ReadAllText(file));
        }
    }
}
