/*
 * Wraps a list of ReceiptDTO objects so a batch of receipts can be mapped to and from entities and
 * serialized as one XML document. Each element goes through ReceiptDTO's own mappers, which also
 * handle its GL lines and payments.
 */
namespace TaxDeed.Domain.DTOs
{
    using System.Collections.Generic;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
    using System.IO;

      public class ReceiptDTOs
      {
        public ReceiptDTOs()

        {

            this.Items = new List<ReceiptDTO>();

        }


        public List<ReceiptDTO> Items { get; set; }

    
        /// <summary>
        /// Keeps the enumeration order of Receipts; an empty sequence gives a container with an
        /// empty Items list, while a null sequence or a null element throws.
        /// </summary>
        public static ReceiptDTOs GetDTOsFromDomainEntities(IEnumerable<Receipt> Receipts)
        {
            var dtos = new ReceiptDTOs();
            ReceiptDTO dto = null;

            foreach (var item in Receipts)
            {
                dto = ReceiptDTO.GetDTOFromDomainEntity(item);

                dtos.Items.Add(dto);
            }

            return dtos;
        }

        /// <summary>
        /// Returns a new list with one new entity per DTO in dtos.Items, in the same order; the
        /// passed container is only read.
        /// </summary>
        public List<Receipt> GetDomainEntitiesFromDTOs(ReceiptDTOs dtos)
        {
            var Receipts = new List<Receipt>();
            Receipt entity = null;

            foreach (var item in dtos.Items)
            {
                entity = ReceiptDTO.GetDomainEntityFromDTO(item);

                Receipts.Add(entity);
            }

            return Receipts;
        }
        
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Same temp-file-then-move write as the single receipt. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            var serializedValue = this.ToXML();

            var tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, serializedValue);
            // File.Move throws IOException when the destination exists, so the target is deleted
            // first; deleting a path with no file is not an error.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static ReceiptDTOs LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ReceiptDTOs>(xml);
        }

        public static ReceiptDTOs LoadXMLFromFile(string file)
        {
            var loaadedXml = File.ReadAllText(file);

            return Serializer.DeserializeResponse<ReceiptDTOs>(loaadedXml);
        }
      }
        
}
