/*
 * A record that hands out sequence numbers from its nullable decimal BigSeq, plus audit fields, a
 * Dirty flag and a DBSynch snapshot. Each persisted setter goes through OnPropertyChanged, which
 * marks the record Dirty and raises PropertyChanged, so advancing the counter also flags the
 * record as changed. Copy round-trips through SequenceNumberDTO, and CopyWithoutIDs and
 * UpdateDBCopy both build on it. Reflection helpers read and write properties by name and turn
 * failures into empty results, and the XML helpers serialize the whole record.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TaxDeed.Domain.DTOs;

namespace TaxDeed.Domain.Entities
{
	public class SequenceNumber : INotifyPropertyChanged, ICoreLib
	{
		#region

		public override string ToString()
		{
			return "SequenceNumber: Id=" + this.Id + " SeqNumber=" + this.BigSeq;
		}

		#region System Services

		/// <summary>
		/// Setting Id to 0 on the copy goes through the setter, so the copy is also marked Dirty.
		/// </summary>
		public SequenceNumber CopyWithoutIDs()
		{
			SequenceNumber SequenceNumber = Copy();
			SequenceNumber.Id = 0;
			return SequenceNumber;
		}
		#endregion

		/// <summary>
		/// Returns the current value and advances by one. When BigSeq is null it returns 0 and
		/// BigSeq becomes 1.
		/// </summary>
		public decimal GetAndAdvanceLargeSequenceNumber()
		{
			decimal val = 0;

			if(this.BigSeq!=null)
			{
				val = (decimal)this.BigSeq;
			}

			this.BigSeq = val + 1;
			return val;
		}

		/// <summary>
		/// This works like the decimal version, but the (long) cast drops any fraction. BigSeq 4.9
		/// returns 4 and leaves 5. A value outside the long range makes the cast throw.
		/// </summary>
		public long GetAndAdvanceSequenceNumber()
		{
			long val = 0;

			if (this.BigSeq != null)
			{
				val = (long)this.BigSeq;
			}

			this.BigSeq = val + 1;
			return val;
		}

		/// <summary>
		/// Reserves a block of cnt numbers and returns the first one. With BigSeq 5 and cnt 3 it
		/// returns 5, and BigSeq becomes 8, so the block is 5, 6 and 7. A cnt of 0 returns the
		/// current value without moving it, but the setter still marks the record Dirty.
		/// </summary>
		public long GetAndAdvanceSequenceNumber(int cnt)
		{
			long val = 0;

			if (this.BigSeq != null)
			{
				val = (long)this.BigSeq;
			}

			this.BigSeq = val + cnt;
			return val;
		}

		/// <summary>
		/// Only BigSeq is set here. SeqNumber keeps its old value.
		/// </summary>
		public void SetSequenceNumber(int number)
		{
			this.BigSeq = (decimal)number;
		}

		/// <summary>
		/// Reads the counter without advancing it, and a null BigSeq reads as 0. After
		/// GetAndAdvanceSequenceNumber returns 5, this returns 6.
		/// </summary>
		public long GetCurrentSequenceNumber()
		{
			long val = 0;

			if (this.BigSeq != null)
			{
				val = (long)this.BigSeq;
			}
			
			return val;
		}

		/// <summary>
		/// Both counters start at 0, so the first advance returns 0.
		/// </summary>
		public static SequenceNumber CreateNew()
		{
			SequenceNumber item = new SequenceNumber();
			item.SeqNumber = 0;
			item.BigSeq = 0;
			
			return item;
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		public Guid InstanceID { get; set; }

		public bool DontResetDBSynch { get; set; }
		public SequenceNumber DBSynch { get; set; }

		/// <summary>
		/// The snapshot is a fresh copy taken through the DTO round trip, so later edits to this
		/// record leave DBSynch unchanged.
		/// </summary>
		public void UpdateDBCopy()
		{
			this.DBSynch = this.Copy();
		}

		/// <summary>
		/// get an string property by passing the property name, or empty string. the result sets to string.empty in case of faliure;
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetPropByName(string name)
		{
			try
			{
				var prop = this.GetType().GetProperty(name);

				if (prop == null)
				{
					return string.Empty;
				}

				var pars = prop.GetIndexParameters();
				if (pars != null && pars.Count() > 0)
				{
					return string.Empty;
				}

				var val = prop.GetValue(this, null);

				if (val == null)
				{
					return string.Empty;
				}

				return val.ToString();
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// This will return the data in the format of MM/dd/yyyy HH:mm:ss.fff
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetDatePropByName(string name)
		{
			// A non-null property that is not a DateTime makes the cast throw, and the catch turns
			// that into an empty string. A set DateTime? such as ModifyDate boxes as a DateTime,
			// so it formats normally.
			try
			{
				var prop = this.GetType().GetProperty(name);

				if (prop == null)
				{
					return string.Empty;
				}

				var pars = prop.GetIndexParameters();
				if (pars != null && pars.Count() > 0)
				{
					return string.Empty;
				}

				var val = prop.GetValue(this, null);

				if (val == null)
				{
					return string.Empty;
				}

				DateTime dt = (DateTime)val;
				return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// sets a property by passing the name
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void SetPropByName(string name, object value)
		{
			// Any failure here, such as a value of the wrong type, is swallowed, and the property
			// keeps its old value.
			try
			{
				var prop = this.GetType().GetProperty(name);

				if (prop == null)
				{
					return;
				}

				var pars = prop.GetIndexParameters();
				if (pars != null && pars.Count() > 0)
				{
					return;
				}

				// A successful set runs the property's setter, so Dirty and PropertyChanged fire
				// as usual.
				prop.SetValue(this, value);
			}
			catch
			{
			}
		}

		/// <summary>
		/// The copy is built by converting this record to a SequenceNumberDTO and back.
		/// </summary>
		public SequenceNumber Copy()
		{
			SequenceNumberDTO dto = SequenceNumberDTO.GetDTOFromDomainEntity(this);
			return SequenceNumberDTO.GetDomainEntityFromDTO(dto);
		}

		public SequenceNumber()
		{
            // Each instance gets its own InstanceID, which lets callers tell in-memory objects
            // apart even when their Id values are equal.
            this.InstanceID = Guid.NewGuid();
        }

		#region Persisted Properties

		private long _id = default(long);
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

		private string _code = default(string);
		[DataMember]
		public string Code
		{
			get { return _code; }
			set
			{
				_code = value;
				OnPropertyChanged("Code");
			}
		}

		private long? _seqNumber = default(long?);
		[DataMember]
		public long? SeqNumber
		{
			get { return _seqNumber; }
			set
			{
				_seqNumber = value;
				OnPropertyChanged("SeqNumber");
			}
		}

		private long _createByUserId = default(long);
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

		private DateTime _createDate = default(DateTime);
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

		private long? _modifyByUserId = default(long?);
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

		private DateTime? _modifyDate = default(DateTime?);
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

		private decimal? _bigSeq = default(decimal?);
		[DataMember]
		public decimal? BigSeq
		{
			get { return _bigSeq; }
			set
			{
				_bigSeq = value;
				OnPropertyChanged("BigSeq");
			}
		}

		#endregion

		#region Has Changes?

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

		private void OnPropertyChanged(string propertyName)
		{
			// Dirty is set before the event is raised, so handlers already see the record as
			// changed. Nothing in this class sets it back to false.
			this.Dirty = true;
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
        #endregion

        #region XML Related
		public string ToXML()
        {
            return  TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType());
        }

        public void SaveToXML(string file)
        {
            var xml = this.ToXML();
            // The XML is written to a temp file first and then copied into place, replacing any
            // existing target file.
            var tmp = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmp, xml);

            System.IO.File.Copy(tmp, file, true);
            System.IO.File.Delete(tmp);
        }

        /// <summary>
        /// Inverse of ToXML. It parses a string produced by the same Serializer.
        /// </summary>
        public static SequenceNumber LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<SequenceNumber>(xml);
        }
        /// <summary>
        /// Reads the whole file and hands it to LoadXML, so a file written by SaveToXML loads back.
        /// </summary>
        public static SequenceNumber LoadXMLFromFile(string file)
        {
            string xml = System.IO.File.ReadAllText(file);
            return SequenceNumber.LoadXML(xml);
        }
        #endregion
    }
}
