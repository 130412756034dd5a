/*
 * Holds one row linking a receipt type (ReceiptTypeId) to a fee (FeeId), with a Sequence and a
 * StopWhenFound flag, and tracks changes: every data setter sets Dirty and raises PropertyChanged.
 * Reflection helpers get and set properties by name, turning failures into empty strings or
 * no-ops. Copy round-trips through ReceiptTypeFeeDTO and feeds CopyWithoutIDs and the DBSynch
 * snapshot. XML output and loading go through the shared Serializer.
 */
using System;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
public class ReceiptTypeFee: INotifyPropertyChanged, ICoreLib
{	
	Int64? _receiptTypeId, _feeId;
	Int32? _sequence;
	Boolean? _stopWhenFound;
	Int64 _createByUserId;
	DateTime _createDate;
	Int64? _modifyByUserId;
	DateTime? _modifyDate;
	Boolean _dirty;
	Int64 _id;
	public override String ToString()
	{
		return "ReceiptTypeFee id=" + Id.ToString();
	}
	/// <summary>
	/// Sets only Sequence and StopWhenFound, leaving ReceiptTypeId and FeeId null; going through
	/// the setters marks the result Dirty.
	/// </summary>
	public static ReceiptTypeFee CreateNew()
	{
		ReceiptTypeFee s = new ReceiptTypeFee();
            s.Sequence = 0;
            s.StopWhenFound = false;


		return s;
	}
    /// <summary>
    /// Only Id is cleared, so the copy still carries the same ReceiptTypeId and FeeId.
    /// </summary>
    public ReceiptTypeFee CopyWithoutIDs()
    {
        ReceiptTypeFee cl = Copy();
        cl.Id = 0;
        return cl;
    }
    public event PropertyChangedEventHandler PropertyChanged;	
	public Guid InstanceID { get; set; }

