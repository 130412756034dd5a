/*
 * Holds one online tax deed auction result, with the auction date text, the list of case results
 * and source fields. It saves and loads itself as XML under the root name taxdeedauction.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities.Custom.OnlineAuction
{
    /// <summary>
    /// XmlRoot names the root element for XmlSerializer; the Serializer calls below pass the same
    /// name.
    /// </summary>
    [XmlRoot("taxdeedauction")]
    public class OnlineAuctionResultData
    {
        public string AuctionDate { get; set; }
        public List<CaseResult> Cases { get; set; }
        public string SourceKey { get; set; }
        public string SourceData { get; set; }

        /// <summary>
        /// Returns the first case, or null when Cases is empty; a null Cases throws.
        /// </summary>
        public CaseResult FirstCase
        {
            get
            {
                if (Cases.Count > 0)
                {
                    return Cases[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Uses the first case's SaleDateTime rather than the AuctionDate property, and returns an
        /// empty string when there are no cases.
        /// </summary>
        public string GetAuctionDate()
        {
            if (FirstCase == null)
            {
                return "";
            }
            else
            {
                // A sale at 14:30 prints its time as 02:30 PM. The separators and AM/PM text
                // follow the current culture, and yyy prints a four-digit year in full.
                return FirstCase.SaleDateTime.ToString("MM/dd/yyy hh:mm tt");
            }
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, GetType(), "taxdeedauction");
        }

        public void SaveToXML(string file)
        {
            string xml = ToXML();
            string filename = System.IO.Path.GetTempFileName();

            System.IO.File.WriteAllText(filename, xml);
            System.IO.File.Delete(file);
            System.IO.File.Move(filename, file);
            System.IO.File.Delete(filename);
        }

        public static OnlineAuctionResultData LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<OnlineAuctionResultData>(xml, "taxdeedauction");
        }

        public static OnlineAuctionResultData LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<OnlineAuctionResultData>(File.ReadAllText(file), "taxdeedauction");
        }
    }
}
