namespace TaxDeed.Domain.Entities
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Linq.Expressions;

    using ExpressMath;

    using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

    public class AuctionDate : 
      System.ComponentModel.INotifyPropertyChanged, 
      ICoreLib
    {
        
        public System.Guid InstanceID { get; set; }
        
        public bool DontResetDBSynch { get; set; }
        
        public TaxDeed.Domain.Entities.AuctionDate DBSynch { get; set; }
        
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

        public TaxDeed.Domain.Entities.AuctionDate Copy()
        {
            TaxDeed.Domain.DTOs.AuctionDateDTO dto = TaxDeed.Domain.DTOs.AuctionDateDTO.GetDTOFromDomainEntity(this);
            return TaxDeed.Domain.DTOs.AuctionDateDTO.GetDomainEntityFromDTO(dto);
        }

        private long _id;
        
        private System.Nullable<System.DateTime> _auctionSaleDate;
        
        private System.Nullable<System.DateTime> _advertisingDate1;
        
        private System.Nullable<System.DateTime> _advertisingDate2;
        
        private System.Nullable<System.DateTime> _advertisingDate3;
        
        private System.Nullable<System.DateTime> _advertisingDate4;
        
        private long _createByUserId;
        
        private System.DateTime _createDate;
        
        private System.Nullable<long> _modifyByUserId;
        
        private System.Nullable<System.DateTime> _modifyDate;
        
        private bool _dirty;

        public AuctionDate()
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
        public System.Nullable<System.DateTime> AuctionSaleDate
        {
            get
            {
                return this._auctionSaleDate;
            }
            set
            {
                this._auctionSaleDate = value;
                this.OnPropertyChanged("AuctionSaleDate");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> AdvertisingDate1
        {
            get
            {
                return this._advertisingDate1;
            }
            set
            {
                this._advertisingDate1 = value;
                this.OnPropertyChanged("AdvertisingDate1");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> AdvertisingDate2
        {
            get
            {
                return this._advertisingDate2;
            }
            set
            {
                this._advertisingDate2 = value;
                this.OnPropertyChanged("AdvertisingDate2");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> AdvertisingDate3
        {
            get
            {
                return this._advertisingDate3;
            }
            set
            {
                this._advertisingDate3 = value;
                this.OnPropertyChanged("AdvertisingDate3");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> AdvertisingDate4
        {
            get
            {
                return this._advertisingDate4;
            }
            set
            {
                this._advertisingDate4 = value;
                this.OnPropertyChanged("AdvertisingDate4");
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

        public static AuctionDate LoadXML(string xml)
        {
            return (AuctionDate)Serializer.DeserializeResponse<AuctionDate>(xml);
        }

        public static AuctionDate LoadXMLFromFile(string file)
        {
            return (AuctionDate)Serializer.DeserializeResponse<AuctionDate>(System.IO.File.ReadAllText(file));
        }

        public override string ToString()
        {
            return "AuctionDate Id=" + this.Id.ToString() + " AuctionDate=" + this.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue);
        }

        public string LongDate 
        { get { return this.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue).ToString("f"); } set { } }

        /// <summary>
        /// Returns a copy of itself without ID values - will be populated by the save statement This should be used when the user wants to add a new auction date and copy the features of an existing one
        /// </summary>
        /// <returns></returns>
        public AuctionDate CopyWithoutIDs()
        {
          AuctionDate auctionDate = Copy();
          auctionDate.Id = 0;
          return auctionDate;
        }
    }
}