	public bool DontResetDBSynch { get; set; }
	public ReceiptTypeFee DBSynch { get; set; }
    /// <summary>
    /// DBSynch is overwritten with a fresh Copy() on each call.
    /// </summary>
    public void UpdateDBCopy()
    {
        DBSynch = Copy();
    }
	/// <summary>
	/// Unknown names, indexers, null values and exceptions all give an empty string; otherwise the
	/// value's ToString is returned, so a null StopWhenFound reads as empty and false reads as
	/// "False".
	/// </summary>
	public string GetPropByName(string name)
	{
		try
		{
			
			PropertyInfo propInfo = this.GetType().GetProperty(name);
			if (propInfo == null)
				return string.Empty;
			ParameterInfo[] indexParams = propInfo.GetIndexParameters();
			if(indexParams != null && indexParams.Count() > 0)
				return string.Empty;
			object value = propInfo.GetValue(this, null);
			if(value == null)
				return string.Empty;
			else 
			return value.ToString();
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
			PropertyInfo propInfo = this.GetType().GetProperty(name);
			if (propInfo == null)
				return string.Empty;
			ParameterInfo[] indexParams = propInfo.GetIndexParameters();
			if(indexParams != null && indexParams.Count() > 0)
				return string.Empty;
			object objectValue = propInfo.GetValue(this, null);
			if(objectValue == null)
				return string.Empty;
			
			// Any property that is not a DateTime throws here and the catch returns empty; a null
			// ModifyDate has already returned empty above.
			DateTime value = (DateTime)objectValue;
			return value.ToString("MM/dd/yyyy HH:mm:ss.fff");
		}
		catch
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Goes through the setter, so Dirty and PropertyChanged fire; exceptions from SetValue are
	/// swallowed silently.
	/// </summary>
	public void SetPropByName(string name,object value)
	{
		try
		{
			PropertyInfo propInfo = this.GetType().GetProperty(name);
			if (propInfo == null)
				return; 
			ParameterInfo[] indexParams = propInfo.GetIndexParameters();
			if(indexParams != null && indexParams.Count() > 0)
				return;
			
			propInfo.SetValue(this,value);
		}
		catch
		{
		}
	}

	public ReceiptTypeFee Copy()
	{
		TaxDeed.Domain.DTOs.ReceiptTypeFeeDTO cl = TaxDeed.Domain.DTOs.ReceiptTypeFeeDTO.GetDTOFromDomainEntity(this);
		return TaxDeed.Domain.DTOs.ReceiptTypeFeeDTO.GetDomainEntityFromDTO(cl);
	}

	/// <summary>
	/// Only InstanceID is set, and not through OnPropertyChanged, so Dirty starts false.
	/// </summary>
	public ReceiptTypeFee()
	{
		
		InstanceID = Guid.NewGuid();

	}
		[DataMember]
    public Int64 Id                        { 
		get { return _id; }
		set 
		{ 
		 _id = value; 
			OnPropertyChanged("Id");
		}
	}
		[DataMember]
    public Int64? ReceiptTypeId                        { 
		get { return _receiptTypeId; }
		set 
		{ 
		 _receiptTypeId = value; 
			OnPropertyChanged("ReceiptTypeId");
		}
	}
		[DataMember]
    public Int64? FeeId                        { 
		get { return _feeId; }
		set 
		{ 
		 _feeId = value; 
			OnPropertyChanged("FeeId");
		}
	}
		[DataMember]
    public Int32? Sequence                        { 
		get { return _sequence; }
		set 
		{ 
		 _sequence = value; 
			OnPropertyChanged("Sequence");
		}
	}
		[DataMember]
    public Boolean? StopWhenFound                        { 
		get { return _stopWhenFound; }
		set 
		{ 
		 _stopWhenFound = value; 
			OnPropertyChanged("StopWhenFound");
		}
	}
		[DataMember]
    public Int64 CreateByUserId                        { 
		get { return _createByUserId; }
		set 
		{ 
		 _createByUserId = value; 
			OnPropertyChanged("CreateByUserId");
		}
	}
		[DataMember]
    public DateTime CreateDate                        { 
		get { return _createDate; }
		set 
		{ 
		 _createDate = value; 
			OnPropertyChanged("CreateDate");
		}
	}
		[DataMember]
    public Int64? ModifyByUserId                        { 
		get { return _modifyByUserId; }
		set 
		{ 
		 _modifyByUserId = value; 
			OnPropertyChanged("ModifyByUserId");
		}
	}
		[DataMember]
    public DateTime? ModifyDate                        { 
		get { return _modifyDate; }
		set 
		{ 
		 _modifyDate = value; 
			OnPropertyChanged("ModifyDate");
		}
	}
	
 	/// <summary>
 	/// Setting this navigation property neither changes ReceiptTypeId nor marks Dirty.
 	/// </summary>
 	public virtual ReceiptType ReceiptType { get; set; }
	
	public bool Dirty { get => _dirty; set => _dirty = value; }

    /// <summary>
    /// Sets Dirty on every assignment, even one that leaves the value unchanged, before notifying
    /// handlers.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
	    Dirty = true;
	    
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    public string ToXML()
    {
        return Serializer.SerializeResponse(this, this.GetType());
    }

    /// <summary>
    /// An existing target is overwritten; the write goes to a temp file first, so a failed write
    /// leaves the target untouched.
    /// </summary>
    public void SaveToXML(string file)
    {
        string xml = ToXML();
        string tempFile = Path.GetTempFileName();
        File.WriteAllText(tempFile, xml);
        File.Copy(tempFile, file, true);
        File.Delete(tempFile);
    }

    public static ReceiptTypeFee LoadXML(string xml)
    {
      return Serializer.DeserializeResponse<ReceiptTypeFee>(xml);
    }

    /// <summary>
    /// Reads the whole file and then deserializes it as a ReceiptTypeFee.
    /// </summary>
    public static ReceiptTypeFee LoadXMLFromFile(string file)
    {
        return Serializer.DeserializeResponse<ReceiptTypeFee>(File.ReadAllText(file));
    }
}
}
