/*
 * Copies a zip code record between the ZipCode entity and a flat DTO: the code, city, state,
 * county and audit fields, nine properties in each direction. The DTO converts to XML through the
 * shared Serializer, saves to a file by way of a temp file, and loads back from XML text or a
 * file.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.IO;

namespace TaxDeed.Domain.DTOs
{
    public class ZipCodeDTO
    {
        public ZipCodeDTO()
        {
        }

        public long Id { get; set; }

        /// <summary>
        /// Held as a string, so leading zeros survive the round trip, for example "01234" stays
        /// "01234" rather than becoming 1234.
        /// </summary>
        public string ZipCode1 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string County { get; set; }

        public long CreateByUserId { get; set; }

        public System.DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public System.DateTime? ModifyDate { get; set; }

        public static ZipCodeDTO GetDTOFromDomainEntity(ZipCode item)
        {
            // A null item throws NullReferenceException at the first property read, because no
            // check is made.
            ZipCodeDTO dto = new ZipCodeDTO();

            dto.Id = item.Id;
            dto.ZipCode1 = item.ZipCode1;
            dto.City = item.City;
            dto.State = item.State;
            dto.County = item.County;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;

            return dto;
        }

        public static ZipCode GetDomainEntityFromDTO(ZipCodeDTO item)
        {
            // This is the reverse of GetDTOFromDomainEntity with the same nine assignments. A
            // field added to one mapper must be added to the other, or it is lost on conversion.
            ZipCode entity = new ZipCode();

            entity.Id = item.Id;
            entity.ZipCode1 = item.ZipCode1;
            entity.City = item.City;
            entity.State = item.State;
            entity.County = item.County;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;

            return entity;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes via a temp file and a move, so a failed write leaves no partial target. An
        /// existing target is replaced.
        /// </summary>
        public void SaveToXML(string file)
        {
            string results = ToXML();
            // GetTempFileName creates the empty temp file that WriteAllText fills.
            string fileTemp = Path.GetTempFileName();
            File.WriteAllText(fileTemp, results);
            // The old target is deleted first because the two-argument File.Move throws when the
            // destination exists. File.Delete does not fail on a missing path.
            File.Delete(file);
            File.Move(fileTemp, file);
            File.Delete(fileTemp);
        }

        /// <summary>
        /// Converts xml to a ZipCodeDTO object.
        /// </summary>
        public static ZipCodeDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ZipCodeDTO>(xml);
        }

        public static ZipCodeDTO LoadXMLFromFile(string file)
        {
            return LoadXML(File.ReadAllText(file));
        }
    }
}
