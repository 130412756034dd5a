/*
 * Carries a party record and its addresses between the Party entity and a text form produced by
 * the shared Serializer. GetDTOFromDomainEntity and GetDomainEntityFromDTO copy every scalar
 * property one to one. They also rebuild each address as a new object of the other side's type, so
 * the two object graphs share no address instances. ToXML produces the text and SaveToXML writes
 * it to disk by way of a temp file. LoadXML and LoadXMLFromFile run the reverse path through the
 * same Serializer, and the class keeps no state beyond its properties.
 */
using System.Collections.Generic;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;
using System.IO;

namespace TaxDeed.Domain.DTOs {

    public class PartyDTO {

        /// <summary>
        /// Creates the address list up front, so the mappers can Add to it without a null check and
        /// a party with no addresses carries an empty list rather than null.
        /// </summary>
        public PartyDTO() {
            PartyAddresses = new List<PartyAddressDTO>();
        }

        public long Id { get; set; }
        public long? CaseId { get; set; }
        public string PartyName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public long CreateByUserId { get; set; }
        public System.DateTime CreateDate { get; set; }
        public long? ModifyByUserId { get; set; }
        public System.DateTime? ModifyDate { get; set; }
        public long? PartyTypeId { get; set; }
        public string CareOf { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string TaxNumber { get; set; }
        public bool? Business { get; set; }
        public long? PartyLookupId { get; set; }
        public long? SheriffId { get; set; }
        public string OnLineAuctionNumber { get; set; }
        public bool? BadCheck { get; set; }
        /// <summary>
        /// The public setter lets any caller replace this list; if it is set to null,
        /// GetDomainEntityFromDTO throws NullReferenceException when it loops over it.
        /// </summary>
        public List<PartyAddressDTO> PartyAddresses { get; set; }

        /// <summary>
        /// Copies the entity into a fresh DTO; item must not be null, since the first property read
        /// would throw. Values are assigned as they are, so a null string or an empty nullable on
        /// the entity stays null here.
        /// </summary>
        public static PartyDTO GetDTOFromDomainEntity(Party item) {
            PartyDTO result = new PartyDTO();
            result.Id = item.Id;
            result.CaseId = item.CaseId;
            result.PartyName = item.PartyName;
            result.Address1 = item.Address1;
            result.Address2 = item.Address2;
            result.City = item.City;
            result.State = item.State;
            result.Zip = item.Zip;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.PartyTypeId = item.PartyTypeId;
            result.CareOf = item.CareOf;
            result.Phone = item.Phone;
            result.Fax = item.Fax;
            result.Email = item.Email;
            result.TaxNumber = item.TaxNumber;
            result.Business = item.Business;
            result.PartyLookupId = item.PartyLookupId;
            result.SheriffId = item.SheriffId;
            result.OnLineAuctionNumber = item.OnLineAuctionNumber;
            result.BadCheck = item.BadCheck;
            // Each address becomes a new PartyAddressDTO, appended in the order the entity's
            // collection enumerates; Sequence is copied as a value and does not reorder the list.
            // An empty collection leaves the list empty, and a null one throws
            // NullReferenceException.
            foreach (var pa in item.PartyAddresses) {
                PartyAddressDTO newPA = new PartyAddressDTO();
                newPA.Id = pa.Id;
                newPA.PartyId = pa.PartyId;
                newPA.Address1 = pa.Address1;
                newPA.Address2 = pa.Address2;
                newPA.City = pa.City;
                newPA.State = pa.State;
                newPA.Zip = pa.Zip;
                newPA.SheriffId = pa.SheriffId;
                newPA.RegularMail = pa.RegularMail;
                newPA.CertifiedMail = pa.CertifiedMail;
                newPA.ForeignAddress = pa.ForeignAddress;
                newPA.CreateByUserId = pa.CreateByUserId;
                newPA.CreateDate = pa.CreateDate;
                newPA.ModifyByUserId = pa.ModifyByUserId;
                newPA.ModifyDate = pa.ModifyDate;
                newPA.LocalSheriff = pa.LocalSheriff;
                newPA.ForeignMailFee = pa.ForeignMailFee;
                newPA.SheriffFee = pa.SheriffFee;
                newPA.Country = pa.Country;
                newPA.Sequence = pa.Sequence;
                result.PartyAddresses.Add(newPA);
            }
            return result;
        }

        /// <summary>
        /// Reverse of GetDTOFromDomainEntity over the same properties, building a new Party; a
        /// property added to one mapper and not the other is lost on a round trip through both.
        /// </summary>
        public static Party GetDomainEntityFromDTO(PartyDTO item) {
            Party result = new Party();
            result.Id = item.Id;
            result.CaseId = item.CaseId;
            result.PartyName = item.PartyName;
            result.Address1 = item.Address1;
            result.Address2 = item.Address2;
            result.City = item.City;
            result.State = item.State;
            result.Zip = item.Zip;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.PartyTypeId = item.PartyTypeId;
            result.CareOf = item.CareOf;
            result.Phone = item.Phone;
            result.Fax = item.Fax;
            result.Email = item.Email;
            result.TaxNumber = item.TaxNumber;
            result.Business = item.Business;
            result.PartyLookupId = item.PartyLookupId;
            result.SheriffId = item.SheriffId;
            result.OnLineAuctionNumber = item.OnLineAuctionNumber;
            result.BadCheck = item.BadCheck;
            // Rebuilds each address as a new PartyAddress appended to the new Party's collection,
            // which therefore has to exist once new Party() returns; list order is kept.
            foreach (var pa in item.PartyAddresses) {
                PartyAddress newPA = new PartyAddress();
                newPA.Id = pa.Id;
                newPA.PartyId = pa.PartyId;
                newPA.Address1 = pa.Address1;
                newPA.Address2 = pa.Address2;
                newPA.City = pa.City;
                newPA.State = pa.State;
                newPA.Zip = pa.Zip;
                newPA.SheriffId = pa.SheriffId;
                newPA.RegularMail = pa.RegularMail;
                newPA.CertifiedMail = pa.CertifiedMail;
                newPA.ForeignAddress = pa.ForeignAddress;
                newPA.CreateByUserId = pa.CreateByUserId;
                newPA.CreateDate = pa.CreateDate;
                newPA.ModifyByUserId = pa.ModifyByUserId;
                newPA.ModifyDate = pa.ModifyDate;
                newPA.LocalSheriff = pa.LocalSheriff;
                newPA.ForeignMailFee = pa.ForeignMailFee;
                newPA.SheriffFee = pa.SheriffFee;
                newPA.Country = pa.Country;
                newPA.Sequence = pa.Sequence;
                result.PartyAddresses.Add(newPA);
            }
            return result;
        }

        /// <summary>
        /// Passes the runtime type rather than the declared one, so the Serializer works from the
        /// object's actual class; LoadXML reads the result back through the same Serializer.
        /// </summary>
        public string ToXML() {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The XML is written to a system temp file first and then moved to the target path. A
        /// partly written file therefore never appears under the target name. An existing target
        /// file is deleted first. If the write or the move fails, the temp file stays behind.
        /// </summary>
        public void SaveToXML(string file) {
            string xml = ToXML();
            // GetTempFileName creates an empty, uniquely named file in the user's temp folder and
            // returns its path; WriteAllText then overwrites it with the text.
            string tempFileName = Path.GetTempFileName();
            File.WriteAllText(tempFileName, xml);
            // The two-argument File.Move throws IOException when the destination already exists,
            // which is why the target is removed first; File.Delete raises no error when the file
            // is not there.
            File.Delete(file);
            File.Move(tempFileName, file);
            File.Delete(tempFileName);
        }

        /// <summary>
        /// Parses text the caller already holds, such as the string ToXML returned; no file is
        /// touched.
        /// </summary>
        public static PartyDTO LoadXML(string xml) {
            return Serializer.DeserializeResponse<PartyDTO>(xml);
        }

        /// <summary>
        /// Reads the whole file into memory before parsing; File.ReadAllText throws
        /// FileNotFoundException if the path does not exist.
        /// </summary>
        public static PartyDTO LoadXMLFromFile(string file) {
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<PartyDTO>(xml);
        }

    }

}
