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

    public class ApprovalLevel : 
      System.ComponentModel.INotifyPropertyChanged, 
      ICoreLib
    {
        
        public System.Guid InstanceID { get; set; }
        
        public bool DontResetDBSynch { get; set; }
        
        public TaxDeed.Domain.Entities.ApprovalLevel DBSynch { get; set; }
        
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

        public TaxDeed.Domain.Entities.ApprovalLevel Copy()
        {
            TaxDeed.Domain.DTOs.ApprovalLevelDTO dto = TaxDeed.Domain.DTOs.ApprovalLevelDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.ApprovalLevelDTO.GetDomainEntityFromDTO(dto);
        }

        private long _id;
        
        private System.Nullable<int> _approvalRank;
        
        private System.Nullable<decimal> _maxAmount;
        
        private string _code;
        
        private string _description;
        
        private string _rightName;
        
        private System.DateTime _createDate;
        
        private long _createByUserId;
        
        private System.Nullable<System.DateTime> _modifyDate;
        
        private System.Nullable<long> _modifyByUserId;
        
        private System.Nullable<long> _checkRequestTypeId;
        
        private bool _dirty;

        public ApprovalLevel()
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
        public System.Nullable<int> ApprovalRank
        {
            get
            {
                return this._approvalRank;
            }
            set
            {
                this._approvalRank = value;
                this.OnPropertyChanged("ApprovalRank");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<decimal> MaxAmount
        {
            get
            {
                return this._maxAmount;
            }
            set
            {
                this._maxAmount = value;
                this.OnPropertyChanged("MaxAmount");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Code
        {
            get
            {
                return this._code;
            }
            set
            {
                this._code = value;
                this.OnPropertyChanged("Code");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
                this.OnPropertyChanged("Description");
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RightName
        {
            get
            {
                return this._rightName;
            }
            set
            {
                this._rightName = value;
                this.OnPropertyChanged("RightName");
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
        public System.Nullable<long> CheckRequestTypeId
        {
            get
            {
                return this._checkRequestTypeId;
            }
            set
            {
                this._checkRequestTypeId = value;
                this.OnPropertyChanged("CheckRequestTypeId");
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

        public static ApprovalLevel LoadXML(string xml)
        {
            return (ApprovalLevel)Serializer.DeserializeResponse<ApprovalLevel>(xml);
        }

        public static ApprovalLevel LoadXMLFromFile(string file)
        {
            return (ApprovalLevel)Serializer.DeserializeResponse<ApprovalLevel>(System.IO.File.ReadAllText(file));
        }

        public override string ToString()
        {
            return this.Description;
        }

/// <summary>
/// Generates a new instance of ApprovalLevel with an approval rank of zero.
/// </summary>
/// <returns></returns>
        public static ApprovalLevel CreateNew()
        {
            ApprovalLevel approvalLevel = new ApprovalLevel();
            approvalLevel.ApprovalRank = 0;
            return approvalLevel;
        }

        /// <summary>
        /// Returns a copy of itself without ID values - will be populated by the save statement This should be used when the user wants to add a new level and copy the features of an existing level
        /// </summary>
        /// <returns></returns>
        public ApprovalLevel CopyWithoutIDs()
        {
          ApprovalLevel approvalLevel = Copy();
          approvalLevel.Id = 0;
          return approvalLevel;
        }
    }
}
