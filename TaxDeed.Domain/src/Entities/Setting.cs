/*
 * Holds one stored key/value configuration row and turns a list of such rows into typed settings.
 * Every data property setter goes through OnPropertyChanged, which marks the instance Dirty and
 * raises PropertyChanged; nothing in this class clears Dirty again. Copies are built by converting
 * to a SettingDTO and back, and UpdateDBCopy keeps such a copy in DBSynch as a snapshot of the
 * current values. Reflection helpers read and write properties by name and turn each failure into
 * an empty string or a silent no-op, while the XML helpers go through the shared Serializer. The
 * nested Retriever scans a row list by trimmed, case-insensitive key and parses values into
 * strings, bools, numbers, dates or enums, falling back to false, 0, an empty string or a fixed
 * choice when a key is missing or its text does not parse.
 */
using System;
using System.ComponentModel;
using TaxDeed.Domain.DTOs;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using TaxDeed.Infrastructure.CrossCutting.Utilities.EMail;
using static ExpressMath.ExpressionEngine;

#pragma warning disable 1591

namespace TaxDeed.Domain.Entities
{
    // DB Entity Classes           
    public class Setting : INotifyPropertyChanged, ICoreLib
    {
        /// <summary>
        /// Concatenates Id, key and value for logging or debugging; a null key or value prints as
        /// nothing, because string concatenation treats null as an empty string.
        /// </summary>
        public override string ToString()
        {
            return "Setting: Id="+this.Id+" Key="+SettingKey+" Value="+SettingValue;
        }

        /// <summary>
        /// Builds a Copy() and clears only Id, so every other field, including the create and
        /// modify audit values, keeps the source's values. Because Id is assigned through its
        /// setter, the returned copy has Dirty set even if Copy() left it clear.
        /// </summary>
        public Setting CopyWithoutIDs()
        {
            Setting copy = this.Copy();
            copy.Id =   0;

            return copy;
        }
        
        /// <summary>
        /// Raised by OnPropertyChanged after each data property write, including a write that
        /// stores the same value again.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Given a fresh Guid in the constructor, so it identifies this in-memory object separately
        /// from the database Id; as a plain auto-property it does not mark Dirty when assigned.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        /// <summary>
        /// Snapshot slot filled by UpdateDBCopy; it stays null until that method runs or a caller
        /// assigns it, and assigning it does not mark Dirty.
        /// </summary>
        public Setting DBSynch {get; set;}
        
        /// <summary>
        /// Replaces DBSynch with a new Copy() of the current values, so comparing properties
        /// against DBSynch later shows what has changed since this call.
        /// </summary>
        public void UpdateDBCopy()
        {
            this.DBSynch = this.Copy();
        }

        /// <summary>
        /// Looks up a public property by exact, case-sensitive name, the default binding of
        /// Type.GetProperty, and returns its ToString() text. Unknown names, indexers, null values
        /// and any exception all give an empty string, so a caller cannot tell a missing property
        /// from an empty one. Example: on a new instance "Id" gives "0" while "SettingKey" gives
        /// "".
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                // A null name makes GetProperty throw ArgumentNullException, which the catch below
                // turns into an empty string.
                PropertyInfo prop = this.GetType().GetProperty(name);
                if (prop == null)
                {
                    return "";
                }

                // An indexed property needs index arguments that this method cannot supply, so it
                // is refused before GetValue runs.
                ParameterInfo[] ps = prop.GetIndexParameters();
                if (ps != null)
                {
                    if (ps.Count() > 0)
                    {
                        return "";
                    }
                }

                // Passing null for the index arguments is valid only because indexed properties
                // were turned away just above.
                object val = prop.GetValue(this, null);                
                if (val == null)
                {
                    return "";
                }

