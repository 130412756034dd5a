/*
 * Builds an export record for one tax-deed case and writes it as XML in a layout chosen by auction
 * provider. GetOnlineAuctionCaseDate copies and normalizes case fields into CaseInfo, and adds one
 * party entry per applicant or owner. ToXML serializes that record as is. The two provider methods
 * start from that same serialization, then rename or strip elements by plain string replacement.
 * SaveToXML picks a provider layout and writes the text through a temp file. SaveCaseToXML runs
 * the mapping and the save in one call.
 */
using System;
using System.Collections.Generic;

using TaxDeed.Domain.Entities;
using ExpressMath;

namespace TaxDeed.Domain.Entities.Custom.OnlineAuction
{
    public class OnlineAuctionCaseData
    {

        /// <summary>
        /// Both children are created up front, so the mapping can assign into CaseInfo and add to
        /// PartyInfo directly.
        /// </summary>
        public OnlineAuctionCaseData()
        {
            CaseInfo = new OnlineAuctionCaseInfo();
            PartyInfo = new List<OnlineAuctionPartyInfo>();
        }

        public OnlineAuctionCaseInfo CaseInfo { get; set; }
        public List<OnlineAuctionPartyInfo> PartyInfo { get; set; }

        /// <summary>
        /// Fills a fresh record from the case. Nullable values fall back to their defaults, money
        /// is rounded and strings are trimmed.
        /// </summary>
        public static OnlineAuctionCaseData GetOnlineAuctionCaseDate(Case caseInfo)
        {
            var ret = new OnlineAuctionCaseData();

            // A missing date becomes DateTime.MinValue, a missing number becomes 0 and a missing
            // flag becomes false, because the target fields are not nullable.
            ret.CaseInfo.ApplicationDate = caseInfo.ApplicationDate.GetValueOrDefault();
            // Rounded to two places through RoundData before export.
            ret.CaseInfo.AssessedValue = ExpressionEngine.RoundData(caseInfo.AssessedValue.GetValueOrDefault(), 2);
            ret.CaseInfo.BaseBid = ExpressionEngine.RoundData(caseInfo.OpeningBid.GetValueOrDefault(), 2);
            ret.CaseInfo.CaseID = caseInfo.Id;
            ret.CaseInfo.CaseNumber = caseInfo.CaseNumber.NullSafeTrim();
            ret.CaseInfo.CertificateNumber = caseInfo.CertificateNumber.NullSafeTrim();
            ret.CaseInfo.TaxCollectorNumber = caseInfo.TaxCollectorNumber.NullSafeTrim();
            ret.CaseInfo.DateofAuction = caseInfo.SaleDate.GetValueOrDefault();
            ret.CaseInfo.FileDate = caseInfo.CreateDate;
            // LegalDescription is copied without trimming, unlike the other text fields.
            ret.CaseInfo.LegalDescription = caseInfo.FullLegal;
            ret.CaseInfo.ParcelID = caseInfo.ParcelID.NullSafeTrim();
            ret.CaseInfo.PropertyAddress1 = caseInfo.PropertyAddress1.NullSafeTrim();
            ret.CaseInfo.PropertyAddress2 = caseInfo.PropertyAddress2.NullSafeTrim();
            ret.CaseInfo.PropertyCity = caseInfo.PropertyCity.NullSafeTrim();
            ret.CaseInfo.PropertyState = caseInfo.PropertyState.NullSafeTrim();
            ret.CaseInfo.PropertyZip = caseInfo.PropertyZip.NullSafeTrim();
            ret.CaseInfo.Status = caseInfo.OnlineAuctionStatusRefCode;
            ret.CaseInfo.PagesToRecord = caseInfo.PagesToRecord.GetValueOrDefault();
            ret.CaseInfo.IndexingeFee = caseInfo.IndexingFee;
            ret.CaseInfo.TaxDeedPostageFee = caseInfo.TaxDeedPostageFee;
            ret.CaseInfo.CertificationDate = caseInfo.CertificationDate.GetValueOrDefault();
            ret.CaseInfo.Homestead = caseInfo.Homestead.GetValueOrDefault();
            // TotalFees takes GrantStreetFees, and the GrantStreet layout later renames this
            // element RECORDING_FEE.
            ret.CaseInfo.TotalFees = caseInfo.GrantStreetFees;

            // Parties of any other type are skipped. For example, one applicant, one owner and one
            // other party yield two PartyInfo entries.
            foreach (var party in caseInfo.Parties)
            {
                if (party.PartyTypeId == caseInfo.PartyTypeForApplicant)
                {
                    var partyInfo = new OnlineAuctionPartyInfo();
                    partyInfo.FullName = party.PartyName;
                    partyInfo.Title = "Certificate Holder";
                    partyInfo.TaxID = party.TaxNumber;
                    ret.PartyInfo.Add(partyInfo);
                }
                // This is a separate if rather than an else. A party whose type id equals both the
                // applicant and the owner type gets two entries, one with each title.
                if (party.PartyTypeId == caseInfo.PartyTypeForOwner)
                {
                    var partyInfo = new OnlineAuctionPartyInfo();
                    partyInfo.FullName = party.PartyName;
                    partyInfo.Title = "Property Owner";
                    partyInfo.TaxID = party.TaxNumber;
                    ret.PartyInfo.Add(partyInfo);
                }
            }

            return ret;
        }

