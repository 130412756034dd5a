namespace TaxDeed.Domain.Entities
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Linq.Expressions;

    using ExpressMath;

    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

    public class Audit : 
      System.ComponentModel.INotifyPropertyChanged, 
      ICoreLib
    {
        
        public System.Guid InstanceID { get; set; }
        
        public bool DontResetDBSynch { get; set; }
        
        public TaxDeed.Domain.Entities.Audit DBSynch { get; set; }
        
        public void UpdateDBCopy()
        {
            this.DBSynch = this.Copy();
        }

        public string GetPropByName(string name)
        {
            try
            {
                System.Reflection.PropertyInfo p = this.GetType().GetProperty(name);
                if (p == null)
                {
                    return System.String.Empty;
                }

                System.Reflection.ParameterInfo[] index = p.GetIndexParameters();
                if (index != null && index.Count() > 0)
                {
                    return System.String.Empty;
                }

                object v = p.GetValue(this, null);
                if (v == null )
                {
                    return System.String.Empty;
                }
                return v.ToString();

            }
            catch
            {
                return System.String.Empty;
            }
        }

        public string GetDatePropByName(string name)
        {
            try
            {
                System.Reflection.PropertyInfo p = this.GetType().GetProperty(name);
                if (p == null)
                {
                    return System.String.Empty;
                }

                System.Reflection.ParameterInfo[] index = p.GetIndexParameters();
                if (index != null && index.Count() > 0)
                {
                    return System.String.Empty;
                }

                object v = p.GetValue(this, null);
                if (v == null)
                {
                    return System.String.Empty;
                }
                DateTime dt = (DateTime)v;
                return dt.ToString("MM/dd/yyyy HH:mm:ss.fff");

            }
            catch
            {
                return System.String.Empty;
            }
        }

        public void SetPropByName(string name, Object value)
        {
            try
            {
                System.Reflection.PropertyInfo p = this.GetType().GetProperty(name);
                if (p == null)
                {
                    return;
                }

                System.Reflection.ParameterInfo[] index = p.GetIndexParameters();
                if (index != null && index.Count() > 0)
                {
                    return;
                }
                p.SetValue(this, value);

            }
            catch
            {
                return;
            }
        }

        public TaxDeed.Domain.Entities.Audit Copy()
        {
            TaxDeed.Domain.DTOs.AuditDTO dto = TaxDeed.Domain.DTOs.AuditDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.AuditDTO.GetDomainEntityFromDTO(dto);
        }

        private long _id;
        
        private string _tableName;
        
        private System.Nullable<long> _tableId;
        
        private string _fieldName;
        
        private string _action;
        
        private string _oldValue;
        
        private string _newValue;
        
        private long _createByUserId;
        
        private System.DateTime _createDate;
        
        private System.Nullable<long> _modifyByUserId;
        
        private System.Nullable<System.DateTime> _modifyDate;
        
        private bool _dirty;

        public Audit()
        {
            this.InstanceID = System.Guid.NewGuid();
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
                this.OnPropertyChanged("Id");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TableName
        {
            get
            {
                return this._tableName;
            }
            set
            {
                this._tableName = value;
                this.OnPropertyChanged("TableName");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> TableId
        {
            get
            {
                return this._tableId;
            }
            set
            {
                this._tableId = value;
                this.OnPropertyChanged("TableId");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FieldName
        {
            get
            {
                return this._fieldName;
            }
            set
            {
                this._fieldName = value;
                this.OnPropertyChanged("FieldName");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Action
        {
            get
            {
                return this._action;
            }
            set
            {
                this._action = value;
                this.OnPropertyChanged("Action");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OldValue
        {
            get
            {
                return this._oldValue;
            }
            set
            {
                this._oldValue = value;
                this.OnPropertyChanged("OldValue");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NewValue
        {
            get
            {
                return this._newValue;
            }
            set
            {
                this._newValue = value;
                this.OnPropertyChanged("NewValue");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long CreateByUserId
        {
            get
            {
                return this._createByUserId;
            }
            set
            {
                this._createByUserId = value;
                this.OnPropertyChanged("CreateByUserId");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CreateDate
        {
            get
            {
                return this._createDate;
            }
            set
            {
                this._createDate = value;
                this.OnPropertyChanged("CreateDate");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> ModifyByUserId
        {
            get
            {
                return this._modifyByUserId;
            }
            set
            {
                this._modifyByUserId = value;
                this.OnPropertyChanged("ModifyByUserId");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ModifyDate
        {
            get
            {
                return this._modifyDate;
            }
            set
            {
                this._modifyDate = value;
                this.OnPropertyChanged("ModifyDate");
            }
        }

        public bool Dirty
        {
            get
            {
                return this._dirty;
            }
            set
            {
                this._dirty = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName)
        {
            this.Dirty = true;
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType() );
        }

        public void SaveToXML(string file)
        {
            string xml = this.ToXML();
            string tempFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tempFile, xml);
            System.IO.File.Copy(tempFile, file, true);
            System.IO.File.Delete(tempFile);
        }

        public static Audit LoadXML(string xml)
        {
            return (Audit)Serializer.DeserializeResponse<Audit>(xml);
        }

        public static Audit LoadXMLFromFile(string file)
        {
            return (Audit)Serializer.DeserializeResponse<Audit>(System.IO.File.ReadAllText(file));
        }

    public ICoreLib NeedToSave { get; set; }
    }
}