                // For a DateTime value this gives the culture's default format; GetDatePropByName
                // returns a fixed pattern instead.
                return val.ToString();
            }
            catch
            {
                // Any exception, whether from reflection or from inside a getter, ends up here as
                // an empty string.
                return "";
            }
        }

        /// <summary>
        /// Same lookup and refusals as GetPropByName, but the value is unboxed as a DateTime and
        /// formatted as month/day/year with 24-hour time and milliseconds. A non-null DateTime?
        /// value boxes as a plain DateTime, so ModifyDate works as well as CreateDate, and a null
        /// ModifyDate gives an empty string. A property of any other type fails the cast and also
        /// gives an empty string.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                PropertyInfo prop = this.GetType().GetProperty(name);
                if (prop == null)
                {
                    return "";
                }

                ParameterInfo[] ps = prop.GetIndexParameters();
                if (ps != null)
                {
                    if (ps.Count() > 0)
                    {
                        return "";
                    }
                }

                object val = prop.GetValue(this, null);
                if (val == null)
                {
                    return "";
                }

                // This is an unboxing conversion: it succeeds only when the boxed value is exactly
                // a DateTime, and the InvalidCastException for anything else is caught below.
                DateTime dt = (DateTime)val;
                // In a custom format string '/' and ':' stand for the current culture's date and
                // time separators, so the exact characters can differ from machine to machine.
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Writes a property by name through its setter, so writing a data property still marks
        /// Dirty and raises PropertyChanged. No type conversion is done: the value must already be
        /// assignable, so passing the string "5" for Id throws inside SetValue and is swallowed,
        /// leaving Id unchanged. Unknown names and indexers return without doing anything, and the
        /// caller gets no sign of any failure.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                PropertyInfo prop = this.GetType().GetProperty(name);
                if (prop == null)
                {
                    return;
                }

                ParameterInfo[] ps = prop.GetIndexParameters();
                if (ps != null)
                {
                    if (ps.Count() > 0)
                    {
                        return;                     
                    }
                }

                // The two-argument SetValue is the non-indexed overload, which is why indexed
                // properties were rejected first.
                prop.SetValue(this, value);
            }
            catch
            {
            }
        }

        // a deep copy for changing instance
        public Setting Copy()
        {
            // The entity goes out to a SettingDTO and back into a new entity; only fields that
            // this round trip carries reach the copy, so a property added to the entity also needs
            // the DTO mapping to appear in copies.
            SettingDTO dto = SettingDTO.GetDTOFromDomainEntity(this);
            return SettingDTO.GetDomainEntityFromDTO(dto);
        }

        /// <summary>
        /// Only InstanceID is set here; data fields start at their defaults (0, null,
        /// DateTime.MinValue) and Dirty starts false because no setter has run yet.
        /// </summary>
        public Setting()
        {
            InstanceID = Guid.NewGuid();
        }
        
        // PRIVATE DATA
        private long _id;
        /// <summary>
        /// Backing fields for the data properties below; assigning them directly skips
        /// OnPropertyChanged, so Dirty stays as it was and no PropertyChanged event fires.
        /// </summary>
        private string _settingKey;
        private string _settingValue;
        private long _createByUserId;
        private DateTime _createDate;
        /// <summary>
        /// The modify fields are nullable and start as null, unlike the create fields, which start
        /// at 0 and DateTime.MinValue.
        /// </summary>
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        private string _category;
        private string _description;
        
        // PUBLIC VISIBLE PROPERTIES
        [DataMember]
        public long Id
        {
            get { return _id; }
            // Each setter stores first and then calls OnPropertyChanged, so handlers already read
            // the new value; there is no equality check, so rewriting the same value still marks
            // Dirty.
            set { _id = value; OnPropertyChanged("Id"); }
        }

        [DataMember]
        public string SettingKey
        {
            get { return _settingKey; }
            // Retriever matches this after trimming and lowercasing both sides, so keys differing
            // only in letter case or outer spaces collide, and the first such row in the list
            // wins.
            set { _settingKey = value; OnPropertyChanged("SettingKey"); }
        }

        [DataMember]
        public string SettingValue
        {
            get { return _settingValue; }
            // Stored exactly as given; Retriever getters trim or parse it again on every read.
            set { _settingValue = value; OnPropertyChanged("SettingValue"); }
        }

        [DataMember]
        public long CreateByUserId
        {
            get { return _createByUserId; }
            set { _createByUserId = value; OnPropertyChanged("CreateByUserId"); }
        }

        [DataMember]
        public DateTime CreateDate
        {
            get { return _createDate; }
            // Stays DateTime.MinValue unless assigned, and GetDatePropByName formats that value
            // instead of returning an empty string.
            set { _createDate = value; OnPropertyChanged("CreateDate"); }
        }

        [DataMember]
        public long? ModifyByUserId
        {
            get { return _modifyByUserId; }
            set { _modifyByUserId = value; OnPropertyChanged("ModifyByUserId"); }
        }

        [DataMember]
        public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set { _modifyDate = value; OnPropertyChanged("ModifyDate"); }
        }

        [DataMember]
        public string Category
        {
            get { return _category; }
            set { _category = value; OnPropertyChanged("Category"); }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
        /// <summary>
        /// Becomes true on the first data property write through OnPropertyChanged; nothing in this
        /// class sets it back to false, so clearing it is left to callers of the Dirty setter.
        /// </summary>
        private bool _dirty;
        /// <summary>
        /// A plain flag: writing it raises no PropertyChanged, so anything bound to Dirty gets no
        /// change notice.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return _dirty;
            }
            set
            {
                this._dirty = value;
            }
        }

        /// <summary>
        /// Sets Dirty before raising the event, so a handler that reads Dirty already sees true.
        /// The null check skips raising when there are no subscribers, since invoking a null
        /// delegate would throw a NullReferenceException.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            Dirty = true;
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));               
            }
        }
        
        /// <summary>
        /// Passes the runtime type from GetType(), so an instance of a derived class is written as
        /// that derived type.
        /// </summary>
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());                
        }

        /// <summary>
        /// Writes the XML to a fresh temporary file first and only then places it at the target
        /// path, so a failure while writing the text leaves any existing target file untouched.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            // Path.GetTempFileName creates an empty file in the user's temp folder and returns its
            // path; WriteAllText then overwrites that file.
            string tempfile = Path.GetTempFileName();

            File.WriteAllText(tempfile, xml);
            // Any previous file at the target is deleted first.
            File.Delete(file);
            // The two-argument File.Move throws if the destination already exists, which is why
            // the target path has to be cleared before this call.
            File.Move(tempfile, file);
            // After the move nothing remains at the temp path, and File.Delete on a missing file
            // returns without error.
            File.Delete(tempfile);

        }

        /// <summary>
        /// Inverse of ToXML: parses the text back into a Setting through the same Serializer, so
        /// its handling of malformed text applies here.
        /// </summary>
        public static Setting LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<Setting>(xml);
        }   

        /// <summary>
        /// Reads the whole file as text first; a missing file throws from File.ReadAllText before
        /// deserialization starts.
        /// </summary>
        public static Setting LoadXMLFromFile(string file)
        {
            return Serializer.DeserializeResponse<Setting>(System.IO.File.ReadAllText(file));
        }


        /// <summary>
        /// Read-only view over a list of Setting rows: each getter scans the list on every call
        /// with no caching, so changes to Prefs or to a row's value show up on the next read, and
        /// each lookup costs one pass over the list.
        /// </summary>
        public class Retriever
        {
            public Retriever(List<Setting> prefs)
            {
                // The list is kept by reference, not copied, so rows the caller later adds or
                // removes are seen by every getter.
                Prefs = prefs;
            }
            public List<Setting> Prefs { get; set; }

            /// <summary>
            /// Behaves like GetPreference: the first trimmed, case-insensitive key match wins and
            /// its raw value is returned.
            /// </summary>
            public string GetValueForKey(string key)
            {
                foreach(Setting set in Prefs)
                {
                    // Null on either side is replaced by "" before Trim and ToLower run, so
                    // neither is called on null.
                    if((key ?? "").Trim().ToLower() == (set.SettingKey ?? "").Trim().ToLower())
                    {
                        return set.SettingValue;
                    }
                }

                return "";
            }
            /// <summary>
            /// Scans Prefs in order and returns the value of the first row whose trimmed,
            /// lowercased key equals the trimmed, lowercased argument; example: " Locations "
            /// matches a row keyed "locations". A missing key gives "", but a matching row with a
            /// null value gives null, which is why most callers chain NullSafeTrim or a parser. A
            /// null argument is treated as "" and so matches a row whose key is null or blank, and
            /// a null Prefs list makes the foreach throw NullReferenceException.
            /// </summary>
            public string GetPreference(string key)
            {
                foreach (Setting set in Prefs)
                {
                    if ((key ?? "").Trim().ToLower() == (set.SettingKey ?? "").Trim().ToLower())
                    {
                        return set.SettingValue;
                    }
                }

                return "";
            }

            public string GetTaxCollectorLink()
            {
                return GetPreference("TaxCollectorLink").NullSafeTrim();
            }

            public string GetPropertyAppraiserLink()
            {
                return GetPreference("PropertyAppraiserLink").NullSafeTrim();
            }

            /// <summary>
            /// Parses as a long; text that is non-numeric or out of range leaves 0, because
            /// TryParse sets its out value to 0 on failure. Example: "42" gives 42 and "42a" gives
            /// 0.
            /// </summary>
            public long Getlocalsheriffid()
            {
                string temp = GetPreference("localsheriffid").NullSafeTrim();
                long ret = 0;
                long.TryParse(temp, out ret);
                return ret;
            }

            /// <summary>
            /// The same int pattern as GetIntPreference written out inline: unset or unparsable
            /// text gives 0, so an explicit 0 and a missing row look alike.
            /// </summary>
            public int GetReAdvertisingFeeInterestMonthChoice()
            {
                string temp = GetPreference("ReAdvertisingFeeInterestMonthChoice").NullSafeTrim();
                int id = 0;
                int.TryParse(temp, out id);
                return id;
            }

            public int GetPickAccountingDate()
            {
                string temp = GetPreference("PickAccountingDate").NullSafeTrim();
                int id = 0;
                int.TryParse(temp, out id);
                return id;
            }


            /// <summary>
            /// bool.TryParse accepts only "true" or "false", in any letter case and with
            /// surrounding white space, so values such as "1" or "yes" give false, as does an unset
            /// key; the other Get... bool methods below follow the same rule.
            /// </summary>
            public bool GetDeleteSameDayNonClosedGLEntries()
            {
                string temp = GetPreference("DeleteSameDayNonClosedGLEntries");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }
            
            /// <summary>
            /// Splits the trimmed value on '|' without trimming the pieces or dropping empty ones.
            /// Example: "Main|Annex||West" gives four entries with the third empty, "Main | Annex"
            /// keeps the spaces around each name, and an empty trimmed value gives a list with one
            /// empty entry rather than an empty list.
            /// </summary>
            public List<string> Locations()
            {
                List<string> ret = new List<string>();
                string line = GetPreference("Locations").NullSafeTrim();
                string[] locs = line.Split('|');
                foreach (string loc in locs)
                {
                    ret.Add(loc);
                }
                return ret;
            }

            public string GetCheckRequestPaymentType()
            {
                return GetPreference("CheckRequestPaymentType").NullSafeTrim();
            }

            public string GetNoAddressText()
            {
                return GetPreference("NoAddressText").NullSafeTrim();
            }

            public bool GetDefaultRegularMail()
            {
                string temp = GetPreference("DefaultRegularMail");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            public bool GetDefaultCertifiedMail()
            {
                string temp = GetPreference("DefaultCertifiedMail");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }


            /// <summary>
            /// Goes through GetBoolPreference, which trims before parsing; since bool.TryParse
            /// already ignores surrounding white space, the result matches the inline Get... bool
            /// methods.
            /// </summary>
            public bool DefaultCertifiedMailApplicant { get {
               return GetBoolPreference("DefaultCertifiedMailApplicant");
             } }

            public bool DefaultRegularMailApplicant { get {
                    return GetBoolPreference("DefaultRegularMailApplicant");
                } }
            public bool GetAlwaysIncludeRedeemFee()
            {
                string temp = GetPreference("AlwaysIncludeRedeemFee");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            public string GetCaseNumberFormat()
            {
                return GetPreference("CaseNumberFormat").NullSafeTrim();
            }

            public string GetWebMainPageHeader()
            {
                return GetPreference("WebMainPageHeader").NullSafeTrim();
            }

            public string GetWebMainPageFooter()
            {
                return GetPreference("WebMainPageFooter").NullSafeTrim();
            }

            public string GetWebDetailPageHeader()
            {
                return GetPreference("WebDetailPageHeader").NullSafeTrim();
            }

            public string GetWebDetailPageFooter()
            {
                return GetPreference("WebDetailPageFooter").NullSafeTrim();
            }

            public bool GetCheckRequestWarningForLowFunds()
            {
                string temp = GetPreference("CheckRequestWarningForLowFunds");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            public bool GetShowInSurplusDefault()
            {
                string temp = GetPreference("ShowInSurplusDefault");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            public string GeAuctionPartyType()
            {
                return GetPreference("AuctionPartyType").NullSafeTrim();
            }

            public string GetAuctionPaymentType()
            {
                return GetPreference("AuctionPaymentType").NullSafeTrim();
            }

            public bool GetAuctionDepositWarningForLowFunds()
            {
                string temp = GetPreference("AuctionDepositWarningForLowFunds");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            public bool GetReAdvertiseFromDepositVoidReceipt()
            {
                string temp = GetPreference("ReAdvertiseFromDepositVoidReceipt");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }


            public bool GetReAdvertiseFromDepositUseBidCreditFee()
            {
                string temp = GetPreference("ReAdvertiseFromDepositUseBidCreditFee");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            public string GetCreditCardProvider()
            {
                return GetPreference("CreditCardProvider").NullSafeTrim();
            }
            public string GetCreditCardProviderEndpoint()
            {
                return GetPreference("CreditCardProviderEndpoint").NullSafeTrim();
            }

            public string GetCreditCardProviderUsername()
            {
                return GetPreference("CreditCardProviderUsername").NullSafeTrim();
            }

            /// <summary>
            /// Returned as the trimmed stored text; this class does not transform it further.
            /// </summary>
            public string GetCreditCardProviderPassword()
            {
                return GetPreference("CreditCardProviderPassword").NullSafeTrim();
            }

            public bool GetCreditCardProviderUseTestAccount()
            {
                string temp = GetPreference("CreditCardProviderUseTestAccount");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            public string GetAutoReceiptPaymentType()
            {
                return GetPreference("AutoReceiptPaymentType").NullSafeTrim();
            }

            public bool GetAllowERecord()
            {
                string temp = GetPreference("AllowERecord");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            public bool GetAllowDalvazaDocumentPull()
            {
                string temp = GetPreference("AllowDalvazaDocumentPull");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            /// <summary>
            /// Gives 0 when unset or unparsable, so callers cannot tell an explicit 0 from a
            /// missing row.
            /// </summary>
            public int GetPostingRule()
            {
                string temp = GetPreference("PostingRule").NullSafeTrim();

                int id = 0;
                int.TryParse(temp, out id);

                return id;
            }

            public string GetERecordAgent()
            {
                return GetPreference("ERecordAgent").NullSafeTrim();
            }

            public string GetERecordAgentPassword()
            {
                return GetPreference("ERecordAgentPassword").NullSafeTrim();
            }

            public string GetERecordProvider()
            {
                return GetPreference("ERecordProvider").NullSafeTrim();
            }

            public string GetERecordPaymentType()
            {
                return GetPreference("ERecordPaymentType").NullSafeTrim();
            }

            public int GetERecordImageReplaceRule()
            {
                string temp = GetPreference("ERecordImageReplaceRule").NullSafeTrim();

                int id = 0;
                int.TryParse(temp, out id);

                return id;
            }

            public int GetRedemptionAmountRule()
            {
                string temp = GetPreference("RedemptionAmountRule").NullSafeTrim();

                int id = 0;
                int.TryParse(temp, out id);

                return id;
            }

            public bool GetERecordServiceActive()
            {
                string temp = GetPreference("ERecordServiceActive");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            public bool GetOnLineAuctionServiceActive()
            {
                string temp = GetPreference("OnLineAuctionServiceActive");

                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            public string GetLoggingType()
            {
                return GetPreference("LoggingType").NullSafeTrim();

            }

            /// <summary>
            /// Compares the CompareValue form of the logging type with "all"; ImportantLogging and
            /// ErrorLogging test different literals the same way, so at most one of the three is
            /// true for a given value.
            /// </summary>
            public bool AllLogging
            {
                get
                {
                    return GetLoggingType().CompareValue() == "all";
                }
            }

            public bool ImportantLogging
            {
                get
                {
                    return GetLoggingType().CompareValue() == "important";
                }
            }

            public bool ErrorLogging
            {
                get
                {
                    return GetLoggingType().CompareValue() == "error";
                }
            }

            /// <summary>
            /// True when the logging type matches none of the three levels, which covers an unset
            /// key as well as any unrecognized text.
            /// </summary>
            public bool NoLogging
            {
                get
                {
                    return (!AllLogging && !ErrorLogging && !ImportantLogging);
                }
            }
          

            public string GetOnlineAuctionProvider()
            {
                return GetPreference("OnlineAuctionProvider").NullSafeTrim();
            }

            public string GetERecordURL()
            {
                return GetPreference("ERecordURL").NullSafeTrim();
            }

            /// <summary>
            /// Shared bool parser: trims, then bool.TryParse, falling back to false. Example: "
            /// True " gives true, while "1" gives false.
            /// </summary>
            public bool GetBoolPreference(string key)
            {
                string temp = GetPreference(key).NullSafeTrim();
                bool allow = false;
                bool.TryParse(temp, out allow);

                return allow;
            }

            /// <summary>
            /// Shared int parser: unset, non-numeric or out-of-range text gives 0. With default
            /// number styles thousands separators are not accepted, so "1,000" also gives 0.
            /// </summary>
            public int GetIntPreference(string key)
            {
                string temp = GetPreference(key).NullSafeTrim();

                int id = 0;
                int.TryParse(temp, out id);

                return id;
            }

            /// <summary>
            /// decimal.TryParse reads the current culture's number format; text it cannot read
            /// gives 0.
            /// </summary>
            public decimal GetDecimalPreference(string key)
            {
                string temp = GetPreference(key).NullSafeTrim();

                decimal id = 0;
                decimal.TryParse(temp, out id);

                return id;
            }

            /// <summary>
            /// Shared long parser with the same fallback to 0 for unset, non-numeric or
            /// out-of-range text.
            /// </summary>
            public long GetLongPreference(string key)
            {
                string temp = GetPreference(key).NullSafeTrim();
                long id = 0;
                long.TryParse(temp, out id);
                return id;
            }

            /// <summary>
            /// A failed parse leaves DateTime.MinValue, the value TryParse assigns on failure.
            /// Parsing follows the current culture, so how the stored day and month order is read
            /// depends on the machine's settings.
            /// </summary>
            public DateTime GetDateTimePreference(string key)
            {
                string temp = GetPreference(key).NullSafeTrim();

                DateTime id;
                DateTime.TryParse(temp, out id);

                return id;
            }

            public bool GetDefaultSheriffPosting()
            {
                return GetBoolPreference("DefaultSheriffPosting");
            }

            public bool GetDistributeMultiCaseOverageEvenly()
            {
                return GetBoolPreference("DistributeMultiCaseOverageEvenly");
            }

            public bool GetPromptForAdRateWhenPayingFromDeposit()
            {
                return GetBoolPreference("PromptForAdRateWhenPayingFromDeposit");
            }

            public int GetAuctionAutoAddDatesOffset()
            {
                return GetIntPreference("AuctionAutoAddDatesOffset");
            }


            public string GetOCRBlackList()
            {
                return GetPreference("OCRBlackList").NullSafeTrim();
            }


            public bool GetAllowFreeFormTasks()
            {
                return GetBoolPreference("AllowFreeFormTasks");
            }

            public bool GetAllowFreeFormDocuments()
            {
                return GetBoolPreference("AllowFreeFormDocuments");
            }

            public int GetDefaultPagesToRecord()
            {
                return GetIntPreference("DefaultPagesToRecord");
            }

            public bool GetWaitForFirstAddDateToSendToOnlineAuction()
            {
                return GetBoolPreference("WaitForFirstAddDateToSendToOnlineAuction");
            }

            public bool GetApplicantUsesDefaultMailSettings()
            {
                return GetBoolPreference("ApplicantUsesDefaultMailSettings");
            }

            public string GetDefaultPropertyState()
            {
                return GetPreference("DefaultPropertyState").NullSafeTrim();
            }

            public int GetUpdateApplicantBillFeeDatesTrigger()
            {
                return GetIntPreference("UpdateApplicantBillFeeDatesTrigger");
            }

            public string GetOnlineAuctionLocation()
            {
                return GetPreference("OnlineAuctionLocation").NullSafeTrim();
            }

            public long GetOnlineAuctionCashierUserID()
            {
                return GetLongPreference("OnlineAuctionCashierUserID");
            }

            /// <summary>
            /// Maps the stored number to the enum only when it equals the UNC or FTP member's
            /// number; every other number, including the 0 from unparsable text unless one of those
            /// members is 0, gives Unknown, so no undefined enum value escapes.
            /// </summary>
            public OnlineAuctionSource OnlineAuctionSource
            {
                get
                {
                    int val = GetIntPreference("OnlineAuctionSource");
                    switch (val)
                    {
                        case (int)OnlineAuctionSource.UNC:
                            return OnlineAuctionSource.UNC;
                        case (int)OnlineAuctionSource.FTP:
                            return OnlineAuctionSource.FTP;
                        default:
                            return Custom.OnlineAuction.OnlineAuctionSource.Unknown;
                    }
                    
                }
            }

            /// <summary>
            /// Reads the row keyed OnlineAuctionSourceUseUNCSecurity, so that is the key to set for
            /// this property.
            /// </summary>
            public bool OnlineAuctionSourceUNCUseUNCSecurity
            {
                get
                {
                    return GetBoolPreference("OnlineAuctionSourceUseUNCSecurity");
                }
            }

            public string OnlineAuctionSourceUNCUsername
            {
                get
                {
                    return GetPreference("OnlineAuctionSourceUNCUsername").NullSafeTrim();
                }
            }

            public string OnlineAuctionSourceUNCPassword
            {
                get { return GetPreference("OnlineAuctionSourceUNCPassword").NullSafeTrim(); }
            }
            public string OnlineAuctionSourceUNCDomain
            {
                get { return GetPreference("OnlineAuctionSourceUNCDomain").NullSafeTrim(); }
            }

            /// <summary>
            /// Adds a trailing backslash to a non-empty path so a file name can be appended
            /// directly; example: C:\Submit becomes C:\Submit\, while an unset key stays empty and
            /// callers can still test for that.
            /// </summary>
            public string OnlineAuctionSourceUNCPathtoSubmitCases
            {
                get {
                    string temp = GetPreference("OnlineAuctionSourceUNCPathtoSubmitCases").NullSafeTrim();
                    if (!temp.IsEmpty() && !temp.EndsWith("\\"))
                    {
                        temp = temp + "\\";
                    }
                    
                    return temp; }
            }

            /// <summary>
            /// Same trailing-backslash rule as the submit path above.
            /// </summary>
            public string OnlineAuctionSourceUNCPathtoReceiveAuctionResults
            {
                get { 
                    string temp = GetPreference("OnlineAuctionSourceUNCPathtoReceiveAuctionResults").NullSafeTrim();
                    if (!temp.IsEmpty() && !temp.EndsWith("\\"))
                    {
                        temp = temp + "\\";
                    }
                    
                    return temp; }
            }

            public bool OnlineAuctionSourceFTPUsePassive
            {
                get {
                    return GetBoolPreference("OnlineAuctionSourceFTPUsePassive");
                }
            }

            public string OnlineAuctionSourceFTPUsername
            {
                get { return GetPreference("OnlineAuctionSourceFTPUsername").NullSafeTrim(); }
            }

            public string OnlineAuctionSourceFTPPassword
            {
                get { return GetPreference("OnlineAuctionSourceFTPPassword").NullSafeTrim(); }
            }
            public string OnlineAuctionSourceFTPURL
            {
                get { return GetPreference("OnlineAuctionSourceFTPURL").NullSafeTrim(); }
            }

            /// <summary>
            /// Makes a non-empty path start and end with '/': "in/cases" first becomes "in/cases/"
            /// and then "/in/cases/", "/" stays "/", and an unset key stays empty. The end slash is
            /// added before the start slash, but each check looks at a different end, so the order
            /// does not change the result.
            /// </summary>
            public string OnlineAuctionSourceFTPFilePathToSubmitCases
            {
                get
                {
                    string temp = GetPreference("OnlineAuctionSourceFTPFilePathToSubmitCases").NullSafeTrim();
                    if (!temp.IsEmpty() && !temp.EndsWith("/"))
                    {
                        temp = temp + "/";
                    }
                    if (!temp.IsEmpty() && !temp.StartsWith("/"))
                    {
                        temp = "/" + temp;
                    }

                    return temp;
                }
            }

            /// <summary>
            /// Same leading and trailing slash rule as the FTP submit path.
            /// </summary>
            public string OnlineAuctionSourceFTPFilePathToReceiveAuctionResults
            {
                get
                {
                    string temp = GetPreference("OnlineAuctionSourceFTPFilePathToReceiveAuctionResults").NullSafeTrim();
                    if (!temp.IsEmpty() && !temp.EndsWith("/"))
                    {
                        temp = temp + "/";
                    }
                    if (!temp.IsEmpty() && !temp.StartsWith("/"))
                    {
                        temp = "/" + temp;
                    }

                    return temp;
                }
            }

            public bool OnlineAuctionSourceFTPUseSSL
            {
                get
                {
                    return GetBoolPreference("OnlineAuctionSourceFTPUseSSL");
                }
            }

            /// <summary>
            /// DateTime.MinValue when the row is missing or its text does not parse.
            /// </summary>
            public DateTime OnlineAuctionSendStartDate
            {
                get
                {
                    return GetDateTimePreference("OnlineAuctionSendStartDate");
                }   
                
            }

            /// <summary>
            /// Same trailing-backslash rule as the UNC paths.
            /// </summary>
            public string OnlineAuctionOutbox
            {
                get
                {
                    string temp = GetPreference("OnlineAuctionOutbox").NullSafeTrim();
                    if (!temp.IsEmpty() && !temp.EndsWith("\\"))
                    {
                        temp = temp + "\\";
                    }

                    return temp;
                }
            }

            

            public bool OnlineAuctionLookupBidderByInternalID
            {
                get
                {
                    return GetBoolPreference("OnlineAuctionLookupBidderByInternalID");
                }
            }

            public bool ShowTaxCollectorPullInData
            {
                get
                {
                    return GetBoolPreference("ShowTaxCollectorPullInData");
                }
            }

            public bool ShowLOLAPurchasePriceOnWeb
            {
                get
                {
                    return GetBoolPreference("ShowLOLAPurchasePriceOnWeb");
                }
            }

            /// <summary>
            /// When no key is stored, this falls back to a fixed built-in value, so an unset row
            /// still yields that value.
            /// </summary>
            public string OnlineAuctionSourceFTPSSHKey
            {
                get
                {
                    string sshKey = GetPreference("OnlineAuctionSourceFTPSSHKey").NullSafeTrim();
                    if (sshKey.IsEmpty())
                    {
                        sshKey = "ssh-rsa 2048 98:3c:bd:7d:ac:ae:3a:16:14:3b:3d:ce:7c:0b:05:fe";
                    }
                    return sshKey;
                }
            }
            public string DUNSNumber
            {
                get
                {
                    return GetPreference("DUNSNumber").NullSafeTrim();
                }
            }
            public bool OnlineAuctionReviewFirst
            {
                get
                {
                    return GetBoolPreference("OnlineAuctionReviewFirst");
                }
            }

            public bool AppendReportImages
            {
                get
                {
                    return GetBoolPreference("AppendReportImages");
                }
            }

            public bool EnterNewCaseNumbers
            {
                get
                {
                    return GetBoolPreference("EnterNewCaseNumbers");
                }
            }

            public string AddNewPartyType
            {
                get
                {
                    return GetPreference("AddNewPartyType").NullSafeTrim();
                }
            }

            public bool OnlineAuctionReviewPaymentsFirst
            {
                get
                {
                    return GetBoolPreference("OnlineAuctionReviewPaymentsFirst");
                }
            }

            public bool DefaultNonLocalSheriffCertifiedMail
            {
                get
                {
                    return GetBoolPreference("DefaultNonLocalSheriffCertifiedMail");
                }
            }

            public bool AddStruckFeesForNoBidAuctions
            {
                get
                {
                    return GetBoolPreference("AddStruckFeesForNoBidAuctions");
                }
            }

            public bool AddNewOwnerNoBidAuctions
            {
                get
                {
                    return GetBoolPreference("AddNewOwnerNoBidAuctions");
                }
            }

            /// <summary>
            /// Seven numbered line flags and a total-certified flag are read independently; each is
            /// false unless its own row parses as true.
            /// </summary>
            public bool DisburseCountyHeldLine1ToTaxCollector
            {
                get
                {
                    return GetBoolPreference("DisburseCountyHeldLine1ToTaxCollector");
                }
            }

            public bool DisburseCountyHeldLine2ToTaxCollector
            {
                get
                {
                    return GetBoolPreference("DisburseCountyHeldLine2ToTaxCollector");
                }
            }

            public bool DisburseCountyHeldLine3ToTaxCollector
            {
                get
                {
                    return GetBoolPreference("DisburseCountyHeldLine3ToTaxCollector");
                }
            }

            public bool DisburseCountyHeldLine4ToTaxCollector
            {
                get
                {
                    return GetBoolPreference("DisburseCountyHeldLine4ToTaxCollector");
                }
            }

            public bool DisburseCountyHeldLine5ToTaxCollector
            {
                get
                {
                    return GetBoolPreference("DisburseCountyHeldLine5ToTaxCollector");
                }
            }

            public bool DisburseCountyHeldLine6ToTaxCollector
            {
                get
                {
                    return GetBoolPreference("DisburseCountyHeldLine6ToTaxCollector");
                }
            }

            public bool DisburseCountyHeldLine7ToTaxCollector
            {
                get
                {
                    return GetBoolPreference("DisburseCountyHeldLine7ToTaxCollector");
                }
            }

            public bool DisburseCountyHeldTotalCertifiedToTaxCollector
            {
                get
                {
                    return GetBoolPreference("DisburseCountyHeldTotalCertifiedToTaxCollector");
                }
            }

            public bool ERecordNoSendCaseNumAndParcel
            {
                get
                {
                    return GetBoolPreference("ERecordNoSendCaseNumAndParcel");
                }
            }

            /// <summary>
            /// The key is written in lower case here, which makes no difference because
            /// GetPreference compares keys case-insensitively.
            /// </summary>
            public string EscrowCasenumberFormat
            {
                get
                {
                    return GetPreference("escrowcasenumberformat").NullSafeTrim();
                }
            }

            public bool EnterNewEscrowCaseNumbers
            {
                get
                {
                    return GetBoolPreference("EnterNewEscrowCaseNumbers");
                }
            }

            public bool ShowAuctionDateReminder
            {
                get
                {
                    return GetBoolPreference("ShowAuctionDateReminder");
                }
            }

            public bool ShowOverrideAuditWindow
            {
                get
                {
                    return GetBoolPreference("ShowOverrideAuditWindow");
                }
            }

            /// <summary>
            /// Decodes the stored value as Base64 bytes; text that is not valid Base64 makes
            /// FromBase64String throw, the exception is swallowed, and the method returns null, so
            /// callers have to check for null.
            /// </summary>
            public byte[] GetCountyLogoBytes()
            {
                byte[] imageInBytes = null;
                string enc = GetPreference("CountyLogo").NullSafeTrim();

                try
                {
                    imageInBytes = Convert.FromBase64String(enc);
                }
                catch
                {
                }

                return imageInBytes;
            }

            public bool AddSheriffAddressesForPostings
            {
                get
                {
                    return GetBoolPreference("AddSheriffAddressesForPostings");
                }
            }

            public bool OpenCaseRefreshLedgerBalance
            {
                get
                {
                    return GetBoolPreference("OpenCaseRefreshLedgerBalance");
                }
            }

            /// <summary>
            /// Decimal cutoff that reads as 0 when unset or unparsable.
            /// </summary>
            public decimal OverPaymentClerkKeepCutoff
            {
                get
                {
                    return GetDecimalPreference("OverPaymentClerkKeepCutoff");
                }
            }

            public string DefaultPaymentTypeCode
            {
                get { return GetPreference("DefaultPaymentTypeCode").NullSafeTrim(); }
            }

            public int ReportGridPrintPreview
            {
                get
                {
                    return GetIntPreference("ReportGridPrintPreview");
                }
            }

            public int RoundingRule
            {
                get
                {
                    return GetIntPreference("RoundingRule");
                }
            }

            /// <summary>
            /// Only 0 selects ToEven; any other number selects AwayFromZero. Because an unset or
            /// unparsable RoundingRule reads as 0, the default is ToEven; example: "1" or "2" gives
            /// AwayFromZero.
            /// </summary>
            public RoundingTieBreakingRule RoundingRuleMethod { get {
                if (RoundingRule == 0)
                    return RoundingTieBreakingRule.ToEven;
                else
                    return  RoundingTieBreakingRule.AwayFromZero;
                } }

            /// <summary>
            /// One int setting drives two flags: 1 turns on AutoSetRedaction, 2 turns on
            /// PromptToSetRedaction, and 0 or any other value turns on neither, so the two are
            /// never true together.
            /// </summary>
            public int AutoSetRedactionStatus
            {
                get
                {
                    return GetIntPreference("AutoSetRedactionStatus");
                }
            }

            public bool AutoSetRedaction
            {
                get
                {
                    return AutoSetRedactionStatus == 1;
                }
            }

            public bool PromptToSetRedaction
            {
                get
                {
                    return AutoSetRedactionStatus == 2;
                }
            }

            public bool ShowSendToRedaction
            {
                get
                {
                    return GetBoolPreference("ShowSendToRedaction");
                }
            }

            /// <summary>
            /// Unlike most string getters here, the redaction values are returned without
            /// NullSafeTrim, so surrounding spaces are kept and a row with a null value returns
            /// null.
            /// </summary>
            public string RedactionProviderEndpoint
            {
                get
                {
                    return GetPreference("RedactionProviderEndpoint");
                }
            }

            public string RedactionProviderSubscriberId
            {
                get
                {
                    return GetPreference("RedactionProviderSubscriberId");
                }
            }

            public string RedactionProviderUserId
            {
                get
                {
                    return GetPreference("RedactionProviderUserId");
                }
            }

            public string RedactionProviderPassword
            {
                get
                {
                    return GetPreference("RedactionProviderPassword");
                }
            }

            public string RedactionProviderMetadataUserId
            {
                get
                {
                    return GetPreference("RedactionProviderMetadataUserId");
                }
            }

            public string RedactionProviderLocation
            {
                get
                {
                    return GetPreference("RedactionProviderLocation");
                }
            }

            public bool RedactionProviderUseValidation
            {
                get
                {
                    return GetBoolPreference("RedactionProviderUseValidation");
                }
            }

            public DateTime RedactionProviderStartDate
            {
                get
                {
                    return GetDateTimePreference("RedactionProviderStartDate");
                }
            }

            public int RedactionProviderSendDelay
            {
                get
                {
                    return GetIntPreference("RedactionProviderSendDelay");
                }
            }

            public string RedactionProvider
            {
                get
                {
                    return GetPreference("RedactionProvider");
                }
            }

            public string SMTPServer
            {
                get
                {
                    return GetPreference("SMTPServer").NullSafeTrim();
                }
            }

            /// <summary>
            /// Exposed as raw text; GetSMTPSettings parses it into an int on its own.
            /// </summary>
            public string SMTPPort
            {
                get
                {
                    return GetPreference("SMTPPort").NullSafeTrim();
                }
            }

            public string SMTPUser
            {
                get
                {
                    return GetPreference("SMTPUser").NullSafeTrim();
                }
            }

            public string SMTPPassword
            {
                get
                {
                    return GetPreference("SMTPPassword").NullSafeTrim();
                }
            }

            public string SMTPFromAddress
            {
                get
                {
                    return GetPreference("SMTPFromAddress").NullSafeTrim();
                }
            }

            public string SMTPFromName
            {
                get
                {
                    return GetPreference("SMTPFromName").NullSafeTrim();
                }
            }

            public bool SMTPEnableSsl
            {
                get
                {
                    return GetBoolPreference("SMTPEnableSsl");
                }
            }

            /// <summary>
            /// Gathers the values the SMTP properties expose into one SMTPSettings object.
            /// EnableSsl follows bool.TryParse, so only "true" in any letter case turns it on.
            /// </summary>
            public SMTPSettings GetSMTPSettings()
            {
                SMTPSettings set = new SMTPSettings();


                set.Server = GetPreference("SMTPServer").NullSafeTrim();
                // Parsed here from the same SMTPPort row; unset or non-numeric text gives port 0.
                string target = GetPreference("SMTPPort").NullSafeTrim();
                int port = 0;
                int.TryParse(target, out port);
                set.Port = port;


                set.User = GetPreference("SMTPUser").NullSafeTrim();
                set.Password = GetPreference("SMTPPassword").NullSafeTrim();
                set.FromAddress = GetPreference("SMTPFromAddress").NullSafeTrim();
                set.FromName = GetPreference("SMTPFromName").NullSafeTrim();
                set.EnableSsl = SMTPEnableSsl;

                return set;

            }

            /// <summary>
            /// Enum.IsDefined guards the cast: a stored number with no matching member returns None
            /// instead of an undefined enum value. Unset text reads as 0, which passes through only
            /// if 0 is a defined member.
            /// </summary>
            public NSFOption NSFOption
            {
                get
                {
                    int tempint =  GetIntPreference("NSFOption");

                    if(Enum.IsDefined(typeof(NSFOption), tempint))
                    {
                        return (NSFOption)tempint;
                    }
                    return NSFOption.None;
                }
            }

            public bool ValidateAgentsForBadChecks
            {
                get
                {
                    return GetBoolPreference("ValidateAgentsForBadChecks");
                }
            }

            /// <summary>
            /// County fields are returned untrimmed and can be null when the matching row's value
            /// is null; only a missing key gives an empty string.
            /// </summary>
            public string GetCountyName()
            {
                return GetPreference("CountyName");
            }

            public string GetCountyTitle()
            {
                return GetPreference("CountyTitle");
            }

            public string GetCountyClerk()
            {
                return GetPreference("CountyClerk");
            }

            public string GetCountyAddress1()
            {
                return GetPreference("CountyAddress1");
            }

            public string GetCountyAddress2()
            {
                return GetPreference("CountyAddress2");
            }

            public string GetCountyCity()
            {
                return GetPreference("CountyCity");
            }

            public string GetCountyState()
            {
                return GetPreference("CountyState");
            }
            public string GetCountyZip()
            {
                return GetPreference("CountyZip");
            }

            public string GetCountyPhone()
            {
                return GetPreference("CountyPhone");
            }

            public string GetCountyEmail()
            {
                return GetPreference("CountyEmail");
            }
           

            public decimal CutoffImageThreshold
            {
                get
                {
                    return GetDecimalPreference("CutoffImageThreshold");
                }
            }

            /// <summary>
            /// Parses the raw, untrimmed value; an unset or unparsable value gives
            /// DateTime.MinValue.
            /// </summary>
            public DateTime NoStampBeforeDate()
            {
                string date = GetPreference("NoStampBeforeDate");
                DateTime dt = DateTime.MinValue;
                DateTime.TryParse(date, out dt);

                return dt;
            }

            public bool StampDocumentImagesOnAdd
            {
                get
                {
                    return GetBoolPreference("StampDocumentImagesOnAdd");
                }
            }

            /// <summary>
            /// Reads the same key as StampDocumentImagesOnAdd but compares its NullSafeTrimToLower
            /// form with "erecordonly". When the row holds that text, StampDocumentImagesOnAdd is
            /// false because bool.TryParse rejects it, while this property is true; with "true" the
            /// reverse holds.
            /// </summary>
            public bool StampDocumentImagesOnAddErecordOnly
            {
                get
                {
                    return GetPreference("StampDocumentImagesOnAdd").NullSafeTrimToLower() == "erecordonly";
                }
            }

            public bool ShowDepositID
            {
                get
                {
                    return GetBoolPreference("ShowDepositID");
                }
            }


            public bool EnforcePeopleSoftFieldLengths
            {
                get
                {
                    return GetBoolPreference("EnforcePeopleSoftFieldLengths");
                }
            }

            public bool ApplicantPayAuctionFromFundsEnabled
            {
                get
                {
                    return GetBoolPreference("ApplicantPayAuctionFromFundsEnabled");
                }
            }

            public string ApplicantPayAuctionFromFundsPaymentType
            {
                get
                {
                    return GetPreference("ApplicantPayAuctionFromFundsPaymentType").NullSafeTrim();
                }
            }

            public int ApplicantPayAuctionFromFundsPartyLookupId
            {
                get
                {
                    return GetIntPreference("ApplicantPayAuctionFromFundsPartyLookupId");
                }
            }

            public string ApplicantPayAuctionFromFundsCheckRequestType
            {
                get
                {
                    return GetPreference("ApplicantPayAuctionFromFundsCheckRequestType").NullSafeTrim();
                }
            }
            
            public bool AutoImageReceiptOnPost
            {
                get
                {
                    return GetBoolPreference("AutoImageReceiptOnPost");
                }
            }
            
            public int ReceiptNumberFormat
            {
                get
                {
                    return GetIntPreference("ReceiptNumberFormat");
                }
            }

            /// <summary>
            /// Maps the stored number to ReceiptNumberDotPostedCount or ReceiptNumberAlpha when it
            /// equals that member's number; any other number gives JustReceiptNumber.
            /// </summary>
            public ReceiptNumberDisplayFormat ReceiptNumberDisplayFormatEnum
            {
                get
                {
                    switch (ReceiptNumberFormat)
                    {
                        case (int)ReceiptNumberDisplayFormat.ReceiptNumberDotPostedCount:
                            return ReceiptNumberDisplayFormat.ReceiptNumberDotPostedCount;
                        case (int)ReceiptNumberDisplayFormat.ReceiptNumberAlpha:
                            return ReceiptNumberDisplayFormat.ReceiptNumberAlpha;
                        default:
                            return ReceiptNumberDisplayFormat.JustReceiptNumber;
                    }
                }
            }

            public bool ShowCaptchaOnWeb
            {
                get
                {
                    return GetBoolPreference("ShowCaptchaOnWeb");
                }
            }

            public bool CheckImageIntegrity
            {
                get
                {
                    return GetBoolPreference("CheckImageIntegrity");
                }
            }

            public bool ShowSurplusFields
            {
                get
                {
                    return GetBoolPreference("ShowSurplusFields");
                }
            }

            public bool ShowSurplusFieldsUseOldSurplusSearch
            {
                get
                {
                    return GetBoolPreference("ShowSurplusFieldsUseOldSurplusSearch");
                }
            }

            public bool ShowPartyAddressSequence
            {
                get
                {
                    return GetBoolPreference("ShowPartyAddressSequence");
                }
            }

            public bool ShowInSurplusVisible
            {
                get
                {
                    return GetBoolPreference("ShowInSurplusVisible");
                }
            }

            public bool ShowNewOwnerFieldsForAuction
            {
                get
                {
                    return GetBoolPreference("ShowNewOwnerFieldsForAuction");
                }
            }

            public bool AllowMultipleDepositPayments
            {
                get
                {
                    return GetBoolPreference("AllowMultipleDepositPayments");
                }
            }

            

            public bool ShowRecertifyButton
            {
                get
                {
                    return GetBoolPreference("ShowRecertifyButton");
                }
            }

            public bool SetNewFeesToPreviousValues
            {
                get
                {
                    return GetBoolPreference("SetNewFeesToPreviousValues");
                }
            }

            public bool RequireCompleteTasksRight
            {
                get
                {
                    return GetBoolPreference("RequireCompleteTasksRight");
                }
            }

            public bool AllowReviseAndVoidingItemsInApprovalQueue
            {
                get
                {
                    return GetBoolPreference("AllowReviseAndVoidingItemsInApprovalQueue");
                }
            }

            public bool OnLineAccountingServiceActive
            {
                get
                {
                    return GetBoolPreference("OnLineAccountingServiceActive");
                }
            }

            public string CheckRequestNote
            {
                get
                {
                    return GetPreference("CheckRequestNote").NullSafeTrim();
                }
            }

            public string ReceiptNote
            {
                get
                {
                    return GetPreference("ReceiptNote").NullSafeTrim();
                }
            }

            public bool SynchFeeDatesForNewFees
            {
                get
                {
                    return GetBoolPreference("SynchFeeDatesForNewFees");
                }
            }

            public bool AutoSelectForeignMail
            {
                get
                {
                    return GetBoolPreference("AutoSelectForeignMail");
                }
            }

            public string PartyTypesToShowEscrowBalance
            {
                get
                {
                    return GetPreference("PartyTypesToShowEscrowBalance").NullSafeTrim();
                }
            }

            public bool ClearSheriffWhenVacantChecked
            {
                get
                {
                    return GetBoolPreference("ClearSheriffWhenVacantChecked");
                }
            }

            public bool AdjustmentsAffectCertifiedAmount
            {
                get
                {
                    return GetBoolPreference("AdjustmentsAffectCertifiedAmount");
                }
            }

            

            /// <summary>
            /// Reads as 0 when unset; a negative stored value passes through unchanged, unlike
            /// NumRecordsToCheckForAuctionResults, which clamps at 0.
            /// </summary>
            public long MaxSearchResults
            {
                get
                {
                    return GetLongPreference("MaxSearchResults");
                }
            }

            public bool TaxCollectorServiceActive
            {
                get
                {
                    return GetBoolPreference("TaxCollectorServiceActive");
                }
            }

            public bool MailIntegrationServiceActive
            {
                get
                {
                    return GetBoolPreference("MailIntegrationServiceActive");
                }
            }


            /// <summary>
            /// Same trailing-backslash rule as the other UNC paths; the archive and mail paths
            /// below follow it too.
            /// </summary>
            public string TaxCollectorImagesUNCPath
            {
                get
                {
                    string temp = GetPreference("TaxCollectorImagesUNCPath").NullSafeTrim();
                    if (!temp.IsEmpty() && !temp.EndsWith("\\"))
                    {
                        temp = temp + "\\";
                    }
                    return temp;
                }
            }

            public string TaxCollectorArchiveUNCPath
            {
                get
                {
                    string temp = GetPreference("TaxCollectorArchiveUNCPath").NullSafeTrim();
                    if (!temp.IsEmpty() && !temp.EndsWith("\\"))
                    {
                        temp = temp + "\\";
                    }
                    return temp;
                }
            }

            /// <summary>
            /// An empty trimmed value gives a space; otherwise the result is the first char of
            /// Left(1) applied to the trimmed value, which is read from the row a second time.
            /// </summary>
            public char TaxCollectorFileNameDelimiter
            {
                get
                {
                    if (String.IsNullOrEmpty(GetPreference("TaxCollectorFileNameDelimiter").NullSafeTrim()))
                    {
                        return ' ';
                    }
                    return GetPreference("TaxCollectorFileNameDelimiter").NullSafeTrim().Left(1).ToCharArray()[0];
                }
            }

            public string TaxCollectorFileFormats
            {
                get
                {
                    return GetPreference("TaxCollectorFileFormats").NullSafeTrim();
                }
            }

            public int TaxCollectorMonthsCheckToCreateNewCase
            {
                get 
                {
                    return GetIntPreference("TaxCollectorMonthsCheckToCreateNewCase");
                }
            }

            public string TaxCollectorImportStatusEmailList
            {
                get
                {
                    return GetPreference("TaxCollectorImportStatusEmailList").NullSafeTrim();
                }
            }

            public string TaxCollectorImportCaseNumberFormat
            {
                get
                {
                    return GetPreference("TaxCollectorImportCaseNumberFormat").NullSafeTrim();
                }
                    
            }

            public string MailImportUNCPath
            {
                get
                {
                    string temp = GetPreference("MailImportUNCPath").NullSafeTrim();
                    if (!temp.IsEmpty() && !temp.EndsWith("\\"))
                    {
                        temp = temp + "\\";
                    }
                    return temp;
                }
            }

            public string MailArchiveUNCPath
            {
                get
                {
                    string temp = GetPreference("MailArchiveUNCPath").NullSafeTrim();
                    if (!temp.IsEmpty() && !temp.EndsWith("\\"))
                    {
                        temp = temp + "\\";
                    }
                    return temp;
                }
            }

            public string MailExportUNCPath
            {
                get
                {
                    string temp = GetPreference("MailExportUNCPath").NullSafeTrim();
                    if (!temp.IsEmpty() && !temp.EndsWith("\\"))
                    {
                        temp = temp + "\\";
                    }
                    return temp;
                }
            }

            public string MailImportStatusEmailList
            {
                get
                {
                    return GetPreference("MailImportStatusEmailList").NullSafeTrim();
                }
            }

            public string MailImportDeliveredMailSuffix
            {
                get
                {
                    return GetPreference("MailImportDeliveredMailSuffix").NullSafeTrim();
                    
                }
            }

            public bool UseFileLabel
            {
                get
                {
                    return GetBoolPreference("UseFileLabel");
                }
            }

            /// <summary>
            /// Defined as the negation of UseFileLabel, so an unset or unparsable UseFileLabel
            /// means the case wording is used.
            /// </summary>
            public bool UseCaseLabel
            {
                get
                {
                    return !UseFileLabel;
                }
            }

            /// <summary>
            /// Picks the case or file wording from UseCaseLabel; CaseLabel and OpenActiveCaseLabel
            /// use the same switch, so all three labels change together.
            /// </summary>
            public string CaseNumberLabel
            {
                get
                {
                    if (UseCaseLabel)
                    {
                        return "Case #";
                    }
                    else
                    {
                        return "File #";
                    }
                }
            }

            public string CaseLabel
            {
                get
                {
                    if (UseCaseLabel)
                    {
                        return "Case";
                    }
                    else
                    {
                        return "File";
                    }
                }
            }

            public string OpenActiveCaseLabel
            {
                get
                {
                    if (UseCaseLabel)
                    {
                        return "Open Active Case";
                    }
                    else
                    {
                        return "Open Active File";
                    }
                }
            }

            public string DR513Line5Label
            {
                get
                {
                    return GetPreference("DR513Line5Label").NullSafeTrim();
                }
            }

            public string DR513Line16Label
            {
                get
                {
                    return GetPreference("DR513Line16Label").NullSafeTrim();
                }
            }

            public bool WaitForApplicantBillReceiptToSendToOnlineAuction
            {
                get
                {
                    return GetBoolPreference("WaitForApplicantBillReceiptToSendToOnlineAuction");
                }
            }

            public bool DefaultSearchStatusToSale
            {
                get
                {
                    return GetBoolPreference("DefaultSearchStatusToSale");
                }
            }

            public bool PreventApprovedCheckRequestsFromBeingDeniedVodied
            {
                get
                {
                    return GetBoolPreference("PreventApprovedCheckRequestsFromBeingDeniedVodied");
                }
            }

            public int UseABCPDFToConvertPDFsToTiffs
            {
                get
                {
                    return GetIntPreference("UseABCPDFToConvertPDFsToTiffs");
                }
            }

            /// <summary>
            /// Lower-case key, matched case-insensitively like every other lookup.
            /// </summary>
            public string MiscCasenumberFormat
            {
                get
                {
                    return GetPreference("misccasenumberformat").NullSafeTrim();
                }
            }

            public bool EnterNewMiscCaseNumbers
            {
                get
                {
                    return GetBoolPreference("EnterNewMiscCaseNumbers");
                }
            }

            /// <summary>
            /// Each tab flag reads its own key and falls back to false, so a missing row makes that
            /// property false.
            /// </summary>
            public bool MiscGeneralTabVisible
            {
                get
                {
                    return GetBoolPreference("MiscGeneralTabVisible");
                }
            }

            public bool MiscPartiesTabVisible
            {
                get
                {
                    return GetBoolPreference("MiscPartiesTabVisible");
                }
            }

            public bool MiscDocumentsTabVisible
            {
                get
                {
                    return GetBoolPreference("MiscDocumentsTabVisible");
                }
            }

            public bool MiscNotesTabVisible
            {
                get
                {
                    return GetBoolPreference("MiscNotesTabVisible");
                }
            }


            public bool MiscDR513TabVisible
            {
                get
                {
                    return GetBoolPreference("MiscDR513TabVisible");
                }
            }

            public bool MiscTasksTabVisible
            {
                get
                {
                    return GetBoolPreference("MiscTasksTabVisible");
                }
            }

            public bool MiscFeesTabVisible
            {
                get
                {
                    return GetBoolPreference("MiscFeesTabVisible");
                }
            }

            public bool MiscReceiptsTabVisible
            {
                get
                {
                    return GetBoolPreference("MiscReceiptsTabVisible");
                }
            }

            public bool MiscCheckRequestsTabVisible
            {
                get
                {
                    return GetBoolPreference("MiscCheckRequestsTabVisible");
                }
            }

            public bool MiscLedgerTabVisible
            {
                get
                {
                    return GetBoolPreference("MiscLedgerTabVisible");
                }
            }

            public bool MiscClaimsTabVisible
            {
                get
                {
                    return GetBoolPreference("MiscClaimsTabVisible");
                }
            }

            public bool MiscCaseUpdatesLedgerBalance
            {
                get
                {
                    return GetBoolPreference("MiscCaseUpdatesLedgerBalance");
                }
            }

            public bool CheckForOverdueTasks
            {
                get
                {
                    return GetBoolPreference("CheckForOverdueTasks");
                }
            }

            public bool CheckForAuctionAlerts
            {
                get
                {
                    return GetBoolPreference("CheckForAuctionAlerts");
                }
            }

            /// <summary>
            /// Clamps negative values to 0; example: "-5" gives 0, "250" gives 250, and unset text
            /// also gives 0.
            /// </summary>
            public long NumRecordsToCheckForAuctionResults
            {
                get
                {
                    long ret = GetLongPreference("NumRecordsToCheckForAuctionResults");
                    if (ret < 0)
                    {
                        ret = 0;
                    }
                    return ret;
                }
            }

            public bool WebHideSurplus
            {
                get
                {
                    return GetBoolPreference("WebHideSurplus");
                }
            }

            public int ImageReceiptBuffer
            { 
                get
                {
                    return GetIntPreference("ImageReceiptBuffer");
                }
                
            }

            public string TaxCertificateNumberFormat
            {
                get
                {
                    return GetPreference("TaxCertificateNumberFormat").NullSafeTrim();
                }
            }
            /// <summary>
            /// Int range that reads as 0 when unset, read separately from the
            /// TaxCertificateNumberFormat text above.
            /// </summary>
            public int TaxCertificateNumberFormatRange
            {
                get
                {
                    return GetIntPreference("TaxCertificateNumberFormatRange");
                }
            }
        }
    }
}
#pragma warning restore 1591