        /// <summary>
        /// Maps the case and writes it in the provider's layout in one step.
        /// </summary>
        public static void SaveCaseToXML(Case caseInfo, string file, string onlineProvider)
        {
            var oanewcase = OnlineAuctionCaseData.GetOnlineAuctionCaseDate(caseInfo);
            oanewcase.SaveToXML(file, onlineProvider);
        }
        public string ToXML()
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// RenreTia layout: the default serialization minus CertificationDate and Homestead.
        /// The rename list stays empty.
        /// </summary>
        public string ToXMLForRenreTia()
        {
            var xml = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
            // The rename list is empty, so the rename loop below changes nothing in this layout.
            var renameList = new Dictionary<string, string>();
            var removeList = new List<string>();
            removeList.Add("CertificationDate");
            removeList.Add("Homestead");

            foreach (var rln in renameList)
            {
                xml = xml.Replace(string.Format("<{0}>", rln.Key), string.Format("<{0}>", rln.Value)).Replace(string.Format("</{0}>", rln.Key), string.Format("</{0}>", rln.Value)).Replace(string.Format("<{0} />", rln.Key), string.Format("<{0} />", rln.Value));
            }

            foreach (var rln in removeList)
            {
                // For each name, this loop removes every full element with that name, then its
                // self-closing form. It repeats until the opening or closing tag is no longer
                // found.
                int start = -1;
                int end = -1;
                do
                {
                    start = xml.IndexOf(string.Format("<{0}>", rln));
                    end = xml.IndexOf(string.Format("</{0}>", rln));
                    // A cut happens only when both tags exist and the closing tag comes after the
                    // opening tag's name.
                    if (start > -1 && end > -1 && end > start + rln.Length)
                    {
                        // Worked example for Homestead (9 letters): the cut resumes at end + 14.
                        // The closing tag "</Homestead>" is 12 characters long, so two more
                        // characters after it are also dropped, such as a line break. The kept
                        // head and tail are trimmed and joined with "\r\n ".
                        xml = xml.Substring(0, start).Trim() + "\r\n " + xml.Substring(end + rln.Length + 5).Trim();
                    }
                    // Removes the empty-element form, but only when a line break follows it.
                    xml = xml.Replace(string.Format("<{0} />", rln) + "\r\n", "");
                }
                while (start > -1 && end > -1);
            }

            return xml;
        }

