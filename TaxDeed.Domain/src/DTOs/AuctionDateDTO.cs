/*
 * Maps an auction's sale date and four advertising dates between
 * TaxDeed.Domain.Entities.AuctionDate and an XML-serializable DTO, copying ten properties one to
 * one in each direction. The DTO also writes itself to XML text or a file and can be rebuilt from
 * either, using the shared Serializer.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO;

using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
    public class AuctionDateDTO
    {
        public AuctionDateDTO() { }

        public long Id { get; set; }
        /// <summary>
        /// All five schedule dates are nullable, so unset dates stay null through both mappings
        /// instead of becoming DateTime.MinValue.
        /// </summary>
        public Nullable<DateTime> AuctionSaleDate { get; set; }
        public Nullable<DateTime> AdvertisingDate1 { get; set; }
        public Nullable<DateTime> AdvertisingDate2 { get; set; }
        public Nullable<DateTime> AdvertisingDate3 { get; set; }
        public Nullable<DateTime> AdvertisingDate4 { get; set; }
        /// <summary>
        /// CreateByUserId and CreateDate are value types and default to 0 and DateTime.MinValue
        /// when unset.
        /// </summary>
        public long CreateByUserId { get; set; }
        public DateTime CreateDate { get; set; }
        public Nullable<long> ModifyByUserId { get; set; }
        public Nullable<DateTime> ModifyDate { get; set; }

        /// <summary>
        /// Copies the ten values into a new DTO; a null entity throws NullReferenceException.
        /// </summary>
        public static AuctionDateDTO GetDTOFromDomainEntity(TaxDeed.Domain.Entities.AuctionDate item)
        {
            AuctionDateDTO result = new AuctionDateDTO();
            result.Id = item.Id;
            result.AuctionSaleDate = item.AuctionSaleDate;
            result.AdvertisingDate1 = item.AdvertisingDate1;
            result.AdvertisingDate2 = item.AdvertisingDate2;
            result.AdvertisingDate3 = item.AdvertisingDate3;
            result.AdvertisingDate4 = item.AdvertisingDate4;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            return result;
        }

        /// <summary>
        /// Builds a new entity with the same ten values, Id included, without lookup or validation.
        /// The dates are not checked against each other.
        /// </summary>
        public static TaxDeed.Domain.Entities.AuctionDate GetDomainEntityFromDTO(AuctionDateDTO item)
        {
            TaxDeed.Domain.Entities.AuctionDate result = new TaxDeed.Domain.Entities.AuctionDate();
            result.Id = item.Id;
            result.AuctionSaleDate = item.AuctionSaleDate;
            result.AdvertisingDate1 = item.AdvertisingDate1;
            result.AdvertisingDate2 = item.AdvertisingDate2;
            result.AdvertisingDate3 = item.AdvertisingDate3;
            result.AdvertisingDate4 = item.AdvertisingDate4;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            return result;
        }

        public string ToXML()
        {
            // Serializes with the runtime type of this instance.
            return Serializer.SerializeResponse(this, GetType());
        }

        /// <summary>
        /// Writes to a temp file, then moves it into place. An existing target is replaced, and the
        /// delete after the move finds nothing to remove.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            // Clearing the target first lets File.Move succeed when an earlier save exists.
            // Deleting a missing file does not throw.
            System.IO.File.Delete(file);
            System.IO.File.Move(filename, file);
            System.IO.File.Delete(filename);
        }

        public static AuctionDateDTO LoadXML(string xml)
        {
            // Parses ToXML output back into a new DTO.
            return Serializer.DeserializeResponse<AuctionDateDTO>(xml);
        }

        public static AuctionDateDTO LoadXMLFromFile(string file)
        {
            // A missing file throws from File.ReadAllText before parsing.
            return Serializer.DeserializeResponse<AuctionDateDTO>(File.ReadAllText(file));
        }
    }
}
