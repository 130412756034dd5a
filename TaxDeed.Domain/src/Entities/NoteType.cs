/*
 * Gives a note type a debug string, a copy with its key cleared, access to properties by name
 * through reflection, and a DBSynch snapshot. Copies are made by converting to NoteTypeDTO and
 * back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public partial class NoteType : INotifyPropertyChanged, ICoreLib
    {
        #region Properties

        public override string ToString()
        {
            return "NoteType id=" + this.Id;

        }

        /// <summary>
        /// Only Id is reset to 0, and CreateByUserId and ModifyByUserId keep their values. Because
        /// Id is set through its setter, the copy is marked Dirty and raises PropertyChanged.
        /// </summary>
        public NoteType CopyWithoutIDs()
        {
            var ret = this.Copy();
            ret.Id = 0;
            return ret;
        }

        #endregion

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid InstanceID { get; set; }

        public bool DontResetDBSynch { get; set; }

        public NoteType DBSynch { get; set; }
        public void UpdateDBCopy()
        {
            this.DBSynch = this.Copy();
        }
        #endregion

        #region GetPropByName

        /// <summary>
        /// An unknown name, an indexer, a null value or any exception all give an empty string.
        /// </summary>
        public string GetPropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);

                if (prop == null) { return string.Empty; }

                var pms = prop.GetIndexParameters();
                if (pms != null && pms.Count() > 0) { return string.Empty; } //' metod has parameters

                var objV = prop.GetValue(this, null);

                if (objV == null) { return string.Empty; }
                return objV.ToString();
            }
            catch
            {
            }
            return string.Empty;
        }


        /// <summary>
        /// CreateDate, or a ModifyDate that has a value, is formatted as MM/dd/yyyy HH:mm:ss.fff. A
        /// null ModifyDate, or a non-date property whose cast throws, gives an empty string.
        /// </summary>
        public string GetDatePropByName(string name)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);

                if (prop == null) { return string.Empty; }

                var pms = prop.GetIndexParameters();
                if (pms != null && pms.Count() > 0) { return string.Empty; } //' metod has parameters

                var objV = prop.GetValue(this, null);

                if (objV == null) { return string.Empty; }
                DateTime t = (DateTime)objV;
                return t.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
            catch
            {
            }
            return string.Empty;
        }

        #endregion

        #region SetPropByName

        /// <summary>
        /// The value goes through the property setter, so a successful set marks the object Dirty.
        /// Failures are swallowed and nothing changes.
        /// </summary>
        public void SetPropByName(string name, object value)
        {
            try
            {
                var prop = this.GetType().GetProperty(name);

                if (prop == null) { return; }

                var pms = prop.GetIndexParameters();
                if (pms != null && pms.Count() > 0) { return; } //' metod has parameters

                prop.SetValue(this, value);
            }
            catch
            {
            }
        }

        #endregion

        #region Copy
        /// <summary>
        /// The result holds only what NoteTypeDTO maps back.
        /// </summary>
        public NoteType Copy()
        {
            NoteTypeDTO dto = NoteTypeDTO.GetDTOFromDomainEntity(this);
            return NoteTypeDTO.GetDomainEntityFromDTO(dto);
        }

        #endregion

        public NoteType()
        {
            this.InstanceID = Guid.NewGuid();
        }
    }
}