        public string ToXMLForGrantStreet()
        {
            var xml = TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
            var renameList = new Dictionary<string, string>();
            var removeList = new List<string>();
            // Each pair maps a default element name to the GrantStreet name. For example,
            // "<CaseID>5</CaseID>" becomes "<DEED_ID>5</DEED_ID>".
            renameList.Add("CaseID", "DEED_ID");
            renameList.Add("CaseNumber", "TAX_NUMBER");
            renameList.Add("ParcelID", "PARCEL_NUMBER");
            renameList.Add("Status", "STATUS");
            renameList.Add("CertificationDate", "CERT_DATE");
            renameList.Add("DateofAuction", "DATE_OF_AUCTION");
            renameList.Add("BaseBid", "OPENING_BID");
            renameList.Add("LegalDescription", "LEGAL_DESCRIPTION");
            renameList.Add("Homestead", "HOMESTEAD");
            renameList.Add("TotalFees", "RECORDING_FEE");
            renameList.Add("FullName", "PARTY_NAME");
            renameList.Add("Title", "PARTY_TYPE");
            // Removal runs after renaming. No name appears in both lists, so the two passes do not
            // affect each other.
            removeList.Add("ApplicationDate");
            removeList.Add("TaxCollectorNumber");
            removeList.Add("FileDate");
            removeList.Add("AssessedValue");
            removeList.Add("PropertyAddress1");
            removeList.Add("PropertyAddress2");
            removeList.Add("PropertyCity");
            removeList.Add("PropertyState");
            removeList.Add("PropertyZip");
            removeList.Add("PagesToRecord");
            removeList.Add("IndexingeFee");
            removeList.Add("TaxDeedPostageFee");
            removeList.Add("TaxID");

            // Replace hits every occurrence, so the FullName and Title tags of each party entry
            // are renamed too. Opening, closing and self-closing forms are each handled.
            foreach (var rln in renameList)
            {
                xml = xml.Replace(string.Format("<{0}>", rln.Key), string.Format("<{0}>", rln.Value)).Replace(string.Format("</{0}>", rln.Key), string.Format("</{0}>", rln.Value)).Replace(string.Format("<{0} />", rln.Key), string.Format("<{0} />", rln.Value));
            }

            // This uses the same cut-and-trim removal as the RenreTia layout, including skipping
            // two characters past each closing tag.
            foreach (var rln in removeList)
            {
                int start = -1;
                int end = -1;
                do
                {
                    start = xml.IndexOf(string.Format("<{0}>", rln));
                    end = xml.IndexOf(string.Format("</{0}>", rln));
                    if (start > -1 && end > -1 && end > start + rln.Length)
                    {
                        xml = xml.Substring(0, start).Trim() + "\r\n " + xml.Substring(end + rln.Length + 5).Trim();
                    }
                    xml = xml.Replace(string.Format("<{0} />", rln) + "\r\n", "");
                }
                while (start > -1 && end > -1);
            }

            // Only exact element text is matched. The applicant title is coded as A and the owner
            // title as S.
            xml = xml.Replace(">Certificate Holder<", ">A<").Replace(">Property Owner<", ">S<");

            return xml;
        }

        /// <summary>
        /// Provider names are compared trimmed and lower-case. An unknown provider leaves xml
        /// empty, so an empty file is written. Replaces the file if it already exists.
        /// </summary>
        public void SaveToXML(string file, string onlineProvider)
        {
            var xml = "";
            switch (onlineProvider.NullSafeTrimToLower())
            {
                case "grantstreet":
                    xml = this.ToXMLForGrantStreet();
                    break;
                case "renretia":
                    xml = this.ToXMLForRenreTia();
                    break;
            }
            
            // The XML goes to a temp file first and then replaces the target. File.Delete does not
            // throw when the target is absent.
            var tfile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tfile, xml);
            System.IO.File.Delete(file);
            System.IO.File.Move(tfile, file);
            System.IO.File.Delete(tfile);
        }

        /// <summary>
        /// Goes through the same serializer as ToXML. Provider layouts have renamed or dropped
        /// elements, so their text differs from ToXML output.
        /// </summary>
        public static OnlineAuctionCaseData LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<OnlineAuctionCaseData>(xml);
        }

        public static OnlineAuctionCaseData LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<OnlineAuctionCaseData>(xml);
        }
    }

    public class OnlineAuctionCaseInfo
    {
        public long CaseID { get; set; }
        public string CaseNumber { get; set; }
        public string ParcelID { get; set; }
        public string CertificateNumber { get; set; }
        public string TaxCollectorNumber { get; set; }
        public string Status { get; set; }
        public DateTime FileDate { get; set; }
        public DateTime ApplicationDate { get; set; }
        public DateTime CertificationDate { get; set; }
        public DateTime DateofAuction { get; set; }
        public decimal BaseBid { get; set; }
        public decimal AssessedValue { get; set; }
        public string LegalDescription { get; set; }
        public string PropertyAddress1 { get; set; }
        public string PropertyAddress2 { get; set; }
        public string PropertyCity { get; set; }
        public string PropertyState { get; set; }
        public string PropertyZip { get; set; }
        public int PagesToRecord { get; set; }
        public decimal IndexingeFee { get; set; }
        public decimal TaxDeedPostageFee { get; set; }
        public bool Homestead { get; set; }
        public decimal TotalFees { get; set; }
    }

    /// <summary>
    /// One party line for export. Title holds either "Certificate Holder" or "Property Owner" as
    /// set by the mapping.
    /// </summary>
    public class OnlineAuctionPartyInfo
    {
        public string FullName { get; set; }
        public string Title { get; set; }
        public string TaxID { get; set; }
    }
}
