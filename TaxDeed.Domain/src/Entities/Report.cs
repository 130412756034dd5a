#region Module Documentation Information
//-----------------------------------------------------------------------
//Summary 		: Defines an entity for Report.
//Filename		: Report.cs
//-----------------------------------------------------------------------
#endregion

#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ExpressMath;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Collections.ObjectModel;
#endregion

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Report definition entity that supports data binding. Each stored property's setter goes
    /// through OnPropertyChanged, which sets Dirty and raises PropertyChanged. Other members derive
    /// values from Code, Description, ReportType, ReportGroup, ReportText and the ReportParameters
    /// collection. The rest copy the instance through a DTO round trip, read and write properties
    /// by name through reflection, or move the instance to and from XML.
    /// </summary>
    public class Report : INotifyPropertyChanged, ICoreLib
    {
        private bool _selected;

        #region PrimitiveProperties

        private long _id;
        private string _code;
        private string _description;
        private string _reportType;
        private string _reportText;
        private string _reportGroup;
        private string _rightName;
        private string _programControl;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        /// <summary>
        /// The nullable flags are read through GetValueOrDefault by the mail-integration members,
        /// so null behaves like false there.
        /// </summary>
        private bool? _active;
        private bool? _requireMailNumbers;
        private bool? _surplusMailing;
        private bool? _stampImage;

        private bool? _mailIntegrationOncePerAuction;
        private bool? _mailIntegrationRegularMail;
        private bool? _mailIntegrationCertifiedMail;
        private bool? _mailIntegrationForeignMail;
        #endregion

        #region Copy Methods
        public override string ToString()
        {
            return "Report: Id=" + Id + " Code= " + Code + " Description=" + Description;
        }
        /// <summary>
        /// Copy first, then zero the report Id and each parameter's Id and ReportId on the result.
        /// The loop throws if the copy's ReportParameters is null.
        /// </summary>
        public Report CopyWithoutIDs()
        {
            var q = Copy();
            q.Id = 0L;
            foreach (var qa in q.ReportParameters)
            {
                qa.Id = 0L;
                qa.ReportId = 0L;
            }
            return q;
        }
        public string MemoryCaseIds { get; set; }

        /// <summary>
        /// True when the text "(multi)" occurs anywhere in ReportGroup's CompareValue form;
        /// otherwise false.
        /// </summary>
        public bool ImageMultipleCasesAsSingleReport
        {
            get
            {
                if(ReportGroup.CompareValue().IndexOf("(multi)") > -1)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Derived from CombinedPartyType, so it is true exactly when that parse yields non-empty
        /// text.
        /// </summary>
        public bool CombinePartyTypes
        {
            get
            {
                return !CombinedPartyType.IsEmpty();
            }
        }
        /// <summary>
        /// Empty unless ReportGroup's CompareValue form contains "combinepartytype". Otherwise
        /// every parenthesis, the marker word and every colon are stripped from the
        /// NullSafeTrimToLower form of the group, and the rest is trimmed. For example
        /// "(combinepartytype:owner)" yields "owner". "(multi)(combinepartytype:owner)" yields
        /// "multiowner", because other text in the group is kept.
        /// </summary>
        public string CombinedPartyType
        {
            get
            {
                if(ReportGroup.CompareValue().IndexOf("combinepartytype") < 0)
                {
                    return "";
                }

                return ReportGroup.NullSafeTrimToLower().Replace("(", "").Replace(")", "").Replace("combinepartytype", "").Replace(":", "").NullSafeTrim();
            }
        }
        /// <summary>
        /// Asks every parameter to raise a "Visible" change so bound views re-read it;
        /// ReportParameters must not be null.
        /// </summary>
        public void RaiseParamsVisible()
        {
            foreach(ReportParameter rp in ReportParameters)
            {
                rp.RaisePropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Compares the NullSafeTrimToLower form of ReportType with "ssrs", so a null ReportType
        /// gives false here rather than an exception.
        /// </summary>
        public bool IsSSRS()
        {
            return ReportType.NullSafeTrimToLower() == "ssrs";
        }
        public string CodeAndDescription
        {
            get
            {
                return Code + " - " + Description;
            }
        }
        /// <summary>
        /// Maps ReportType to a file extension, ignoring case and surrounding spaces: " Crystal "
        /// gives "rpt". Any other type gives "", which IsSearchGridReport reads as a search grid
        /// report. Unlike IsSSRS, a null ReportType throws here because ToLower is called on it
        /// directly.
        /// </summary>
        public string GetReportExtension()
        {
            switch (ReportType.ToLower().Trim())
            {
                case "crystal":
                    return "rpt";
                case "ssrs":
                    return "rdl";
                case "telerik":
                    return "tel";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Built from Code, not Description. First the nine characters \ / : * ? &lt; &gt; | and "
        /// each become "_". Then any character the platform lists as invalid in file names or paths
        /// is removed. For example "TD/01:A" becomes "TD_01_A". A null Code throws.
        /// </summary>
        public string FileSafeDescription
        {
            get
            {
                string ret = Code;

                ret = ret.Replace("\\", "_").Replace("/", "_").Replace(":", "_").Replace("*", "_").Replace("?", "_").Replace("<", "_").Replace(">", "_").Replace("|", "_").Replace("\"", "_");
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    ret = ret.Replace(c.ToString(), "");
                }
                foreach (char c in Path.GetInvalidPathChars())
                {
                    ret = ret.Replace(c.ToString(), "");
                }
                return ret;
            }
        }
        /// <summary>
        /// Same text as SimpleFileSafeDescription with every space removed, so "Final Notice"
        /// becomes "FinalNotice".
        /// </summary>
        public string SimpleFileSafeDescriptionNoSpace
        {
            get
            {
                return SimpleFileSafeDescription.Replace(" ", "");
            }
        }
        /// <summary>
        /// Keeps only the text after the first colon of Description, trimmed, then applies the same
        /// replacements as FileSafeDescription. For example "NOT: Final Notice" becomes "Final
        /// Notice". The two appended spaces are trimmed away again. A null Description throws at
        /// Contains.
        /// </summary>
        public string SimpleFileSafeDescription
        {
            get
            {
                string ret = Description;
                if (ret.Contains(":"))
                {
                    ret = ret + "  ";
                    ret = ret.Substring(ret.IndexOf(":") + 1).NullSafeTrim();
                }

                ret = ret.Replace("\\", "_").Replace("/", "_").Replace(":", "_").Replace("*", "_").Replace("?", "_").Replace("<", "_").Replace(">", "_").Replace("|", "_").Replace("\"", "_");
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    ret = ret.Replace(c.ToString(), "");
                }
                foreach (char c in Path.GetInvalidPathChars())
                {
                    ret = ret.Replace(c.ToString(), "");
                }
                return ret;
            }
        }
        /// <summary>
        /// Parses a comma list between "&lt;restrict party code&gt;" and "&lt;/restrict party
        /// code&gt;" in the NullSafeTrimToLower form of ReportText. Both indexes and the substring
        /// come from that same form, so they stay aligned.
        /// </summary>
        public List<string> RestrictedPartyCodes
        {
            get
            {
                List<string> ret = new List<string>();
                var startIndex = ReportText.NullSafeTrimToLower().IndexOf("<restrict party code>");
                var endIndex = ReportText.NullSafeTrimToLower().IndexOf("</restrict party code>");
                // 21 is the length of the opening tag. For "x<restrict party code>ow,ap</restrict
                // party code>" the list is ["ow", "ap"].
                const int tagLength = 21;
                
                // Missing or reversed tags leave the list empty. Empty content between the tags
                // gives one empty entry.
                if(startIndex > -1 && endIndex > -1 && endIndex > startIndex)
                {
                    string csvList = ReportText.NullSafeTrimToLower().Substring(startIndex + tagLength, (endIndex - startIndex - tagLength));

                    // Entries are not trimmed, so "ow, ap" gives "ow" and " ap".
                    ret = csvList.Split(',').ToList();

                }
                return ret;
            }
        } 
        #endregion

        #region selected (checkbox for gridview)
        /// <summary>
        /// The setter raises PropertyChanged without touching Dirty, so ticking a grid row does not
        /// mark the report as changed.
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        }
        #endregion
        /// <summary>
        /// Each CR and each LF becomes a space, so a CRLF pair turns into two spaces.
        /// </summary>
        public string TrimmedText
        {
            get
            {
                return ReportText.NullSafeTrim().Replace("\r", " ").Replace("\n", " ");
            }
        }
        

        /// <summary>
        /// The ReportText setter only announces "ReportText", so views bound to TrimmedText refresh
        /// only when this is called after the text changes.
        /// </summary>
        public void OnReportTextChange()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("TrimmedText"));
            }
        }

        /// <summary>
        /// True when GetReportExtension returns "", meaning ReportType is not crystal, ssrs or
        /// telerik. A null ReportType throws through GetReportExtension.
        /// </summary>
        public bool IsSearchGridReport()
        {
            return GetReportExtension().IsEmpty();
        }
        public bool IsCrystalReport()
        {
            return GetReportExtension() == "rpt";
        }
        /// <summary>
        /// Fails only on a parameter that is explicitly Required and whose ParamValue is null,
        /// blank or "0". A null Required counts as optional, and an empty collection passes. For
        /// example a required parameter holding "0" makes this false.
        /// </summary>
        public bool ParametersAreSet
        {
            get
            {              
                foreach (var p in ReportParameters)
                {
                    if (p.ParamValue == null || p.ParamValue.Trim().Length == 0 || p.ParamValue.NullSafeTrim() == "0" )
                    {
                        if(p.Required.HasValue ? p.Required.Value : false)
                        {
                            
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Same test, limited to parameters named "caseid" ignoring case and surrounding spaces. A
        /// report with no such parameter returns true, so HasCaseParameter is needed to tell the
        /// two cases apart.
        /// </summary>
        public bool CaseParameterSet
        {
            get
            {
                var parameters = ReportParameters.Where(t => t.Parameter.NullSafeTrim().ToLower() == "caseid");
                foreach (var p in parameters)
                {
                    if (p.ParamValue == null || p.ParamValue.Trim().Length == 0 || p.ParamValue.NullSafeTrim() == "0")
                    {
                        if (p.Required.HasValue ? p.Required.Value : false)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// True as soon as any parameter name, trimmed and lowercased, equals "caseid".
        /// </summary>
        public bool HasCaseParameter
        {
            get
            {
                const string support = "caseid";
                foreach (var p in ReportParameters)
                {
                    if (p.Parameter.NullSafeTrim().ToLower() == support)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same rule as CaseParameterSet, applied to parameters named "partyaddressid"; true when
        /// none exist.
        /// </summary>
        public bool PartyAddressParameterSet
        {
            get
            {
                var parameters = ReportParameters.Where(t => t.Parameter.NullSafeTrim().ToLower() == "partyaddressid");
                foreach (var p in parameters)
                {
                    if (p.ParamValue == null || p.ParamValue.Trim().Length == 0 || p.ParamValue.NullSafeTrim() == "0")
                    {
                        if (p.Required.HasValue ? p.Required.Value : false)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        public bool HasPartyAddressParameter
        {
            get
            {
                const string support = "partyaddressid";
                foreach (var p in ReportParameters)
                {
                    if (p.Parameter.NullSafeTrim().ToLower() == support)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the trimmed value of the first parameter named "emailsubject". The foreach exits
        /// on its first item, so later duplicates are ignored, and no match gives "".
        /// </summary>
        public string EmailSubjectParameter
        {
            get
            {
                var parameters = ReportParameters.Where(t => t.Parameter.NullSafeTrim().ToLower() == "emailsubject");
                foreach (var p in parameters)
                {
                    return p.ParamValue.NullSafeTrim();
                }
                return "";
            }
        }
        /// <summary>
        /// Same first-match rule for "emailto".
        /// </summary>
        public string EmailToParameter
        {
            get
            {
                var parameters = ReportParameters.Where(t => t.Parameter.NullSafeTrim().ToLower() == "emailto");
                foreach (var p in parameters)
                {
                    return p.ParamValue.NullSafeTrim();
                }
                return "";
            }
        }
        /// <summary>
        /// Looks only at the first "emailsubject" parameter. It is true when that parameter's
        /// trimmed value is non-empty, and false when the value is empty or no such parameter
        /// exists. Required plays no part here.
        /// </summary>
        public bool EmailSubjectParameterSet
        {
            get
            {
                var parameters = ReportParameters.Where(t => t.Parameter.NullSafeTrim().ToLower() == "emailsubject");
                foreach (var p in parameters)
                {
                    return !p.ParamValue.NullSafeTrim().IsEmpty();
                }
                return false;
            }
        }
        public bool HasEmailSubjectParameter
        {
            get
            {
                const string support = "emailsubject";
                foreach (var p in ReportParameters)
                {
                    if (p.Parameter.NullSafeTrim().ToLower() == support)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Same first-match rule for "emailbody".
        /// </summary>
        public string EmailBodyParameter
        {
            get
            {
                var parameters = ReportParameters.Where(t => t.Parameter.NullSafeTrim().ToLower() == "emailbody");
                foreach (var p in parameters)
                {
                    return p.ParamValue.NullSafeTrim();
                }
                return "";
            }
        }
        /// <summary>
        /// Same as EmailSubjectParameterSet, for the first "emailbody" parameter.
        /// </summary>
        public bool EmailBodyParameterSet
        {
            get
            {
                var parameters = ReportParameters.Where(t => t.Parameter.NullSafeTrim().ToLower() == "emailbody");
                foreach (var p in parameters)
                {
                    return !p.ParamValue.NullSafeTrim().IsEmpty();
                }
                return false;
            }
        }
        public bool HasEmailBodyParameter
        {
            get
            {
                const string support = "emailbody";
                foreach (var p in ReportParameters)
                {
                    if (p.Parameter.NullSafeTrim().ToLower() == support)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public long FilterReportByPartyAddressID { get; set; }
        /// <summary>
        /// Returns the text after the first colon of the trimmed Description, trimmed again;
        /// without a colon the trimmed Description is returned. For example "NOT: Final Notice"
        /// gives "Final Notice", and "A:B:C" gives "B:C".
        /// </summary>
        public string SimpleDescription
        {
            get
            {
                
                string test = Description.NullSafeTrim();
                if (test.Contains(":"))
                {
                    test = test + "  ";
                    test = test.Substring(test.IndexOf(":") + 1).NullSafeTrim();
                }
                return test;
            }
        }
        /// <summary>
        /// Inverse of MailIntegrationOncePerAuction, with null read as false, so an unset flag
        /// yields true.
        /// </summary>
        public bool MailIntegrationOncePerCase
        {
            get
            {
                return !MailIntegrationOncePerAuction.GetValueOrDefault();

            }
        }

        /// <summary>
        /// True when any of the regular, certified or foreign mail flags is true; null flags count
        /// as false.
        /// </summary>
        public bool DoesMailIntegration
        {
            get
            {
                return MailIntegrationRegularMail.GetValueOrDefault() || MailIntegrationCertifiedMail.GetValueOrDefault() || MailIntegrationForeignMail.GetValueOrDefault();

            }
        }

        /// <summary>
        /// Raised by OnPropertyChanged, by the Selected setter and by OnReportTextChange.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Domain Utility Methods
        /// <summary>
        /// Assigned a new Guid in the constructor; it carries no DataMember attribute.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public Report DBSynch { get; set; }
        /// <summary>
        /// Replaces DBSynch with the result of Copy, which takes the current values through the DTO
        /// round trip.
        /// </summary>
        public void UpdateDBCopy()
        {
            this.DBSynch = this.Copy();
        }
        /// <summary>
        /// Looks up a public property by its exact, case-sensitive name and returns its value's
        /// ToString. Unknown names, indexers, null values and any exception all give "". For
        /// example "Active" holding true gives "True".
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                PropertyInfo pi = GetType().GetProperty(name);
                if (pi == null)
                {
                    return string.Empty;
                }

                ParameterInfo[] ipars = pi.GetIndexParameters();

                if (ipars != null && ipars.Count() > 0)
                {
                    return string.Empty;
                }
                var prop = pi.GetValue(this, null);
                if (prop == null)
                    return string.Empty;
                return prop.ToString();

            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Same lookup as GetPropByName, but the value is unboxed to DateTime. CreateDate works,
        /// and so does a ModifyDate with a value, since a boxed DateTime? unboxes as DateTime. A
        /// null ModifyDate gives "". A non-date property fails the cast, which is caught and gives
        /// "".
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                PropertyInfo pi = GetType().GetProperty(name);
                if (pi == null)
                    return string.Empty;

                ParameterInfo[] ipars = pi.GetIndexParameters();

                if (ipars != null && ipars.Count() > 0)
                {
                    return string.Empty;
                }
                var prop = pi.GetValue(this, null);
                if (prop == null)
                    return string.Empty;
                var dt = (DateTime)prop;
                // Month/day/year with 24-hour time to milliseconds. The "/" and ":" in a custom
                // format are culture-sensitive separators, so the output follows the current
                // culture.
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");

            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Assigns through the property's setter, so stored properties still mark Dirty and raise
        /// PropertyChanged. Unknown names, indexers, read-only properties and values of the wrong
        /// type end in a return or a swallowed exception, leaving the object unchanged.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                PropertyInfo pi = GetType().GetProperty(name);
                if (pi == null)
                    return;

                ParameterInfo[] ipars = pi.GetIndexParameters();

                if (ipars != null && ipars.Count() > 0)
                {
                    return;
                }

                pi.SetValue(this, value);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Copies by converting this instance to a ReportDTO and building a Report back from that
        /// DTO. CopyWithoutIDs and UpdateDBCopy both depend on it.
        /// </summary>
        public Report Copy()
        {
            var packet = TaxDeed.Domain.DTOs.ReportDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.ReportDTO.GetDomainEntityFromDTO(packet);
        }
        #endregion
        /// <summary>
        /// ReportParameters starts as an empty collection so the parameter members can enumerate it
        /// at once; its setter can still replace it with null.
        /// </summary>
        public Report()
        {
            InstanceID = Guid.NewGuid();
            ReportParameters = new ObservableCollection<ReportParameter>();
        }
        #region Primitive Properties

        /// <summary>
        /// Every stored property follows this pattern. The setter stores the value and calls
        /// OnPropertyChanged, which sets Dirty even when the new value equals the old one.
        /// </summary>
        [DataMember]
        public long Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        [DataMember]
        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
                OnPropertyChanged("Code");
            }
        }
        [DataMember]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
        /// <summary>
        /// Drives IsSSRS, GetReportExtension and through it IsSearchGridReport and IsCrystalReport.
        /// </summary>
        [DataMember]
        public string ReportType
        {
            get
            {
                return _reportType;
            }
            set
            {
                _reportType = value;
                OnPropertyChanged("ReportType");
            }
        }
        /// <summary>
        /// Setting this announces only "ReportText"; listeners to TrimmedText depend on
        /// OnReportTextChange.
        /// </summary>
        [DataMember]
        public string ReportText
        {
            get
            {
                return _reportText;
            }
            set
            {
                _reportText = value;
                OnPropertyChanged("ReportText");
            }
        }
        /// <summary>
        /// Read by ImageMultipleCasesAsSingleReport and CombinedPartyType, which look for marker
        /// text inside this value.
        /// </summary>
        [DataMember]
        public string ReportGroup
        {
            get
            {
                return _reportGroup;
            }
            set
            {
                _reportGroup = value;
                OnPropertyChanged("ReportGroup");
            }
        }
        [DataMember]
        public string RightName
        {
            get
            {
                return _rightName;
            }
            set
            {
                _rightName = value;
                OnPropertyChanged("RightName");
            }
        }
        [DataMember]
        public string ProgramControl
        {
            get
            {
                return _programControl;
            }
            set
            {
                _programControl = value;
                OnPropertyChanged("ProgramControl");
            }
        }
        [DataMember]
        public long CreateByUserId
        {
            get
            {
                return _createByUserId;
            }
            set
            {
                _createByUserId = value;
                OnPropertyChanged("CreateByUserId");
            }
        }
        [DataMember]
        public DateTime CreateDate
        {
            get
            {
                return _createDate;
            }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        [DataMember]
        public long? ModifyByUserId
        {
            get
            {
                return _modifyByUserId;
            }
            set
            {
                _modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }
        [DataMember]
        public DateTime? ModifyDate
        {
            get
            {
                return _modifyDate;
            }
            set
            {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }
        [DataMember]
        public bool? Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        [DataMember]
        public bool? RequireMailNumbers
        {
            get
            {
                return _requireMailNumbers;
            }
            set
            {
                _requireMailNumbers = value;
                OnPropertyChanged("RequireMailNumbers");
            }
        }
        [DataMember]
        public bool? SurplusMailing
        {
            get
            {
                return _surplusMailing;
            }
            set
            {
                _surplusMailing = value;
                OnPropertyChanged("SurplusMailing");
            }
        }

        [DataMember]
        public bool? StampImage
        {
            get
            {
                return _stampImage;
            }
            set
            {
                _stampImage = value;
                OnPropertyChanged("StampImage");
            }
        }
        [DataMember]
        public bool? MailIntegrationOncePerAuction
        {
            get
            {
                return _mailIntegrationOncePerAuction;
            }
            set
            {
                _mailIntegrationOncePerAuction = value;
                OnPropertyChanged("MailIntegrationOncePerAuction");
            }
        }
        [DataMember]
        public bool? MailIntegrationRegularMail
        {
            get
            {
                return _mailIntegrationRegularMail;
            }
            set
            {
                _mailIntegrationRegularMail = value;
                OnPropertyChanged("MailIntegrationRegularMail");
            }
        }
        [DataMember]
        public bool? MailIntegrationCertifiedMail
        {
            get
            {
                return _mailIntegrationCertifiedMail;
            }
            set
            {
                _mailIntegrationCertifiedMail = value;
                OnPropertyChanged("MailIntegrationCertifiedMail");
            }
        }
        [DataMember]
        public bool? MailIntegrationForeignMail
        {
            get
            {
                return _mailIntegrationForeignMail;
            }
            set
            {
                _mailIntegrationForeignMail = value;
                OnPropertyChanged("MailIntegrationForeignMail");
            }
        }

        #endregion

        #region Navigation Properties
        /// <summary>
        /// Navigation collection of the report's parameters. Every parameter-based member above
        /// enumerates it without a null check.
        /// </summary>
        public virtual ICollection<ReportParameter> ReportParameters { get; set; }

        #endregion

        #region TransientProperties

        /// <summary>
        /// Set to true by OnPropertyChanged; no member here sets it back to false, and changing it
        /// raises no event.
        /// </summary>
        private bool _dirty;
        public bool Dirty
        {
            get
            {
                return _dirty;
            }
            set
            {
                _dirty = value;
            }
        }

        /// <summary>
        /// Dirty is set before the event is raised, so handlers already see the report as changed.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            Dirty = true;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        /// <summary>
        /// Serializes the whole object with its runtime type through the shared Serializer; LoadXML
        /// reads the result back.
        /// </summary>
        public string ToXML()
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, GetType());
        }
        /// <summary>
        /// Writes to a temporary file first and then copies it into place, replacing any existing
        /// target file. The temporary file is always removed.
        /// </summary>
        public void SaveToXML(string file)
        {
            // Serializing before the temp file is created means a serialization failure leaves no
            // file behind.
            string img = ToXML();

            string temp = Path.GetTempFileName();
            try
            {
                File.WriteAllText(temp, img);
                File.Copy(temp, file, true);
            }
            finally
            {
                File.Delete(temp);
            }
        }

        /// <summary>
        /// Deserializes a Report from an XML string, the counterpart of ToXML.
        /// </summary>
        public static Report LoadXML(string xml)
        {
            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<Report>(xml);
        }
        /// <summary>
        /// Reads the whole file and deserializes it in the same way as LoadXML, reversing
        /// SaveToXML.
        /// </summary>
        public static Report LoadXMLFromFile(string file)
        {
            string contents = File.ReadAllText(file);

            return Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<Report>(contents);
        }


    }

}
