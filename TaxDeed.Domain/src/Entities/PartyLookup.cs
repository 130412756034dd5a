/*
 * Represents a party record as a change-tracking entity. Each data property setter stores its
 * value and calls OnPropertyChanged, which marks the object Dirty and raises PropertyChanged, so
 * edits can be seen by listeners and by code that checks Dirty. Copies are made by converting to
 * PartyLookupDTO and back, and UpdateDBCopy keeps one such copy in DBSynch as a snapshot.
 * Reflection helpers read and write properties by name and turn every error into an empty or
 * skipped result. The XML helpers serialize through the shared Serializer and write files by way
 * of a temporary file.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Reflection;
using ExpressMath;

using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.Entities
{
  public class PartyLookup : INotifyPropertyChanged, ICoreLib
  {
    private long _id;
    private Nullable<bool> _active;
    private string _code;
    private Nullable<long> _partyTypeId;
    private string _partyName;
    private string _careOf;
    private string _address1;
    private string _address2;
    private string _city;
    private string _state;
    private string _zip;
    private string _country;
    private string _phone;
    private string _fax;
    private string _email;
    private string _taxNumber;
    private Nullable<bool> _business;
    private long _createByUserId;
    private DateTime _createDate;
    private Nullable<long> _modifyByUserId;
    private Nullable<DateTime> _modifyDate;
    private Nullable<bool> _addWithNewCase;
    private Nullable<bool> _canEscrowPayment;
    private Nullable<decimal> _escrowBalance;
    private Nullable<decimal> _minAllowedEscrowBalance;
    private string _onLineAuctionNumber;
    private Nullable<bool> _badCheck;
    private Nullable<long> _gLNumberId;
    /// <summary>
    /// Backing field for Dirty. Inside this class it is only ever set to true, by
    /// OnPropertyChanged; resetting it to false is left to callers through the Dirty setter.
    /// </summary>
    private bool _dirty;
    public override string ToString()
    {
      // Reuses PartyInfo, so the text holds the Id followed by the name and the bracketed address.
      return "PartyLookup: Id=" + this.Id + " " + this.PartyInfo;
    }
    /// <summary>
    /// Gives the flag properties definite values instead of null. Each assignment runs a setter, so
    /// the returned object already has Dirty set to true, unlike one made by the constructor alone.
    /// </summary>
    public static PartyLookup CreateNew()
    {
      PartyLookup newPartyLookup = new PartyLookup();
      newPartyLookup.Active = true;
      newPartyLookup.Business = false;
      newPartyLookup.AddWithNewCase = false;
      newPartyLookup.CanEscrowPayment = false;
      newPartyLookup.BadCheck = false;
      return newPartyLookup;
    }
    public string PartyInfo
    {
      get
      {
        // Null parts concatenate as empty strings, and Trim only strips the ends, so gaps inside
        // stay. With PartyName "A" and every address part null, the result is "A", then nine
        // spaces, then "[" with five spaces and "]". If PartyName is also null, the leading spaces
        // are trimmed away and only the bracket with five spaces remains.
        return (this.PartyName + "         [" + this.CareOf + " " + this.Address1 + " " + this.Address2 + " " + this.City + " " + this.State + " " + this.Zip + "]").Trim();
      }
    }
    #region UniquyID
    /// <summary>
    /// Use this uniquie instance ID or unique code to compare entities.
    /// Do not use database IDs because they can be changed after insert.
    /// </summary>

    public event PropertyChangedEventHandler PropertyChanged;

    public Guid InstanceID { get; set; }

    #endregion UniquyID

    #region DB Sync.

    public bool DontResetDBSynch { get; set; }

    /// <summary>
    /// Snapshot written by UpdateDBCopy; it stays null until that method is first called.
    /// </summary>
    public PartyLookup DBSynch { get; set; }

    /// <summary>
    /// Replaces DBSynch with the result of Copy, taken at the moment of the call.
    /// </summary>
    public void UpdateDBCopy()
    {
      this.DBSynch = this.Copy();
    }
    #endregion 

    #region Property Callers
    /// <summary>
    /// Looks up a public property by its exact, case-sensitive name and returns the value's
    /// ToString. It returns an empty string when the name matches nothing, the property is an
    /// indexer, the value is null, or any exception occurs. On an object from CreateNew, "Active"
    /// gives "True" and "EscrowBalance" gives "".
    /// </summary>
    public string GetPropByName(string name)
    {
      try
      {
        PropertyInfo pi = this.GetType().GetProperty(name);
        if (pi == null) return string.Empty;
        // An indexer would need arguments for GetValue, so it is rejected here before the call.
        ParameterInfo[] ss = pi.GetIndexParameters();
        if (ss != null && ss.Count() > 0) return string.Empty;
        object v = pi.GetValue(this, null);
        if (v == null) return string.Empty;
        return v.ToString();
      }
      catch
      {
        return string.Empty;
      }
    }
    /// <summary>
    /// Uses the same lookup as GetPropByName, then casts the value to DateTime and formats it as
    /// month/day/year with 24-hour time and milliseconds. A null ModifyDate gives "". A property
    /// that is not a date, such as "Code", makes the cast throw, and the catch turns that into "".
    /// </summary>
    public string GetDatePropByName(string name)
    {
      try
      {
        PropertyInfo pi = this.GetType().GetProperty(name);
        if (pi == null) return string.Empty;
        ParameterInfo[] ss = pi.GetIndexParameters();
        if (ss != null && ss.Count() > 0) return string.Empty;
        object v = pi.GetValue(this, null);
        if (v == null) return string.Empty;
        // A Nullable<DateTime> that has a value is boxed as a plain DateTime, so this cast works
        // for both CreateDate and ModifyDate.
        DateTime dateV = (System.DateTime)v;
        return dateV.ToString("MM/dd/yyyy HH:mm:ss.fff");
      }
      catch
      {
        return string.Empty;
      }
    }
    /// <summary>
    /// Assigns through the property's own setter, so a successful write also marks the object Dirty
    /// and raises PropertyChanged. Unknown names and indexers are ignored. Exceptions, such as
    /// those from a value of the wrong type or from a property without a setter like PartyInfo, are
    /// swallowed, so the caller gets no sign that nothing changed.
    /// </summary>
    public void SetPropByName(string name, object value)
    {
      try
      {
        PropertyInfo pi = this.GetType().GetProperty(name);
        if (pi == null) return;
        ParameterInfo[] ss = pi.GetIndexParameters();
        if (ss != null && ss.Count() > 0) return;
        pi.SetValue(this, value);
      }
      catch
      {
      }
    }
    #endregion Property Callers

    #region Copy
    /// <summary>
    /// Setting Id to 0 runs the setter, so the returned copy comes back marked Dirty.
    /// </summary>
    public PartyLookup CopyWithoutIDs()
    {
      PartyLookup newEntity = this.Copy();
      newEntity.Id = 0;
      return newEntity;
    }
    /// <summary>
    /// Only what PartyLookupDTO's two conversions carry reaches the new object.
    /// </summary>
    public PartyLookup Copy()
    {
      PartyLookupDTO dto = PartyLookupDTO.GetDTOFromDomainEntity(this);
      return PartyLookupDTO.GetDomainEntityFromDTO(dto);
    }
    #endregion 

    /// <summary>
    /// Every construction gets a new InstanceID. Dirty starts false and DBSynch starts null.
    /// </summary>
    public PartyLookup()
    {
      this.InstanceID = System.Guid.NewGuid();
    }

    [DataMember()]
    public long Id
    {
      get { return _id; }
      set { _id = value; OnPropertyChanged("Id"); }
    }

    [DataMember()]
    public Nullable<bool> Active
    {
      get { return _active; }
      set { _active = value; OnPropertyChanged("Active"); }
    }

    [DataMember()]
    public string Code
    {
      get { return _code; }
      set { _code = value; OnPropertyChanged("Code"); }
    }

    [DataMember()]
    public Nullable<long> PartyTypeId
    {
      get { return _partyTypeId; }
      set { _partyTypeId = value; OnPropertyChanged("PartyTypeId"); }
    }

    [DataMember()]
    public string PartyName
    {
      get { return _partyName; }
      set { _partyName = value; OnPropertyChanged("PartyName"); }
    }

    [DataMember()]
    public string CareOf
    {
      get { return _careOf; }
      set { _careOf = value; OnPropertyChanged("CareOf"); }
    }

    [DataMember()]
    public string Address1
    {
      get { return _address1; }
      set { _address1 = value; OnPropertyChanged("Address1"); }
    }

    [DataMember()]
    public string Address2
    {
      get { return _address2; }
      set { _address2 = value; OnPropertyChanged("Address2"); }
    }

    [DataMember()]
    public string City
    {
      get { return _city; }
      set { _city = value; OnPropertyChanged("City"); }
    }

    [DataMember()]
    public string State
    {
      get { return _state; }
      set { _state = value; OnPropertyChanged("State"); }
    }

    [DataMember()]
    public string Zip
    {
      get { return _zip; }
      set { _zip = value; OnPropertyChanged("Zip"); }
    }

    [DataMember()]
    public string Country
    {
      get { return _country; }
      set { _country = value; OnPropertyChanged("Country"); }
    }

    [DataMember()]
    public string Phone
    {
      get { return _phone; }
      set { _phone = value; OnPropertyChanged("Phone"); }
    }

    [DataMember()]
    public string Fax
    {
      get { return _fax; }
      set { _fax = value; OnPropertyChanged("Fax"); }
    }

    [DataMember()]
    public string Email
    {
      get { return _email; }
      set { _email = value; OnPropertyChanged("Email"); }
    }

    [DataMember()]
    public string TaxNumber
    {
      get { return _taxNumber; }
      set { _taxNumber = value; OnPropertyChanged("TaxNumber"); }
    }

    [DataMember()]
    public Nullable<bool> Business
    {
      get { return _business; }
      set { _business = value; OnPropertyChanged("Business"); }
    }

    [DataMember()]
    public long CreateByUserId
    {
      get { return _createByUserId; }
      set { _createByUserId = value; OnPropertyChanged("CreateByUserId"); }
    }

    [DataMember()]
    public DateTime CreateDate
    {
      get { return _createDate; }
      set { _createDate = value; OnPropertyChanged("CreateDate"); }
    }

    [DataMember()]
    public Nullable<long> ModifyByUserId
    {
      get { return _modifyByUserId; }
      set { _modifyByUserId = value; OnPropertyChanged("ModifyByUserId"); }
    }

    [DataMember()]
    public Nullable<DateTime> ModifyDate
    {
      get { return _modifyDate; }
      set { _modifyDate = value; OnPropertyChanged("ModifyDate"); }
    }

    [DataMember()]
    public Nullable<bool> AddWithNewCase
    {
      get { return _addWithNewCase; }
      set { _addWithNewCase = value; OnPropertyChanged("AddWithNewCase"); }
    }

    [DataMember()]
    public Nullable<bool> CanEscrowPayment
    {
      get { return _canEscrowPayment; }
      set { _canEscrowPayment = value; OnPropertyChanged("CanEscrowPayment"); }
    }

    [DataMember()]
    public Nullable<decimal> EscrowBalance
    {
      get { return _escrowBalance; }
      set { _escrowBalance = value; OnPropertyChanged("EscrowBalance"); }
    }

    [DataMember()]
    public Nullable<decimal> MinAllowedEscrowBalance
    {
      get { return _minAllowedEscrowBalance; }
      set { _minAllowedEscrowBalance = value; OnPropertyChanged("MinAllowedEscrowBalance"); }
    }

    [DataMember()]
    public string OnLineAuctionNumber
    {
      get { return _onLineAuctionNumber; }
      set { _onLineAuctionNumber = value; OnPropertyChanged("OnLineAuctionNumber"); }
    }

    [DataMember()]
    public Nullable<bool> BadCheck
    {
      get { return _badCheck; }
      set { _badCheck = value; OnPropertyChanged("BadCheck"); }
    }

    [DataMember()]
    public Nullable<long> GLNumberId
    {
      get { return _gLNumberId; }
      set { _gLNumberId = value; OnPropertyChanged("GLNumberId"); }
    }
    
    /// <summary>
    /// Plain flag with no notification, so assigning it never raises PropertyChanged.
    /// </summary>
    public bool Dirty
    {
      get { return _dirty; }
      set { _dirty = value; }
    }

    /// <summary>
    /// Runs after the backing field is stored, so handlers already read the new value. It marks
    /// Dirty even when the new value equals the old one.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
      this.Dirty = true;

      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #region XML Serialization helpers

    public string ToXML()
    {
      return Serializer.SerializeResponse(this, this.GetType());
    }

    /// <summary>
    /// The whole XML is written to a temp file first and then copied over the target. The target
    /// is therefore only opened once the document is complete.
    /// </summary>
    public void SaveToXML(string file)
    {
      // The XML is built before GetTempFileName is called, so a serialization error creates no
      // temp file and leaves the target untouched.
      string xml = this.ToXML();
      // save first to temp file to minimize potential lock time
      string tmp = System.IO.Path.GetTempFileName();
      // GetTempFileName has already created an empty file, and WriteAllText overwrites it with the
      // whole document.
      System.IO.File.WriteAllText(tmp, xml);
      // now copy file over the target
      System.IO.File.Copy(tmp, file, true);
      // remove temp file
      System.IO.File.Delete(tmp);
    }

    public static PartyLookup LoadXML(string xml)
    {
      return Serializer.DeserializeResponse<PartyLookup>(xml);
    }

    /// <summary>
    /// Reads the whole file as text and passes it to LoadXML. File errors such as a missing path
    /// are not caught and reach the caller.
    /// </summary>
    public static PartyLookup LoadXMLFromFile(string file)
    {
      string xml = System.IO.File.ReadAllText(file);
      return PartyLookup.LoadXML(xml);
    }
    #endregion XML Serialization helpers
  }
}
