/*
 * Batches ReceiptGLDTO objects in Items so a set of GL lines can be mapped to and from entities
 * and written or read as one XML document. Each element is delegated to ReceiptGLDTO's mappers.
 */
namespace TaxDeed.Domain.DTOs
{
    using System.Collections.Generic;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
    using System.IO;

      public class ReceiptGLDTOs
      {
        public ReceiptGLDTOs()

        {

            this.Items = new List<ReceiptGLDTO>();

        }


        public List<ReceiptGLDTO> Items { get; set; }

    
        /// <summary>
        /// Keeps input order; an empty sequence yields an empty Items list, and a null sequence or
        /// a null element throws.
        /// </summary>
        public static ReceiptGLDTOs GetDTOsFromDomainEntities(IEnumerable<ReceiptGL> ReceiptGLs)
        {
            var dtos = new ReceiptGLDTOs();
            ReceiptGLDTO dto = null;

            foreach (var item in ReceiptGLs)
            {
                dto = ReceiptGLDTO.GetDTOFromDomainEntity(item);

                dtos.Items.Add(dto);
            }

            return dtos;
        }

        /// <summary>
        /// Builds a separate list of new entities from dtos.Items in order, without changing the
        /// container passed in.
        /// </summary>
        public List<ReceiptGL> GetDomainEntitiesFromDTOs(ReceiptGLDTOs dtos)
        {
            var ReceiptGLs = new List<ReceiptGL>();
            ReceiptGL entity = null;

            foreach (var item in dtos.Items)
            {
                entity = ReceiptGLDTO.GetDomainEntityFromDTO(item);

                ReceiptGLs.Add(entity);
            }

            return ReceiptGLs;
        }
        
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Temp file then move, so the target only appears fully written. An existing target is
        /// replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            var serializedValue = this.ToXML();

            var tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, serializedValue);
            // File.Move does not overwrite, so any existing target is deleted first; Delete on a
            // path with no file does not throw.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static ReceiptGLDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ReceiptGLDTOs>(xml);
        }

        /// <summary>
        /// File.ReadAllText loads the whole file before parsing and throws FileNotFoundException
        /// for a missing path.
        /// </summary>
        public static ReceiptGLDTOs LoadXMLFromFile(string file)
        {
            var loaadedXml = File.ReadAllText(file);

            return Serializer.DeserializeResponse<ReceiptGLDTOs>(loaadedXml);
        }
      }
        
}
