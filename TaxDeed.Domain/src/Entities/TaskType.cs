/*
 * Holds one task type whose property setters mark it Dirty and raise PropertyChanged, and reads
 * its DueDateCalculation text as a due-date rule. DateCalcParts splits that text into signed
 * segments, and the static DueDateType and DueDateIntervalPart each take one such segment and
 * return its unit and signed count. TaskTypeDueDateType and DueDateInterval instead read the whole
 * string at once. Copy goes through TaskTypeDTO and back, and UpdateDBCopy keeps its result in
 * DBSynch. The by-name reflection helpers return empty text or do nothing instead of throwing, and
 * the XML members go through a shared serializer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;
using Utilities = TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Domain.Entities
{
    public class TaskType : INotifyPropertyChanged, ICoreLib
    {
        /// <summary>
        /// Both flags start true, and because they are set through their setters the new object is
        /// already Dirty before anything else is assigned.
        /// </summary>
        static public TaskType CreateNew()
        {
            TaskType data = new TaskType();
            data.AddUpdateWhenSaleDateChanges = true;
            data.AddWithNewCase = true;
            return data;
        }

        public override string ToString()
        {
            // A null Description or DueDateCalculation concatenates as empty text, so unset
            // strings do not make this throw.
            return "TaskType id=" + Id.ToString() + " " + Description + " " + DueDateCalculation;
        }
        /// <summary>
        /// Setting Id to 0 goes through its setter, so the copy is always Dirty afterwards whatever
        /// state Copy returned it in.
        /// </summary>
        public TaskType CopyWithoutIDs()
        {
            TaskType retVal = Copy();
            retVal.Id = 0;
            return retVal;
        }




        /// <summary>
        /// The first of d, w, m and y found in the CompareValue form wins, in that order, so a rule
        /// containing both "d" and "w" reports Day, and one with none of them reports Unkown.
        /// Unlike DueDateType, weekday names are not tested here.
        /// </summary>
        public TaskTypeDueDateEnum TaskTypeDueDateType
        {
            get
            {


                if (DueDateCalculation.CompareValue().Contains("d"))
                {
                    return TaskTypeDueDateEnum.Day;
                }
                else
                if (DueDateCalculation.CompareValue().Contains("w"))
                {
                    return TaskTypeDueDateEnum.Week;
                }
                else
                if (DueDateCalculation.CompareValue().Contains("m"))
                {
                    return TaskTypeDueDateEnum.Month;
                }
                else
                if (DueDateCalculation.CompareValue().Contains("y"))
                {
                    return TaskTypeDueDateEnum.Year;
                }
                else
                {
                    return TaskTypeDueDateEnum.Unkown;
                }


            }
        }
        public int DueDateInterval
        {
            get
            {
                // Collects every digit across all segments: "-10d" gives "10" and "+5d-1w" gives
                // "51". A null calculation is treated as "" only in this step.
                string digits = new string((DueDateCalculation ?? "").Where(c => char.IsDigit(c)).ToArray());
                int retVal = 0;
                // TryParse leaves retVal at 0 when digits is empty or too long for Int32, so a
                // missing or overflowing number yields 0 instead of an exception.
                Int32.TryParse(digits, out retVal);

                // Any minus sign anywhere negates the whole value, so "-10d" returns -10 and
                // "+5d-1w" returns -51.
                if (DueDateCalculation.CompareValue().Contains("-"))
                {
                    retVal *= -1;
                }
                return retVal;
            }
        }
        /// <summary>
        /// Weekday names are tested before the single letters because they contain them: "wed"
        /// holds both "w" and "d", and "mon" holds "m". The first match wins, so "+1mon" gives
        /// Monday rather than Month. The Thursday test is only "th", so any segment containing "th"
        /// is classified as Thursday.
        /// </summary>
        static public TaskTypeDueDateEnum DueDateType(string part)
        {

            if (part.CompareValue().Contains("mon"))
            {
                return TaskTypeDueDateEnum.Monday;
            }
            else
            if (part.CompareValue().Contains("tue"))
            {
                return TaskTypeDueDateEnum.Tueday;
            }
            else
            if (part.CompareValue().Contains("wed"))
            {
                return TaskTypeDueDateEnum.Wednesday;
            }
            else
            if (part.CompareValue().Contains("th"))
            {
                return TaskTypeDueDateEnum.Thursday;
            }
            else
            if (part.CompareValue().Contains("fri"))
            {
                return TaskTypeDueDateEnum.Friday;
            }
            else
            if (part.CompareValue().Contains("sat"))
            {
                return TaskTypeDueDateEnum.Saturday;
            }
            else
            if (part.CompareValue().Contains("sun"))
            {
                return TaskTypeDueDateEnum.Sunday;
            }
            else
            if (part.CompareValue().Contains("d"))
            {
                return TaskTypeDueDateEnum.Day;
            }
            else
            if (part.CompareValue().Contains("w"))
            {
                return TaskTypeDueDateEnum.Week;
            }
            else
            if (part.CompareValue().Contains("m"))
            {
                return TaskTypeDueDateEnum.Month;
            }
            else
            if (part.CompareValue().Contains("y"))
            {
                return TaskTypeDueDateEnum.Year;
            }
            else
            {
                return TaskTypeDueDateEnum.Unkown;
            }
        }

        /// <summary>
        /// A segment with no digits counts as 1, so "+w" gives 1, "-m" gives -1 and "+3d" gives 3.
        /// A null part throws from Where, because LINQ rejects a null source.
        /// </summary>
        static public int DueDateIntervalPart(string part)
        {
            string digits = new string(part.Where(c => char.IsDigit(c)).ToArray()).NullSafeTrim();
            if (digits == "")
            {
                digits = "1";
            }
            int retVal = 0;
            // If the digits overflow Int32, TryParse fails and the result is 0, not the default of
            // 1.
            Int32.TryParse(digits, out retVal);

            if (part.CompareValue().Contains("-"))
            {
                retVal *= -1;
            }
            return retVal;
        }
        /// <summary>
        /// Splits the rule into segments that each begin with their own sign. For "5d-1w", a "+" is
        /// added to give "+5d-1w". The first sign after index 0 is at 3, so "+5d" is cut off. The
        /// rest, "-1w", has no later sign, giving ["+5d", "-1w"]. An empty string from NullSafeTrim
        /// yields an empty list.
        /// </summary>
        public System.Collections.Generic.List<string> DateCalcParts()
        {
            System.Collections.Generic.List<string> retVal = new System.Collections.Generic.List<string>();
            string t = DueDateCalculation.NullSafeTrim();
            if (t.Length == 0)
            {
                return retVal;
            }
            // The added "+" gives the first segment a sign like every later one, so each part can
            // be read the same way.
            if (!t.StartsWith("-") && !t.StartsWith("+"))
            {
                t = "+" + t;
            }

            int splitIndex = -1;

            // Searching from index 1 skips the sign that opens the current segment. Starting at 0
            // would cut an empty part and leave t unchanged, so the loop would never advance.
            int p = t.IndexOf("+", 1);
            int m = t.IndexOf("-", 1);

            if (p > -1)
            {
                if (m > -1)
                {
                    // Whichever sign comes first ends the current segment.
                    splitIndex = p < m ? p : m;
                }
                else
                {
                    splitIndex = p;
                }
            }
            else
            {
                splitIndex = m;
            }

            // Each pass removes one segment from the front of t, so t shrinks until it has no sign
            // after its first character.
            while (splitIndex > -1)
            {
                string part = t.Substring(0, splitIndex);
                retVal.Add(part);

                t = t.Substring(splitIndex);

                splitIndex = -1;

                p = t.IndexOf("+", 1);
                m = t.IndexOf("-", 1);

                if (p > -1)
                {
                    if (m > -1)
                    {
                        splitIndex = p < m ? p : m;
                    }
                    else
                    {
                        splitIndex = p;
                    }
                }
                else
                {
                    splitIndex = m;
                }
            }
            // What is left after the last cut is the final segment, so a rule with no inner sign
            // produces a one-element list.
            retVal.Add(t);

            return retVal;
        }
        #region NOTIFY
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The constructor assigns a fresh Guid, which identifies this in-memory instance apart
        /// from the stored Id.
        /// </summary>
        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public TaskType DBSynch { get; set; }
        /// <summary>
        /// Replaces DBSynch with the result of Copy, overwriting any earlier snapshot.
        /// </summary>
        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }
        /// <summary>
        /// Reads a public property by name through reflection and returns its ToString text. An
        /// unknown name, an indexed property, a null value or any exception all give string.Empty.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {       // If property is invalid or attached value is invalid
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return string.Empty;

                if (prop.GetIndexParameters() != null
                    && prop.GetIndexParameters().Count() > 0)
                    return string.Empty;

                var val = prop.GetValue(this, null);
                if (val == null)
                    return string.Empty;

                return val.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The value must unbox to DateTime. A DateTime? that holds a value works and a null one
        /// returns empty. A non-date property fails the cast, which is caught and also returns
        /// empty. No format provider is passed, so "/" and ":" become the current culture's
        /// separators.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {       // If property is invalid or attached value is invalid
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return string.Empty;

                if (prop.GetIndexParameters() != null
                    && prop.GetIndexParameters().Count() > 0)
                    return string.Empty;

                var val = prop.GetValue(this, null);
                if (val == null)
                    return string.Empty;

                return ((DateTime)val).ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes through the property's setter, so a successful set raises PropertyChanged and
        /// sets Dirty. A wrong value type, a read-only property or any other exception is swallowed
        /// and leaves the property unchanged.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {       // If property is invalid or attached value is invalid
                var prop = this.GetType().GetProperty(name);
                if (prop == null)
                    return;

                if (prop.GetIndexParameters() != null
                    && prop.GetIndexParameters().Count() > 0)
                    return;


                prop.SetValue(this, value);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Every setter calls this, so Dirty turns true even when the new value equals the old one,
        /// and nothing here clears it. Copying the handler to a local first means the call cannot
        /// hit null if the last subscriber detaches between the check and the call.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            Dirty = true;
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));

            }
        }
        #endregion NOTIFY
        #region Methods
        /// <summary>
        /// What the copy carries over is decided entirely by the two TaskTypeDTO conversions, not
        /// by any member-by-member cloning here.
        /// </summary>
        public TaskType Copy()
        {
            TaskTypeDTO dto = TaskTypeDTO.GetDTOFromDomainEntity(this);
            return TaskTypeDTO.GetDomainEntityFromDTO(dto);
        }
        #endregion Methods
        #region Virtual Function for Derived Classes - TaskTypeRules
        public TaskType()
        {
            this.InstanceID = System.Guid.NewGuid();
        }
        #endregion Virtual Function for Derived Classes - TaskTypeRules

        #region Properties
        [DataMember]
        public Int64 Id
        {
            get { return this._id; }
            set { this._id = value; OnPropertyChanged("Id"); }
        }
        private Int64 _id;

        [DataMember]
        public String Code
        {
            get { return this._code; }
            set { this._code = value; OnPropertyChanged("Code"); }
        }
        private String _code;

        [DataMember]
        public String Description
        {
            get { return this._description; }
            set { this._description = value; OnPropertyChanged("Description"); }
        }
        private String _description;

        [DataMember]
        public Int64 CreateByUserId
        {
            get { return this._createByUserId; }
            set { this._createByUserId = value; OnPropertyChanged("CreateByUserId"); }
        }
        private Int64 _createByUserId;

        [DataMember]
        public DateTime CreateDate
        {
            get { return this._createDate; }
            set { this._createDate = value; OnPropertyChanged("CreateDate"); }
        }
        private DateTime _createDate;

        [DataMember]
        public Int64? ModifyByUserId
        {
            get { return this._modifyByUserId; }
            set { this._modifyByUserId = value; OnPropertyChanged("ModifyByUserId"); }
        }
        private Int64? _modifyByUserId;

        [DataMember]
        public DateTime? ModifyDate
        {
            get { return this._modifyDate; }
            set { this._modifyDate = value; OnPropertyChanged("ModifyDate"); }
        }
        private DateTime? _modifyDate;

        [DataMember]
        public Int32? Sequence
        {
            get { return this._sequence; }
            set { this._sequence = value; OnPropertyChanged("Sequence"); }
        }
        private Int32? _sequence;

        [DataMember]
        public Boolean? AddWithNewCase
        {
            get { return this._addWithNewCase; }
            set { this._addWithNewCase = value; OnPropertyChanged("AddWithNewCase"); }
        }
        private Boolean? _addWithNewCase;

        [DataMember]
        public Boolean? AddUpdateWhenSaleDateChanges
        {
            get { return this._addUpdateWhenSaleDateChanges; }
            set { this._addUpdateWhenSaleDateChanges = value; OnPropertyChanged("AddUpdateWhenSaleDateChanges"); }
        }
        private Boolean? _addUpdateWhenSaleDateChanges;

        [DataMember]
        public String DueDateCalculation
        {
            get { return this._dueDateCalculation; }
            set { this._dueDateCalculation = value; OnPropertyChanged("DueDateCalculation"); }
        }
        private String _dueDateCalculation;

        [DataMember]
        public String ProgramControl
        {
            get { return this._programControl; }
            set { this._programControl = value; OnPropertyChanged("ProgramControl"); }
        }
        private String _programControl;

        /// <summary>
        /// Because this setter raises no PropertyChanged, clearing Dirty after a save sends no
        /// notification and does not set Dirty again.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }
        private bool _dirty;

        #endregion Properties

        #region ToXML

        /// <summary>
        /// Passes the runtime type, so a derived instance is serialized as its own type.
        /// </summary>
        public string ToXML()
        {
            return Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }
        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            // GetTempFileName creates an empty file. The XML is written there first and then copied
            // over the target, replacing any existing file.
            string swapfile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(swapfile, xml);
            System.IO.File.Copy(swapfile, file, true);
            System.IO.File.Delete(swapfile);
        }
        /// <summary>
        /// Parses XML text produced by ToXML back into a new TaskType.
        /// </summary>
        public static TaskType LoadXML(string xml)
        {
            return Utilities.Serializer.Serializer.DeserializeResponse<TaskType>(xml);
        }
        public static TaskType LoadXMLFromFile(string file)
        {
            // Reads the whole file into memory before parsing, and a missing file throws from
            // ReadAllText.
            return Utilities.Serializer.Serializer.DeserializeResponse<TaskType>(System.IO.File.ReadAllText(file));
        }
        #endregion ToXML
    }
}
