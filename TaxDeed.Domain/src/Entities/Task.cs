/*
 * Holds one task of a case as a change-notifying entity built like Status: each [DataMember]
 * setter marks it Dirty and raises PropertyChanged, Copy round-trips it through TaskDTO, and
 * UpdateDBCopy stores such a copy in DBSynch. SetDueDate computes TaskDate by applying a task
 * type's rule steps to a sale date in order. OnCompletedChange re-announces the three completion
 * fields together, and Case stands outside the notification scheme.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// A task on a case, with a due date (TaskDate) worked out from its task type and the sale date.
    /// </summary>
    public class Task : INotifyPropertyChanged, ICoreLib
    {
        public Task()
        {
            this.InstanceID = Guid.NewGuid();
        }

        /// <summary>
        /// A null Description concatenates as empty, so Id 5 with no description gives "Task id=5
        /// ".
        /// </summary>
        public override string ToString()
        {
            return "Task id=" + Id + " " + Description;
        }

        /// <summary>
        /// Walks the steps of the task type's rule (TaskType.DateCalcParts) from the sale date:
        /// "+3d" adds days, "w", "m" and "y" weeks, months and years, and a weekday step such as
        /// "-fri" moves to the previous (or with "+" the next) such weekday, as many times as the
        /// step counts. With no task type, no sale date or no rule the due date is left as it is.
        /// </summary>
        public void SetDueDate(TaskType taskType, DateTime? saleDate)
        {
            // A whitespace-only rule counts as empty through IsEmpty; in each of these cases
            // TaskDate keeps its old value and Dirty is not touched.
            if (taskType == null || !saleDate.HasValue || taskType.DueDateCalculation.IsEmpty())
            {
                return;
            }
            // The sale date's time of day is kept, since the Add methods shift whole days, months
            // or years.
            DateTime d = saleDate.Value;
            // Steps apply in order, each starting from the previous result, so "+1m" then "-fri"
            // can land elsewhere than the same two steps reversed.
            foreach (string part in taskType.DateCalcParts())
            {
                TaskTypeDueDateEnum kind = TaskType.DueDateType(part);
                int n = TaskType.DueDateIntervalPart(part);
                switch (kind)
                {
                    case TaskTypeDueDateEnum.Day: d = d.AddDays(n); break;
                    case TaskTypeDueDateEnum.Week: d = d.AddDays(7 * n); break;
                    // AddMonths clamps to the month's last day, so day 31 plus one month lands on
                    // day 28, 29 or 30 of a shorter month.
                    case TaskTypeDueDateEnum.Month: d = d.AddMonths(n); break;
                    case TaskTypeDueDateEnum.Year: d = d.AddYears(n); break;
                    case TaskTypeDueDateEnum.Unkown: break;
                    default:
                        // Weekdays are numbered from Sunday = 10, in the order of DayOfWeek.
                        DayOfWeek day = (DayOfWeek)((int)kind - (int)TaskTypeDueDateEnum.Sunday);
                        // The sign of the count picks the direction; a count of 0 runs the loop
                        // zero times, so that step changes nothing.
                        int step = n < 0 ? -1 : 1;
                        for (int i = 0; i < Math.Abs(n); i++)
                        {
                            // The do-while always moves at least one day before testing, so from a
                            // Wednesday "-fri" steps back five days, while from a Friday it goes
                            // back a full seven rather than staying; a count of -2 from a Friday
                            // ends fourteen days back.
                            do { d = d.AddDays(step); } while (d.DayOfWeek != day);
                        }
                        break;
                }
            }
            // Assigned only after every step succeeds, so if an Add overflows DateTime and throws,
            // TaskDate is unchanged. A rule made only of unrecognised steps sets TaskDate to the
            // sale date itself.
            TaskDate = d;
        }

        /// <summary>
        /// Tells bound views that the completion fields changed together.
        /// </summary>
        public void OnCompletedChange()
        {
            OnPropertyChanged("Completed");
            OnPropertyChanged("CompletedByDate");
            OnPropertyChanged("CompletedByUserId");
        }

        #region NOTIFY
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid InstanceID { get; set; }
        public bool DontResetDBSynch { get; set; }
        public Task DBSynch { get; set; }

        public void UpdateDBCopy()
        {
            DBSynch = Copy();
        }

        /// <summary>
        /// Same name-based read as in Status; a TaskDate value is formatted by ToString in the
        /// current culture's date format.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null || prop.GetIndexParameters().Count() > 0)
                    return string.Empty;
                var val = prop.GetValue(this, null);
                return val == null ? string.Empty : val.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A failing set, such as a string passed for TaskDate, is swallowed; a successful one
        /// marks Dirty through the setter.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);
                if (prop == null || prop.GetIndexParameters().Count() > 0)
                    return;
                prop.SetValue(this, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs for every [DataMember] set, even with an unchanged value, and sets Dirty before
        /// handlers see the event.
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

        public Task Copy()
        {
            return TaskDTO.GetDomainEntityFromDTO(TaskDTO.GetDTOFromDomainEntity(this));
        }

        #region Properties
        private long _id;
        [DataMember]
        public long Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

        private long? _caseId;
        [DataMember]
        public long? CaseId { get { return _caseId; } set { _caseId = value; OnPropertyChanged("CaseId"); } }

        private string _description;
        [DataMember]
        public string Description { get { return _description; } set { _description = value; OnPropertyChanged("Description"); } }

        private DateTime? _taskDate;
        [DataMember]
        public DateTime? TaskDate { get { return _taskDate; } set { _taskDate = value; OnPropertyChanged("TaskDate"); } }

        private bool? _completed;
        [DataMember]
        public bool? Completed { get { return _completed; } set { _completed = value; OnPropertyChanged("Completed"); } }

        private long? _completedByUserId;
        [DataMember]
        public long? CompletedByUserId { get { return _completedByUserId; } set { _completedByUserId = value; OnPropertyChanged("CompletedByUserId"); } }

        private DateTime? _completedByDate;
        [DataMember]
        public DateTime? CompletedByDate { get { return _completedByDate; } set { _completedByDate = value; OnPropertyChanged("CompletedByDate"); } }

        private long _createByUserId;
        [DataMember]
        public long CreateByUserId { get { return _createByUserId; } set { _createByUserId = value; OnPropertyChanged("CreateByUserId"); } }

        private DateTime _createDate;
        [DataMember]
        public DateTime CreateDate { get { return _createDate; } set { _createDate = value; OnPropertyChanged("CreateDate"); } }

        private long? _modifyByUserId;
        [DataMember]
        public long? ModifyByUserId { get { return _modifyByUserId; } set { _modifyByUserId = value; OnPropertyChanged("ModifyByUserId"); } }

        private DateTime? _modifyDate;
        [DataMember]
        public DateTime? ModifyDate { get { return _modifyDate; } set { _modifyDate = value; OnPropertyChanged("ModifyDate"); } }

        private long? _taskTypeId;
        [DataMember]
        public long? TaskTypeId { get { return _taskTypeId; } set { _taskTypeId = value; OnPropertyChanged("TaskTypeId"); } }

        private int? _sequence;
        [DataMember]
        public int? Sequence { get { return _sequence; } set { _sequence = value; OnPropertyChanged("Sequence"); } }

        private long? _partyId;
        [DataMember]
        public long? PartyId { get { return _partyId; } set { _partyId = value; OnPropertyChanged("PartyId"); } }

        private string _memo;
        [DataMember]
        public string Memo { get { return _memo; } set { _memo = value; OnPropertyChanged("Memo"); } }

        /// <summary>
        /// A plain property: setting Case neither marks Dirty nor raises PropertyChanged, and
        /// nothing here keeps it in step with CaseId.
        /// </summary>
        public virtual Case Case { get; set; }

        public bool Dirty { get; set; }
        #endregion Properties
    }
}
