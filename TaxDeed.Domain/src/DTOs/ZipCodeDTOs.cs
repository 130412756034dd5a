/*
 * Wraps a list of zip code DTOs and converts whole sets by looping over ZipCodeDTO's single-item
 * mappers in input order. The list serializes as one XML document through the shared Serializer,
 * and it can be saved to a file via a temp file or loaded back from text or a file.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.Collections.Generic;
using System.IO;

namespace TaxDeed.Domain.DTOs
{
    public class ZipCodeDTOs
    {
        public ZipCodeDTOs()
        {
            // Items is created empty here, so an unfilled instance can be iterated or serialized
            // without a null check.
            Items = new List<ZipCodeDTO>();
        }

        public List<ZipCodeDTO> Items { get; set; }

        public static ZipCodeDTOs GetDTOsFromDomainEntities(IEnumerable<ZipCode> ZipCodes)
        {
            ZipCodeDTOs entity = new ZipCodeDTOs();
            ZipCodeDTO item = null;
            // Empty input gives an empty Items list. A null sequence throws when foreach asks it
            // for an enumerator.
            foreach (ZipCode zipCode in ZipCodes)
            {
                item = ZipCodeDTO.GetDTOFromDomainEntity(zipCode);
                entity.Items.Add(item);
            }

            return entity;
        }

        /// <summary>
        /// Reads only the argument's Items, not this instance's own list, and returns fresh
        /// entities in the same order.
        /// </summary>
        public List<ZipCode> GetDomainEntitiesFromDTOs(ZipCodeDTOs dtos)
        {
            List<ZipCode> ZipCodes = new List<ZipCode>();
            ZipCode zipCode = null;
            foreach (var item in dtos.Items)
            {
                zipCode = ZipCodeDTO.GetDomainEntityFromDTO(item);
                ZipCodes.Add(zipCode);
            }

            return ZipCodes;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Temp file then move. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string results = ToXML();
            string fileTemp = Path.GetTempFileName();
            File.WriteAllText(fileTemp, results);
            // The target is removed first because File.Move throws if the destination exists.
            File.Delete(file);
            File.Move(fileTemp, file);
            File.Delete(fileTemp);
        }

        /// <summary>
        /// Converts xml to a ZipCodeDTOs object.
        /// </summary>
        public static ZipCodeDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ZipCodeDTOs>(xml);
        }

        public static ZipCodeDTOs LoadXMLFromFile(string file)
        {
            return LoadXML(File.ReadAllText(file));
        }
    }
}
