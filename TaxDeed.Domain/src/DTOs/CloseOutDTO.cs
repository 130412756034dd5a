/*
 * Carries one cashier closeout record between the CloseOut domain entity and XML. The record
 * covers the cashier, closeout date and sequence, counted and system cash and check totals with
 * their over/short amounts, cashier and supervisor reconciliation flags with dates and comments,
 * audit stamps, a location and a deposit id. The two static mappers copy all twenty-six properties
 * one for one and do no arithmetic. An over/short amount is therefore stored and passed along,
 * never worked out here. ToXML and LoadXML delegate to the shared Serializer, and the file methods
 * wrap them with reads and writes.
 */
using System;
using System.IO;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.DTOs
{
    [Serializable]
    public class CloseOutDTO
    {
        public CloseOutDTO()
        {
        }

        public Int64 Id { get; set; }
        /// <summary>
        /// Nearly every business field is nullable, so a partly filled closeout keeps null rather
        /// than zero or false, and both mappers pass null through unchanged.
        /// </summary>
        public Int64? CashierUserId { get; set; }
        public DateTime? CloseoutDate { get; set; }
        public int? CloseoutSequence { get; set; }
        /// <summary>
        /// The money fields use decimal, which holds base-10 amounts such as 0.10 exactly, unlike
        /// double.
        /// </summary>
        public decimal? StartingCash { get; set; }
        public decimal? EndingCash { get; set; }
        public decimal? TotalCash { get; set; }
        public decimal? SystemCash { get; set; }
        public decimal? CashOverShort { get; set; }
        public int? CheckCount { get; set; }
        public decimal? TotalChecks { get; set; }
        public decimal? SystemChecks { get; set; }
        public decimal? ChecksOverShort { get; set; }
        /// <summary>
        /// Cashier and supervisor reconciliation are separate nullable flags, each with its own
        /// date and comments; nothing in this class ties a flag to its date or requires one before
        /// the other.
        /// </summary>
        public bool? CashierReconciled { get; set; }
        public DateTime? CashierReconciledDate { get; set; }
        public string CashierComments { get; set; }
        public Int64? SupervisorUserId { get; set; }
        public bool? SupervisorReconciled { get; set; }
        public DateTime? SupervisorReconciledDate { get; set; }
        public string SupervisorComments { get; set; }
        /// <summary>
        /// Apart from Id, these two are the only non-nullable fields, so when unset they hold 0 and
        /// DateTime.MinValue rather than null.
        /// </summary>
        public Int64 CreateByUserId { get; set; }
        public DateTime CreateDate { get; set; }
        public Int64? ModifyByUserId { get; set; }
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// Location and DepositID are copied last in both mappers; any new field must be added to
        /// both mappers as well.
        /// </summary>
        public string Location { get; set; }

        public string DepositID { get; set; }

        /// <summary>
        /// Copies fields in the same order as GetDomainEntityFromDTO; a null item throws
        /// NullReferenceException on its first read.
        /// </summary>
        public static CloseOutDTO GetDTOFromDomainEntity(CloseOut item)
        {
            CloseOutDTO result = new CloseOutDTO();
            result.Id = item.Id;
            result.CashierUserId = item.CashierUserId;
            result.CloseoutDate = item.CloseoutDate;
            result.CloseoutSequence = item.CloseoutSequence;
            result.StartingCash = item.StartingCash;
            result.EndingCash = item.EndingCash;
            result.TotalCash = item.TotalCash;
            result.SystemCash = item.SystemCash;
            result.CashOverShort = item.CashOverShort;
            result.CheckCount = item.CheckCount;
            result.TotalChecks = item.TotalChecks;
            result.SystemChecks = item.SystemChecks;
            result.ChecksOverShort = item.ChecksOverShort;
            result.CashierReconciled = item.CashierReconciled;
            result.CashierReconciledDate = item.CashierReconciledDate;
            result.CashierComments = item.CashierComments;
            result.SupervisorUserId = item.SupervisorUserId;
            result.SupervisorReconciled = item.SupervisorReconciled;
            result.SupervisorReconciledDate = item.SupervisorReconciledDate;
            result.SupervisorComments = item.SupervisorComments;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.Location = item.Location;
            result.DepositID = item.DepositID;
            return result;
        }

        /// <summary>
        /// Builds a new CloseOut from the DTO alone, so Id is whatever the DTO held, including 0 if
        /// it was never set.
        /// </summary>
        public static CloseOut GetDomainEntityFromDTO(CloseOutDTO item)
        {
            CloseOut result = new CloseOut();
            result.Id = item.Id;
            result.CashierUserId = item.CashierUserId;
            result.CloseoutDate = item.CloseoutDate;
            result.CloseoutSequence = item.CloseoutSequence;
            result.StartingCash = item.StartingCash;
            result.EndingCash = item.EndingCash;
            result.TotalCash = item.TotalCash;
            result.SystemCash = item.SystemCash;
            result.CashOverShort = item.CashOverShort;
            result.CheckCount = item.CheckCount;
            result.TotalChecks = item.TotalChecks;
            result.SystemChecks = item.SystemChecks;
            result.ChecksOverShort = item.ChecksOverShort;
            result.CashierReconciled = item.CashierReconciled;
            result.CashierReconciledDate = item.CashierReconciledDate;
            result.CashierComments = item.CashierComments;
            result.SupervisorUserId = item.SupervisorUserId;
            result.SupervisorReconciled = item.SupervisorReconciled;
            result.SupervisorReconciledDate = item.SupervisorReconciledDate;
            result.SupervisorComments = item.SupervisorComments;
            result.CreateByUserId = item.CreateByUserId;
            result.CreateDate = item.CreateDate;
            result.ModifyByUserId = item.ModifyByUserId;
            result.ModifyDate = item.ModifyDate;
            result.Location = item.Location;
            result.DepositID = item.DepositID;
            return result;
        }

        public string ToXML()
        {
            // The runtime type from GetType() is handed to the Serializer together with the
            // object.
            string result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .SerializeResponse(this, this.GetType());
            return result;
        }

        /// <summary>
        /// Replaces the target if it already exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            // GetTempFileName creates an empty file with a unique name and returns its path, and
            // WriteAllText then fills it with the XML.
            string tempFile = System.IO.Path.GetTempFileName();
            File.WriteAllText(tempFile, xml);
            // The delete must come before the move because File.Move with two arguments throws if
            // the target exists; deleting a missing file is not an error.
            File.Delete(file);
            File.Move(tempFile, file);
            File.Delete(tempFile);
        }

        public static CloseOutDTO LoadXML(string xml)
        {
            // Takes XML text, not a file path; the type argument tells the Serializer to build a
            // CloseOutDTO.
            CloseOutDTO result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<CloseOutDTO>(xml);
            return result;
        }

        public static CloseOutDTO LoadXMLFromFile(string file)
        {
            // The whole file is read into memory first; a missing file throws
            // FileNotFoundException before the Serializer is reached.
            string xml = File.ReadAllText(file);
            CloseOutDTO result = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer
                .DeserializeResponse<CloseOutDTO>(xml);
            return result;
        }
    }
}
