/*
 * Holds one receipt type record with change tracking: each data property setter stores the value,
 * sets Dirty and raises PropertyChanged with that property's name. Reflection helpers read and
 * write properties by name and turn any failure into an empty string or a silent no-op. Copy
 * round-trips through ReceiptTypeDTO; CopyWithoutIDs and UpdateDBCopy build on it, and
 * UpdateDBCopy keeps its result in DBSynch. ToXML and the load methods go through the shared
 * Serializer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
public class ReceiptType: INotifyPropertyChanged, ICoreLib
{	
	String _description;
	Int32? _sequence;
	String _programControl;
	Boolean? _active, _addAndPostOnNewCase, _doNotAutoDisburseCheckRequests;
	Int64 _createByUserId;
	DateTime _createDate;
	Int64? _modifyByUserId;
	DateTime? _modifyDate;
	Int64? _partyTypeId;
	Boolean _dirty;
	Int64 _id;
	public override String ToString()
	{
		return "ReceiptType id=" + Id.ToString();
	}
    /// <summary>
    /// Only Id is cleared, and because that goes through the setter, the copy is marked Dirty.
    /// </summary>
    public ReceiptType CopyWithoutIDs()
    {
        ReceiptType cl = Copy();
        cl.Id = 0;
        return cl;
    }
    /// <summary>
    /// Every value here goes through a setter, so the result is Dirty. A bare constructor call
    /// instead leaves Dirty false and the nullable fields null.
    /// </summary>
    public static ReceiptType CreateNew()
	{
		ReceiptType s = new ReceiptType();
			s.Active = true;
			s.PartyTypeId = 0;
			s.Sequence = 0;
			s.ProgramControl = "";
			s.Description = "";
			s.AddAndPostOnNewCase = false;
			s.DoNotAutoDisburseCheckRequests = false;


		return s;
	}
	
	/// <summary>
	/// Static, so one list is shared by every ReceiptType; nothing in this class fills it.
	/// </summary>
	public static List<ReceiptType> Items { get; set; }

	public event PropertyChangedEventHandler PropertyChanged;	
	public Guid InstanceID { get; set; }

	public bool DontResetDBSynch { get; set; }
	public ReceiptType DBSynch { get; set; }
    /// <summary>
    /// Replaces any earlier snapshot with a new Copy() of the current values.
    /// </summary>
    public void UpdateDBCopy()
    {
        DBSynch = Copy();
    }
	/// <summary>
	/// Looks up a public property by exact name on the runtime type; an unknown name, an indexer, a
	/// null value or any exception gives an empty string. Example: Sequence holding 3 gives "3".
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
			
			// A property that is not a DateTime makes this cast throw, and the catch turns that
			// into an empty string; a DateTime? holding a value unboxes here without trouble.
			DateTime value = (DateTime)objectValue;
			return value.ToString("MM/dd/yyyy HH:mm:ss.fff");
		}
		catch
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// The value passes through the property's setter, so Dirty and PropertyChanged fire. If
	/// SetValue throws, for example for a value of the wrong type, the error is swallowed and the
	/// caller gets no sign of it.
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

	/// <summary>
	/// Which fields carry over depends on the ReceiptTypeDTO mappings.
	/// </summary>
	public ReceiptType Copy()
	{
		TaxDeed.Domain.DTOs.ReceiptTypeDTO cl = TaxDeed.Domain.DTOs.ReceiptTypeDTO.GetDTOFromDomainEntity(this);
		return TaxDeed.Domain.DTOs.ReceiptTypeDTO.GetDomainEntityFromDTO(cl);
	}

	/// <summary>
	/// Neither assignment passes through OnPropertyChanged, so a new instance starts with Dirty
	/// false.
	/// </summary>
	public ReceiptType()
	{
		
		InstanceID = Guid.NewGuid();
			ReceiptTypeFees = new ObservableCollection<ReceiptTypeFee>();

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
    public String Description                        { 
		get { return _description; }
		set 
		{ 
		 _description = value; 
			OnPropertyChanged("Description");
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
    public String ProgramControl                        { 
		get { return _programControl; }
		set 
		{ 
		 _programControl = value; 
			OnPropertyChanged("ProgramControl");
		}
	}
		[DataMember]
    public Boolean? Active                        { 
		get { return _active; }
		set 
		{ 
		 _active = value; 
			OnPropertyChanged("Active");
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
		[DataMember]
    public Int64? PartyTypeId                        { 
		get { return _partyTypeId; }
		set 
		{ 
		 _partyTypeId = value; 
			OnPropertyChanged("PartyTypeId");
		}
	}
		[DataMember]

	public Boolean? AddAndPostOnNewCase
	{
		get { return _addAndPostOnNewCase; }
		set
		{
			_addAndPostOnNewCase = value;
			OnPropertyChanged("AddAndPostOnNewCase");
		}
	}
		[DataMember]

	public Boolean? DoNotAutoDisburseCheckRequests
	{
		get { return _doNotAutoDisburseCheckRequests; }
		set
		{
			_doNotAutoDisburseCheckRequests = value;
			OnPropertyChanged("DoNotAutoDisburseCheckRequests");
		}
	}
	
 	/// <summary>
 	/// A plain auto-property: replacing the collection neither marks Dirty nor raises
 	/// PropertyChanged.
 	/// </summary>
 	public virtual ICollection<ReceiptTypeFee> ReceiptTypeFees { get; set; }
	
	public bool Dirty { get => _dirty; set => _dirty = value; }

    /// <summary>
    /// Dirty is set before handlers run, so they see it as true. It is set on every assignment,
    /// even when the value is unchanged, and only a direct assignment to Dirty clears it.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
	    Dirty = true;
	    
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// Serializes by the runtime type, so a derived instance is written as that type.
    /// </summary>
    public string ToXML()
    {
        return Serializer.SerializeResponse(this, this.GetType());
    }

    /// <summary>
    /// Writes to a temp file first, then copies it into place, replacing any existing target file.
    /// </summary>
    public void SaveToXML(string file)
    {
        string xml = ToXML();
        string tempFile = Path.GetTempFileName();
        File.WriteAllText(tempFile, xml);
        File.Copy(tempFile, file, true);
        File.Delete(tempFile);
    }

    public static ReceiptType LoadXML(string xml)
    {
      return Serializer.DeserializeResponse<ReceiptType>(xml);
    }

    /// <summary>
    /// Reads the whole file into memory before deserializing it.
    /// </summary>
    public static ReceiptType LoadXMLFromFile(string file)
    {
        return Serializer.DeserializeResponse<ReceiptType>(File.ReadAllText(file));
    }
}
}
