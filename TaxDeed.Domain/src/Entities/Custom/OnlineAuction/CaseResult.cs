/*
 * Holds one case's online auction outcome: sale time, price, deposit, bidder and new-owner contact
 * details, and its payments. Instances write themselves to XML passing the name caseresult. The
 * two loaders parse text as the enclosing OnlineAuctionResultData, using that same name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.IO;

namespace TaxDeed.Domain.Entities.Custom.OnlineAuction
{
    public class CaseResult
    {
        public long CaseID { get; set; }
        public string FileNumber { get; set; }
        public DateTime SaleDateTime { get; set; }
        public decimal SalePrice { get; set; }
        public decimal Deposit { get; set; }
        public bool ChWon { get; set; }
        public bool NoBid { get; set; }
        public string BidderNumber { get; set; }
        public string Bidder { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string PhoneNumber { get; set; }
        public string NewOwnerName { get; set; }
        public string NewOwnerStreet { get; set; }
        public string NewOwnerCity { get; set; }
        public string NewOwnerState { get; set; }
        public string NewOwnerZip { get; set; }
        public string NewOwnerPhoneNumber { get; set; }
        /// <summary>
        /// Payments has no initializer, so it is null until assigned or filled by deserialization.
        /// </summary>
        public List<Payment> Payments { get; set; }
        /// <summary>
        /// Gives the first payment, or null for an empty list. If Payments is null, reading Count
        /// throws NullReferenceException.
        /// </summary>
        public Payment FirstPayment
        {
            get
            {
                if (Payments.Count > 0)
                {
                    return Payments[0];
                }
                else
                {
                    return null;
                }
            }
        }
        public string SourceKey { get; set; }
        public string SourceData { get; set; }

        public string ToXML()
        {
            // Passes the runtime type and the name caseresult to the serializer; the loaders below
            // pass the same name.
            return Serializer.SerializeResponse(this, GetType(), "caseresult");
        }

        /// <summary>
        /// Same temp-then-move save as the other types: an existing target is replaced, and the
        /// delete after the move never finds a file.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            // Removing the target first lets File.Move succeed when an earlier file is there.
            System.IO.File.Delete(file);
            System.IO.File.Move(filename, file);
            System.IO.File.Delete(filename);
        }

        /// <summary>
        /// Returns an OnlineAuctionResultData, so the text is read as the auction-level type, not
        /// as a CaseResult.
        /// </summary>
        public static OnlineAuctionResultData LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<OnlineAuctionResultData>(xml, "caseresult");
        }

        public static OnlineAuctionResultData LoadXMLFromFile(string file)
        {
            // Reads the whole file, then parses it the same way as LoadXML.
            return Serializer.DeserializeResponse<OnlineAuctionResultData>(File.ReadAllText(file), "caseresult");
        }
    }
}
