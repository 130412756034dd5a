/*
 * Carries a party type record between the PartyType entity and a text form produced by the shared
 * Serializer. The two static mappers copy the same flat set of properties in opposite directions
 * with no conversion, so a null Sequence, Active or default mail flag stays null. ToXML, SaveToXML
 * and the load methods give the same serialize, temp-file save and deserialize path as the other
 * DTOs here.
 */
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities;
using System.IO;

namespace TaxDeed.Domain.DTOs {

    public class PartyTypeDTO {

        /// <summary>
        /// All properties start at their defaults: 0 for Id and CreateByUserId, DateTime.MinValue
        /// for CreateDate, and null for the rest.
        /// </summary>
        public PartyTypeDTO() {
        }

        public long Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public int? Sequence { get; set; }
        public string ProgramControl { get; set; }
        public bool? Active { get; set; }
        public long CreateByUserId { get; set; }
        public System.DateTime CreateDate { get; set; }
        public long? ModifyByUserId { get; set; }
        public System.DateTime? ModifyDate { get; set; }
        public bool? AddWithNewCase { get; set; }
        public bool? DefaultRegularMail { get; set; }
        public bool? DefaultCertifiedMail { get; set; }

        /// <summary>
        /// item must not be null; each value is assigned directly, so the DTO is a snapshot of the
        /// entity at the time of the call.
        /// </summary>
        public static PartyTypeDTO GetDTOFromDomainEntity(PartyType item) {
            PartyTypeDTO result = new PartyTypeDTO();
            result.Id = item.Id;
            result.Code = item.Code;
            result.Description = item.Description;
            result.Sequence = item.Sequence;
            result.ProgramControl = item.ProgramControl;
            result.Active = item.Active;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.AddWithNewCase = item.AddWithNewCase;
            result.DefaultRegularMail = item.DefaultRegularMail;
            result.DefaultCertifiedMail = item.DefaultCertifiedMail;
            return result;
        }

        /// <summary>
        /// Reverse of GetDTOFromDomainEntity into a new PartyType; the two property lists must
        /// match, or a value is dropped on a round trip.
        /// </summary>
        public static PartyType GetDomainEntityFromDTO(PartyTypeDTO item) {
            PartyType result = new PartyType();
            result.Id = item.Id;
            result.Code = item.Code;
            result.Description = item.Description;
            result.Sequence = item.Sequence;
            result.ProgramControl = item.ProgramControl;
            result.Active = item.Active;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.AddWithNewCase = item.AddWithNewCase;
            result.DefaultRegularMail = item.DefaultRegularMail;
            result.DefaultCertifiedMail = item.DefaultCertifiedMail;
            return result;
        }

        public string ToXML() {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// Writes to a temp file and then moves it to the target path. This replaces the target if
        /// it exists and leaves the temp file behind on failure.
        /// </summary>
        public void SaveToXML(string file) {
            string xml = ToXML();
            string tempFileName = Path.GetTempFileName();
            File.WriteAllText(tempFileName, xml);
            // Needed because File.Move throws if the target exists; deleting a file that is not
            // there raises no error.
            File.Delete(file);
            File.Move(tempFileName, file);
            File.Delete(tempFileName);
        }

        public static PartyTypeDTO LoadXML(string xml) {
            return Serializer.DeserializeResponse<PartyTypeDTO>(xml);
        }

        /// <summary>
        /// Reads the entire file into one string and parses it; a missing file throws from
        /// File.ReadAllText.
        /// </summary>
        public static PartyTypeDTO LoadXMLFromFile(string file) {
            string xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<PartyTypeDTO>(xml);
        }

    }

}
