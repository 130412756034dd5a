/*
 * Describes one report parameter: its name, prompt, type name, required flag, combo-list source
 * and default, together with the value currently entered for it. ParamValue stores the raw string,
 * and its getter runs ParamValueAsString_Func. That method normalizes a stored value according to
 * ParameterType, or builds an initial value from DefaultValue when nothing is stored; date
 * defaults accept relative tokens such as today, yesterday and start or end of this or last month.
 * HasValue, IsImage, IsSignature and Visible are derived from these fields, and Visible also
 * depends on a static switch shared by every instance. Model setters mark Dirty and raise
 * PropertyChanged. The copy, snapshot, reflection and XML members work as they do on the other
 * entities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    #region Entity

	public class ReportParameter : INotifyPropertyChanged, ICoreLib
	{
        /// <summary>
        /// Raw text as last assigned. It is only read through ParamValueAsString_Func, which
        /// reformats it.
        /// </summary>
        private string _paramValue;
        /// <summary>
        /// Plain storage: assigning it neither marks the entity Dirty nor raises PropertyChanged.
        /// </summary>
        private List<byte> _comboListData;
        private long _id;
        private long? _reportId;
        private string _parameter;
        private string _prompt;
        private string _parameterType;
        private bool? _required;
        private string _comboListValue;
        private string _defaultValue;
        private long _createByUserId;
        private DateTime _createDate;
        private long? _modifyByUserId;
        private DateTime? _modifyDate;
        private bool _dirty;

        public ReportParameter CopyWithoutIDs()
        {
            var tmp = this.Copy();
            // Only Id is cleared; ReportId stays, so the copy still points at the same report.
            // Setting Id also marks the copy Dirty.
            tmp.Id = 0;
            
            return tmp;
        }
        
        public bool HasValue
        {
            get
            {
                // Reads through the normalizing getter, so an unset numeric parameter, which reads
                // as "0", counts as having no value. So does a numeric entry that failed to parse,
                // and a string parameter whose text is "0".
                if (!ParamValue.IsEmpty() && ParamValue.NullSafeTrim() != "0")
                    return true;
                return false;
            }
        }
        
        /// <summary>
        /// Unlike the unset path in ParamValueAsString_Func, this ignores the relative date tokens
        /// in DefaultValue and always uses the current date. For string types it returns "0" when
        /// the parameter name ends in id or amount. For example, a string parameter "CaseId" with
        /// no default gives "0", and "Comments" gives "".
        /// </summary>
        public string GetDefaultEmptyValue()
        {
            if (string.IsNullOrWhiteSpace(this.ParameterType))
                return string.Empty;
            // Type names are matched after ToLower; an unrecognized type falls through to the
            // empty string at the end.
            switch (ParameterType.ToLower())
            {
                case "string":
                    if (this.DefaultValue.IsEmpty())
                    {
                        // The suffix test is done on the CompareValue form of Parameter, not on
                        // the raw name.
                        if (this.Parameter.CompareValue().EndsWith("id") || this.Parameter.CompareValue().EndsWith("amount"))
                            return "0";
                        return "";
                    }
                    return this.DefaultValue;
                case "long":
                case "double":
                case "decimal":
                case "money":
                case "short":
                case "int32":
                case "int64":
                case "int":
                    return "0";
                case "date":
                    // The "/" in the pattern is the culture's date separator, and hh with tt gives
                    // a 12-hour time for datetime.
                    return DateTime.Now.ToString("MM/dd/yyyy");
                case "datetime":
                    return DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
            }
            return "";
        }
        /// <summary>
        /// Derived on every read: it is null when there are no bytes, otherwise it is the Base64
        /// text of the current bytes.
        /// </summary>
        public string ImageBase64 { get { return this.ImageBytes == null ? null : Convert.ToBase64String(this.ImageBytes); } }
        public byte[] ImageBytes { get; set; }
        public List<string> AllSelect { get; set; }
        /// <summary>
        /// Signature parameters count as images too, so code that checks IsImage also handles
        /// signatures.
        /// </summary>
        public bool IsImage { get { return this.ParameterType.CompareValue() == "image" || this.IsSignature; } }
        public bool IsSignature { get { return this.ParameterType.CompareValue() == "signature"; } }
        public string ParamValue
        {
            get
            {
                // Every read recomputes the value, so the result can change with ParameterType,
                // DefaultValue or the clock even when the stored text has not changed.
                return ParamValueAsString_Func();
            }
            set
            {
                // Unlike the model setters, this raises PropertyChanged directly and does not set
                // Dirty.
                this._paramValue = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(ParamValue)));
            }
        }
        /// <summary>
        /// Lets outside code raise notifications for derived properties such as ParamValue or
        /// HasValue without changing any state.
        /// </summary>
        public void RaisePropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        public string ParamValueAsString_Func()
        {
            string rtn = string.Empty;
            string initRtn = string.Empty;
            // Set only in the unset branch. It picks which of rtn or initRtn is returned.
            bool gotRtn = false;
            if (_paramValue != null)
            {
                // Each numeric case parses with TryParse and prints the result, so unparsable text
                // becomes "0". For example, "12abc" on an int parameter reads back as "0", and "
                // 42" reads back as "42".
                switch (ParameterType.ToLower())
                {
                    case "string":
                        rtn = _paramValue.ToString();
                        break;
                    case "long":
                        long ln = 0;
                        long.TryParse(_paramValue.ToString(), out ln);
                        rtn = ln.ToString();
                        break;
                    case "double":
                        // The double type is parsed and printed as decimal, the same as decimal
                        // and money.
                        decimal db = 0;
                        decimal.TryParse(_paramValue.ToString(), out db);
                        rtn = db.ToString();
                        break;
                    case "decimal":
                        decimal dc = 0;
                        decimal.TryParse(_paramValue.ToString(), out dc);
                        rtn = dc.ToString();
                        break;
                    case "money":
                        decimal mn = 0;
                        decimal.TryParse(_paramValue.ToString(), out mn);
                        rtn = mn.ToString();
                        break;
                    case "short":
                        short sh = 0;
                        short.TryParse(_paramValue.ToString(), out sh);
                        rtn = sh.ToString();
                        break;
                    case "int32":
                        int it32 = 0;
                        int.TryParse(_paramValue.ToString(), out it32);
                        rtn = it32.ToString();
                        break;
                    case "int64":
                        long lg = 0;
                        long.TryParse(_paramValue.ToString(), out lg);
                        rtn = lg.ToString();
                        break;
                    case "int":
                        int it = 0;
                        int.TryParse(_paramValue.ToString(), out it);
                        rtn = it.ToString();
                        break;
                    case "date":
                        DateTime dt = DateTime.MinValue;
                        // A failed parse leaves DateTime.MinValue, which prints as 01/01/0001. Any
                        // time part is dropped by the date-only format.
                        DateTime.TryParse(_paramValue.ToString(), out dt);
                        rtn = dt.ToString("MM/dd/yyyy");
                        break;
                    case "datetime":
                        DateTime dtm = DateTime.MinValue;
                        DateTime.TryParse(_paramValue.ToString(), out dtm);
                        rtn = dtm.ToString("MM/dd/yyyy hh:mm:ss tt");
                        break;
                    case "image":
                    case "signature":
                        rtn = _paramValue.ToString();
                        break;
                    default:
                        // Image, signature and unknown types return the stored text unchanged.
                        rtn = _paramValue.ToString();
                        break;
                }
            }
            else
            {
                // With no stored value and no type there is nothing to build a default from, so
                // the result is empty.
                if (string.IsNullOrWhiteSpace(this.ParameterType))
                    return string.Empty;
                switch (ParameterType.ToLower())
                {
                    case "string":
                        if (this.DefaultValue.IsEmpty())
                            initRtn = "";
                        else
                            initRtn = this.DefaultValue;
                        break;
                    case "long":
                    case "double":
                    case "decimal":
                    case "money":
                    case "short":
                    case "int32":
                    case "int64":
                    case "int":
                        initRtn = "0";
                        break;
                    case "date":
                        // Relative tokens are matched on DefaultValue's CompareValue form.
                        // Anything else is tried as a literal date and falls back to today.
                        if (this.DefaultValue.CompareValue() == "t" || this.DefaultValue.CompareValue() == "today")
                        {
                            initRtn = DateTime.Now.ToString("MM/dd/yyyy");
                        }
                        else if (this.DefaultValue.CompareValue() == "y" || this.DefaultValue.CompareValue() == "yesterday")
                        {
                            initRtn = DateTime.Now.AddDays(-1).ToString("MM/dd/yyyy");
                        }
                        else if (this.DefaultValue.CompareValue() == "lms")
                        {
                            // Start of last month: the month comes from AddMonths(-1), and the
                            // year moves back only in January. For example, 15 March 2024 gives
                            // 02/01/2024, and 10 January 2024 gives 12/01/2023.
                            var dt = new DateTime((DateTime.Now.Month != 1 ? DateTime.Now.Year : DateTime.Now.Year - 1), DateTime.Now.AddMonths(-1).Month, 1);
                            initRtn = dt.ToString("MM/dd/yyyy");
                        }
                        else if (this.DefaultValue.CompareValue() == "lme")
                        {
                            var year = (DateTime.Now.Month != 1 ? DateTime.Now.Year : DateTime.Now.Year - 1);
                            var month = DateTime.Now.AddMonths(-1).Month;
                            // The last day comes from taking the first of the month, adding one
                            // month and subtracting one day. For February 2024 that is 1 March
                            // minus one day, which is the 29th, so the result is 02/29/2024.
                            var day = new DateTime(year, month, 1).AddMonths(1).AddDays(-1).Day;
                            var dt = new DateTime(year, month, day);
                            initRtn = dt.ToString("MM/dd/yyyy");
                        }
                        else if (this.DefaultValue.CompareValue() == "tms")
                        {
                            // First day of the current month, for example 15 March 2024 gives
                            // 03/01/2024.
                            var dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                            initRtn = dt.ToString("MM/dd/yyyy");
                        }
                        else if (this.DefaultValue.CompareValue() == "tme")
                        {
                            var year = DateTime.Now.Year;
                            var month = DateTime.Now.Month;
                            // Same end-of-month arithmetic applied to the current month: March
                            // gives the 31st and April the 30th.
                            var day = new DateTime(year, month, 1).AddMonths(1).AddDays(-1).Day;
                            var dt = new DateTime(year, month, day);
                            initRtn = dt.ToString("MM/dd/yyyy");
                        }
                        else
                        {
                            DateTime tmDefault = DateTime.MinValue;
                            // A literal default such as "2024-01-31" is reformatted as 01/31/2024.
                            // An unparsable or empty default leaves initRtn empty, so the next
                            // step falls back to today.
                            if (!this.DefaultValue.IsEmpty() && DateTime.TryParse(this.DefaultValue, out tmDefault))
                            {
                                initRtn = tmDefault.ToString("MM/dd/yyyy");
                            }
                            if (initRtn.IsEmpty())
                            {
                                initRtn = DateTime.Now.ToString("MM/dd/yyyy");
                            }
                        }
                        break;
                    case "datetime":
                        if (this.DefaultValue.CompareValue() == "t" || this.DefaultValue.CompareValue() == "today")
                        {
                            // The datetime branch takes the same tokens as the date branch and
                            // uses the 12-hour date-and-time pattern. Month-start and month-end
                            // tokens give midnight, for example 02/01/2024 12:00:00 AM.
                            initRtn = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                        }
                        else if (this.DefaultValue.CompareValue() == "y" || this.DefaultValue.CompareValue() == "yesterday")
                        {
                            initRtn = DateTime.Now.AddDays(-1).ToString("MM/dd/yyyy hh:mm:ss tt");
                        }
                        else if (this.DefaultValue.CompareValue() == "lms")
                        {
                            var dt = new DateTime((DateTime.Now.Month != 1 ? DateTime.Now.Year : DateTime.Now.Year - 1), DateTime.Now.AddMonths(-1).Month, 1);
                            initRtn = dt.ToString("MM/dd/yyyy hh:mm:ss tt");
                        }
                        else if (this.DefaultValue.CompareValue() == "lme")
                        {
                            var year = (DateTime.Now.Month != 1 ? DateTime.Now.Year : DateTime.Now.Year - 1);
                            var month = DateTime.Now.AddMonths(-1).Month;
                            var day = new DateTime(year, month, 1).AddMonths(1).AddDays(-1).Day;
                            var dt = new DateTime(year, month, day);
                            initRtn = dt.ToString("MM/dd/yyyy hh:mm:ss tt");
                        }
                        else if (this.DefaultValue.CompareValue() == "tms")
                        {
                            var dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                            initRtn = dt.ToString("MM/dd/yyyy hh:mm:ss tt");
                        }
                        else if (this.DefaultValue.CompareValue() == "tme")
                        {
                            var year = DateTime.Now.Year;
                            var month = DateTime.Now.Month;
                            var day = new DateTime(year, month, 1).AddMonths(1).AddDays(-1).Day;
                            var dt = new DateTime(year, month, day);
                            initRtn = dt.ToString("MM/dd/yyyy hh:mm:ss tt");
                        }
                        else
                        {
                            DateTime tmDefault = DateTime.MinValue;
                            if (!this.DefaultValue.IsEmpty() && DateTime.TryParse(this.DefaultValue, out tmDefault))
                            {
                                initRtn = tmDefault.ToString("MM/dd/yyyy hh:mm:ss tt");
                            }
                            if (initRtn.IsEmpty())
                            {
                                // This fallback uses the date-only pattern, so it returns no time
                                // part.
                                initRtn = DateTime.Now.ToString("MM/dd/yyyy");
                            }
                        }
                        break;
                    default:
                        // Unknown types get an empty initial value and do not use DefaultValue.
                        initRtn = "";
                        break;
                }
                gotRtn = true;
            }
            // A stored value (gotRtn false) returns the normalized rtn; otherwise the generated
            // initRtn is returned.
            if (!gotRtn)
                return rtn;
            return initRtn;
        }

        public List<byte> ComboListData
        {
            get { return _comboListData; }
            set
            {
                _comboListData = value;
            }
        }

        /// <summary>
        /// Static, so setting it affects every ReportParameter in the process at once.
        /// </summary>
        public static bool ForceVisible { get; set; }
        public bool Visible
        {
            get
            {
                // While ForceVisible is set, no parameter is hidden.
                if (ForceVisible)
                    return true;
                var param = this.Parameter.CompareValue();
                // These three names, compared after CompareValue, are hidden when ForceVisible is
                // off. Every other parameter is visible.
                if (param == "caseid" || param == "receiptid" || param == "checkrequestid")
                    return false;
                return true;
            }
            set
            {
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public ReportParameter DBSynch { get; set; }
        public void UpdateDBCopy()
        {
            // Snapshots the current state through the DTO round trip; later edits leave DBSynch as
            // it was.
            DBSynch = Copy();
        }
        public string GetPropByName(string name)
        {
            try
            {
                // Looks up a public instance property on the runtime type. An unknown name gives
                // null, and an ambiguous name throws and is caught below.
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return string.Empty;
                var indexParams = prop.GetIndexParameters();
                // Indexed properties are skipped, because they cannot be read without index
                // arguments.
                if (indexParams != null && indexParams.Count() > 0)
                    return string.Empty;
                var val = prop.GetValue(this, null);
                if (val == null)
                    return string.Empty;
                // Returns the default ToString of the value. ParamValue read this way is the
                // normalized form, not the raw stored text.
                return val.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
        public string GetDatePropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return string.Empty;
                var indexParams = prop.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                    return string.Empty;
                var val = prop.GetValue(this, null);
                if (val == null)
                    return string.Empty;
                // Works for DateTime and for DateTime? with a value, such as CreateDate and
                // ModifyDate. Other property types throw at the cast and give an empty string.
                var date = (DateTime)val;
                return date.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }
        public void SetPropByName(string name, object value)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return;
                var indexParams = prop.GetIndexParameters();
                if (indexParams != null && indexParams.Count() > 0)
                    return;
                // SetValue does no type conversion. A value of the wrong type, or a property with
                // no setter (ImageBase64, IsImage, IsSignature, HasValue), throws and is
                // swallowed, so the call silently does nothing.
                prop.SetValue(this, value);
            }
            catch
            {
            }
        }
        public ReportParameter Copy()
        {
            // Both directions go through ReportParameterDTO. The copy holds what that mapping
            // carries, and it is a separate object.
            var dto = ReportParameterDTO.GetDTOFromDomainEntity(this);
            return ReportParameterDTO.GetDomainEntityFromDTO(dto);
        }
        public ReportParameter()
        {
            // Each construction gets a new Guid, which identifies this in-memory object apart from
            // its database Id.
            this.InstanceID = Guid.NewGuid();
        }

        #region Model Properties
        
        [DataMember]
        public long Id
		{
			get { return _id; }
			set
			{
				_id = value;
				OnPropertyChanged("Id");
			}
		}
        
        [DataMember]
        public long? ReportId
		{
			get { return _reportId; }
			set
			{
				_reportId = value;
				OnPropertyChanged("ReportId");
			}
		}
        
        [DataMember]
        public string Parameter
		{
			get { return _parameter; }
			set
			{
				_parameter = value;
				OnPropertyChanged("Parameter");
			}
		}
        
        [DataMember]
        public string Prompt
		{
			get { return _prompt; }
			set
			{
				_prompt = value;
				OnPropertyChanged("Prompt");
			}
		}
        
        [DataMember]
        public string ParameterType
		{
			get { return _parameterType; }
			set
			{
				_parameterType = value;
				OnPropertyChanged("ParameterType");
			}
		}
        
        [DataMember]
        public bool? Required
		{
			get { return _required; }
			set
			{
				_required = value;
				OnPropertyChanged("Required");
			}
		}
        
        [DataMember]
        public string ComboListValue
		{
			get { return _comboListValue; }
			set
			{
				_comboListValue = value;
				OnPropertyChanged("ComboListValue");
			}
		}
        
        [DataMember]
        public string DefaultValue
		{
			get { return _defaultValue; }
			set
			{
				_defaultValue = value;
				OnPropertyChanged("DefaultValue");
			}
		}
        
        [DataMember]
        public long CreateByUserId
        {
            get { return _createByUserId; }
            set
            {
                _createByUserId = value;
                OnPropertyChanged("CreateByUserId");
            }
        }

        [DataMember]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        [DataMember]
        public long? ModifyByUserId
        {
            get { return _modifyByUserId; }
            set
            {
                _modifyByUserId = value;
                OnPropertyChanged("ModifyByUserId");
            }
        }

        [DataMember]
        public DateTime? ModifyDate
        {
            get { return _modifyDate; }
            set
            {
                _modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }
        #endregion

        #region Navigation Properties

		/// <summary>
		/// Virtual, so an ORM proxy can override it for lazy loading. It is not part of the model
		/// properties and raises no change notification.
		/// </summary>
		public virtual Report Report { get; set; }

        #endregion

        #region Non-Model Properties
        
        public bool Dirty
        {
            get { return _dirty; }
            // Assigning Dirty directly raises no event, so clearing it after a save does not
            // notify listeners.
            set { _dirty = value; }
        }

        #endregion

		// Notify method
		private void OnPropertyChanged(string propertyName)
		{
            // Dirty is set first, so a PropertyChanged handler already sees the entity marked as
            // changed.
            this.Dirty = true;
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
        public string ToXML()
        {
            // The runtime type is passed to the serializer, so a derived instance is serialized as
            // its own type.
            return Serializer.SerializeResponse(this, GetType());
        }
        /// <summary>
        /// Writes to a temp file first and then copies it onto the target path, replacing any
        /// existing file.
        /// </summary>
        public void SaveToXML(string file)
        {
            var xml = ToXML();
            var tmpFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmpFile, xml);
            System.IO.File.Copy(tmpFile, file, true);
            System.IO.File.Delete(tmpFile);
        }

        public static ReportParameter LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<ReportParameter>(xml);
        }

        public static ReportParameter LoadXMLFromFile(string file)
        {
            // Reads the whole file and then deserializes it the same way as LoadXML.
            return Serializer.DeserializeResponse<ReportParameter>(System.IO.File.ReadAllText(file));
        }        
	}

	#endregion
}
