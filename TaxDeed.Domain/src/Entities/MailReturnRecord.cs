namespace TaxDeed.Domain.Entities
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Microsoft.VisualBasic.FileIO;

    using TaxDeed.Infrastructure.CrossCutting.Utilities;

    /// <summary>
    /// Holds the parsed CSV files from one folder, one MailReturns per file, kept in the order the
    /// files were listed.
    /// </summary>
    public class MailReturnCollection
    {
        public List<MailReturns> MailReturnItems { get; set; }

        public bool HasItems
        {
            get
            {
                // MailReturnItems must be set before this is read. The loader below always sets
                // it.
                return this.MailReturnItems.Count > 0;
            }
        }

        /// <summary>
        /// The first file whose matching row gives a non-empty reference wins. If none matches, the
        /// result is null or an empty string.
        /// </summary>
        public string GetCaseReference(string mailnum)
        {
            string caseref = "";
            foreach (var item in this.MailReturnItems)
            {
                caseref = item.GetCaseReference(mailnum);
                if (!caseref.IsEmpty())
                {
                    break;
                }
            }

            return caseref;
        }

        public static MailReturnCollection LoadMailReturnCollection(string path)
        {
            MailReturnCollection mailReturnCollection = new MailReturnCollection() { MailReturnItems = new List<MailReturns>() };

            // Picks up any name ending in "csv" in any case, including names with no dot before
            // it. Subfolders are not searched.
            var files = Directory.EnumerateFiles(path).Where(file => file.ToLower().EndsWith("csv")).ToList();

            foreach (var file in files)
            {
                MailReturns mr = MailReturns.LoadFile(file);
                mailReturnCollection.MailReturnItems.Add(mr);
            }

            return mailReturnCollection;
        }
    }

    public class MailReturns
    {
        public List<MailReturn> MailItems { get; set; }
        public string File { get; set; }

        /// <summary>
        /// Every row becomes a record, including any header row. There, each field is simply stored
        /// as text like the rest.
        /// </summary>
        public static MailReturns LoadFile(string file)
        {
            MailReturns mailRecord = new MailReturns() { File = file, MailItems = new List<MailReturn>() };

            using (TextFieldParser parser = new TextFieldParser(file))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");

                while (!parser.EndOfData)
                {
                    MailReturn mr = new MailReturn();
                    //Processing row
                    string[] fields = parser.ReadFields();
                    // Field position selects the property through the name of MailReturnField. A
                    // position whose enum name matches no property is skipped by SetPropByName.
                    var i = 0;
                    foreach (var field in fields)
                    {
                        var index = (MailReturnField)i;
                        mr.SetPropByName(index.ToString(), field);
                        i++;
                    }

                    mailRecord.MailItems.Add(mr);
                }
            }

            return mailRecord;
        }

        public string GetCaseReference(string mailnum)
        {
            // The stored PIC is trimmed and lowercased before comparison, but mailnum is not, so
            // callers must pass it already trimmed and in lower case.
            MailReturn record = this.MailItems.FirstOrDefault( t => t.pkg_pic.NullSafeTrimToLower() == mailnum);
            if (record == null) return null;
            return record.job_cust_ref.NullSafeTrim();
        }
    }

    /// <summary>
    /// Holds one row of a returned certified-mail tracking CSV. Every field is kept as raw text.
    /// </summary>
    public class MailReturn
    {
        #region csv properties

        public string pkg_pic { get; set; } //' PIC Number.
        public string pkg_dest_zip { get; set; } //' Destination Sectional Cneter ZIp Code.
        public string pkg_dest_plus4 { get; set; } //' Destination ZIP + 4 Code.
        public string pkg_confirm_status { get; set; } //' Confirmation status of the PIC
        public string pkg_status_date { get; set; } //' date in (YYYYMMDDHH24MI) format
        public string pkg_confirm_messages { get; set; } //' messages broken by |
        public string pkg_confirm_message_count { get; set; } //' count of the messages in the event 
        public string job_cust_id { get; set; } //' Customer ID of the sender
        public string job_cust_ref { get; set; } //' Customer Reference of the sender
        public string job_mailing1 { get; set; } //' Mailing Lable address line 1
        public string job_mailing2 { get; set; } //' Mailing Lable address line 2
        public string job_mailing3 { get; set; } //' Mailing Lable address line 3
        public string job_mailing4 { get; set; } //' Mailing Lable address line 4
        public string job_mailing5 { get; set; } //' Mailing Lable address line 5
        public string job_city { get; set; } //' destination City 
        public string job_state { get; set; } //' destination State
        public string job_zip { get; set; } //' orgin ZIP code
        public string job_report_code1 { get; set; } //' Report Code 1
        public string job_report_code2 { get; set; } //' Report Code 2
        public string job_report_code3 { get; set; } //' Report Code 3
        public string pkg_pod_count { get; set; } //' count of the PODs avilable for this PIC
        public string event_pic { get; set; } //' PIC number of the event
        public string event_efn { get; set; } //' event PIC, that is if the container barcode is scanned then all the PIC scanned to thsi container will be captured to EFN as comma seperated list
        public string event_dest_zip { get; set; } //' destination zip code
        public string event_dest_plus4 { get; set; } //' destination zip plus 4
        public string event_facility_zip { get; set; } //' facility zip code
        public string event_facility_name { get; set; } //' facility name
        public string event_code { get; set; } //' event code
        public string event_name { get; set; } //' event name
        public string event_date { get; set; } //' event date
        public string event_customer_ref { get; set; } //' customer ref passed by enduser/client
        public string event_dest_country { get; set; } //' International country
        public string event_recipient { get; set; } //' in case of internaitonal scanning data to capture recepient
        public string event_ori_label { get; set; } //' in case of intaneational scanning data to capture label code
        public string event_uom { get; set; } //' in case of intaneational scanning data to capture weird
        public string event_weight { get; set; } //' in case of intaneational scanning data to capture wieght
        public string event_delivery_date { get; set; } //' in case of international scanning data to capture expected delivery date
        public string event_history { get; set; } //' in case of arrvial of container
        #endregion

        /// <summary>
        /// Unknown names and failed assignments are ignored, so short or long rows never stop a
        /// load.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var PropertyInfo = GetType().GetProperty(name);
                if (null == PropertyInfo)
                {
                    return;
                }
                var Indexers = PropertyInfo.GetIndexParameters();
                if (null != Indexers && Indexers.Count() > 0)
                {
                    return;
                }
                PropertyInfo.SetValue(this, value);
            }
            catch
            {
            }
        }
    }    
}
