/*
 * Carries one TaxCollector record as a flat DTO. It holds parcel and certificate identifiers, the
 * dates, seven numbered amount lines, flags, the property address and legal text, the audit fields
 * and two further amounts. GetDTOFromDomainEntity and GetDomainEntityFromDTO each create a new
 * object and copy all thirty properties one to one, with no arithmetic and no checks. The XML
 * methods serialize the DTO through the shared Serializer or rebuild it from a string or a file.
 * Any new property must be added to both mapping methods, or it will be lost on one leg of a round
 * trip.
 */
using System;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    public class TaxCollectorDTO
    {
        public TaxCollectorDTO()
        {
        }

        public long Id { get; set; }

        /// <summary>
        /// TaxCollectorNumber, TaxCertificateNumber and ParcelID are strings, so leading zeros and
        /// non-digit characters pass through untouched.
        /// </summary>
        public string TaxCollectorNumber { get; set; }

        public string TaxCertificateNumber { get; set; }

        public string ParcelID { get; set; }

        public DateTime? IssuedDate { get; set; }

        public DateTime? ApplicationDate { get; set; }

        public DateTime? CertificationDate { get; set; }

        /// <summary>
        /// Line1 to Line7 are nullable decimals, so null and 0 stay distinct. Nothing here adds
        /// them up or relates them to the other amounts.
        /// </summary>
        public decimal? Line1 { get; set; }

        public decimal? Line2 { get; set; }

        public decimal? Line3 { get; set; }

        public decimal? Line4 { get; set; }

        public decimal? Line5 { get; set; }

        public decimal? Line6 { get; set; }

        public decimal? Line7 { get; set; }

        /// <summary>
        /// AssessedValue, OutstandingTaxes and RedemptionFee are stored values copied as they are.
        /// None of them is computed from the lines in this type.
        /// </summary>
        public decimal? AssessedValue { get; set; }

        /// <summary>
        /// Homestead, CountyHeld and VacantProperty are nullable, so an unknown flag stays null and
        /// does not turn into false.
        /// </summary>
        public bool? Homestead { get; set; }

        public bool? CountyHeld { get; set; }

        public bool? VacantProperty { get; set; }

        /// <summary>
        /// The address parts are kept separate and are never joined or checked here.
        /// </summary>
        public string PropertyAddress1 { get; set; }

        public string PropertyAddress2 { get; set; }

        public string PropertyCity { get; set; }

        public string PropertyState { get; set; }

        public string PropertyZip { get; set; }

        public string FullLegal { get; set; }

        /// <summary>
        /// The create audit fields are not nullable. A new DTO holds 0 and DateTime.MinValue until
        /// they are set, while the modify fields start null.
        /// </summary>
        public long CreateByUserId { get; set; }

        public DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public DateTime? ModifyDate { get; set; }

        public decimal? OutstandingTaxes { get; set; }

        public decimal? RedemptionFee { get; set; }

        /// <summary>
        /// For example, an entity with Line1 = 100.50 and Line2 = null gives a DTO with Line1 =
        /// 100.50 and Line2 = null. Decimals keep their exact value and scale. A null item throws
        /// on the first read.
        /// </summary>
        public static TaxCollectorDTO GetDTOFromDomainEntity(TaxCollector item)
        {
            TaxCollectorDTO dto = new TaxCollectorDTO();
            dto.Id = item.Id;
            dto.TaxCollectorNumber = item.TaxCollectorNumber;
            dto.TaxCertificateNumber = item.TaxCertificateNumber;
            dto.ParcelID = item.ParcelID;
            dto.IssuedDate = item.IssuedDate;
            dto.ApplicationDate = item.ApplicationDate;
            dto.CertificationDate = item.CertificationDate;
            dto.Line1 = item.Line1;
            dto.Line2 = item.Line2;
            dto.Line3 = item.Line3;
            dto.Line4 = item.Line4;
            dto.Line5 = item.Line5;
            dto.Line6 = item.Line6;
            dto.Line7 = item.Line7;
            dto.AssessedValue = item.AssessedValue;
            dto.Homestead = item.Homestead;
            dto.CountyHeld = item.CountyHeld;
            dto.VacantProperty = item.VacantProperty;
            dto.PropertyAddress1 = item.PropertyAddress1;
            dto.PropertyAddress2 = item.PropertyAddress2;
            dto.PropertyCity = item.PropertyCity;
            dto.PropertyState = item.PropertyState;
            dto.PropertyZip = item.PropertyZip;
            dto.FullLegal = item.FullLegal;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.OutstandingTaxes = item.OutstandingTaxes;
            dto.RedemptionFee = item.RedemptionFee;
            return dto;
        }

        /// <summary>
        /// Returns a new entity and leaves the DTO unchanged. Id is copied directly, so the DTO
        /// decides which record the entity represents.
        /// </summary>
        public static TaxCollector GetDomainEntityFromDTO(TaxCollectorDTO item)
        {
            TaxCollector entity = new TaxCollector();
            entity.Id = item.Id;
            entity.TaxCollectorNumber = item.TaxCollectorNumber;
            entity.TaxCertificateNumber = item.TaxCertificateNumber;
            entity.ParcelID = item.ParcelID;
            entity.IssuedDate = item.IssuedDate;
            entity.ApplicationDate = item.ApplicationDate;
            entity.CertificationDate = item.CertificationDate;
            entity.Line1 = item.Line1;
            entity.Line2 = item.Line2;
            entity.Line3 = item.Line3;
            entity.Line4 = item.Line4;
            entity.Line5 = item.Line5;
            entity.Line6 = item.Line6;
            entity.Line7 = item.Line7;
            entity.AssessedValue = item.AssessedValue;
            entity.Homestead = item.Homestead;
            entity.CountyHeld = item.CountyHeld;
            entity.VacantProperty = item.VacantProperty;
            entity.PropertyAddress1 = item.PropertyAddress1;
            entity.PropertyAddress2 = item.PropertyAddress2;
            entity.PropertyCity = item.PropertyCity;
            entity.PropertyState = item.PropertyState;
            entity.PropertyZip = item.PropertyZip;
            entity.FullLegal = item.FullLegal;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.OutstandingTaxes = item.OutstandingTaxes;
            entity.RedemptionFee = item.RedemptionFee;
            return entity;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Written to a temp file first and then moved into place. Replaces the target file if it
        /// already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();

            String tempFileName = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFileName, xml);
            // The two-argument File.Move throws if the destination exists, so the target is
            // deleted before the move. File.Delete on a path that does not exist does not throw.
            System.IO.File.Delete(file);
            System.IO.File.Move(tempFileName, file);
            System.IO.File.Delete(tempFileName);
        }

        public static TaxCollectorDTO LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<TaxCollectorDTO>(xml);
        }

        public static TaxCollectorDTO LoadXMLFromFile(string file)
        {
            // The file is read as a single string and then deserialized the same way as in
            // LoadXML.
            return Serializer.DeserializeResponse<TaxCollectorDTO>(System.IO.File.ReadAllText(file));
        }
    }
}
