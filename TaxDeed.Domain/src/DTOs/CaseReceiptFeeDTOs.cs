/*
 * Converts a sequence of CaseReceiptFee entities into a list wrapper of CaseReceiptFeeDTO items
 * and back, handing each item to CaseReceiptFeeDTO, and moves the wrapper to and from text through
 * the shared Serializer, either in memory or through a file.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
namespace TaxDeed.Domain.DTOs
{
    public class CaseReceiptFeeDTOs
    {
        public CaseReceiptFeeDTOs()
        {
            // Items starts as an empty list, so a wrapper built here or by
            // GetDTOsFromDomainEntities never holds null.
            this.Items = new List<CaseReceiptFeeDTO>();
        }

        public List<CaseReceiptFeeDTO> Items { get; set; }

        /// <summary>
        /// Keeps input order. An empty sequence gives an empty Items list, and a null one throws
        /// when the loop starts.
        /// </summary>
        public static CaseReceiptFeeDTOs GetDTOsFromDomainEntities(IEnumerable<CaseReceiptFee> CaseReceiptFees)
        {
            CaseReceiptFeeDTOs dtos = new CaseReceiptFeeDTOs();
            CaseReceiptFeeDTO dto = null;
            foreach (CaseReceiptFee item in CaseReceiptFees)
            {
                dto = CaseReceiptFeeDTO.GetDTOFromDomainEntity(item);
                dtos.Items.Add(dto);
            }
            return dtos;
        }

        /// <summary>
        /// Reads only the dtos argument, not this instance's Items, so it can be called on any
        /// wrapper.
        /// </summary>
        public List<CaseReceiptFee> GetDomainEntitiesFromDTOs(CaseReceiptFeeDTOs dtos)
        {
            List<CaseReceiptFee> entidades = new List<CaseReceiptFee>();
            CaseReceiptFee entity = null;
            foreach (CaseReceiptFeeDTO item in dtos.Items)
            {
                entity = CaseReceiptFeeDTO.GetDomainEntityFromDTO(item);
                entidades.Add(entity);
            }
            return entidades;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes to a fresh temp file first, then moves it onto the target path. An existing
        /// target file is deleted first.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            string tmpFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmpFile, xml);

            // File.Delete does not throw when the target is missing, so the first save to a new
            // path still works.
            System.IO.File.Delete(file);
            System.IO.File.Move(tmpFile, file);
            System.IO.File.Delete(tmpFile);
        }

        public static CaseReceiptFeeDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<CaseReceiptFeeDTOs>(xml);
        }

        public static CaseReceiptFeeDTOs LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<CaseReceiptFeeDTOs>(System.IO.File.ReadAllText(file));
        }
    }
}
