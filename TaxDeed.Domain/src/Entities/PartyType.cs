/*
 * Represents a party type lookup entry that tracks edits the same way as the other entities: every
 * data setter stores the value, sets Dirty and raises PropertyChanged. A static Items list can
 * hold loaded entries that all code shares. Copy converts to PartyTypeDTO and back, and
 * UpdateDBCopy keeps that copy in DBSynch. Reflection helpers read and write properties by name
 * and turn every failure into an empty result. The XML helpers save by moving a finished temp file
 * into place after deleting the old target.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Reflection;

using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.Entities
{
  public class PartyType : INotifyPropertyChanged, ICoreLib
  {
    private long _id;
    private string _code;
    private string _description;
    private Nullable<int> _sequence;
    private string _programControl;
    private Nullable<bool> _active;
    private long _createByUserId;
    private DateTime _createDate;
    private Nullable<long> _modifyByUserId;
    private Nullable<DateTime> _modifyDate;
    private Nullable<bool> _addWithNewCase;
    private Nullable<bool> _defaultRegularMail;
    private Nullable<bool> _defaultCertifiedMail;
    private bool _dirty;
    public override string ToString()
    {
      // Code and Description are concatenated directly, and a null value shows as nothing after
      // its equals sign.
      return "PartyType: " + "Id=" + this.Id + " " + "Code=" + Code + " " + "Description=" + this.Description;
    }
    #region Static Items

    /// <summary>
    /// Static, so one list is shared by every PartyType and every caller; it is null until some
    /// code assigns it.
    /// </summary>
    public static List<PartyType> Items { get; set; }

    #endregion Static Items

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

    public PartyType DBSynch { get; set; }

    /// <summary>
    /// DBSynch receives the result of Copy taken at this moment and stays null before the first
    /// call.
    /// </summary>
    public void UpdateDBCopy()
    {
      this.DBSynch = this.Copy();
    }
    #endregion 

    #region Property Callers
    /// <summary>
    /// Returns "" for an unknown name, an indexer, a null value or any exception, and otherwise
    /// returns the value's ToString. For example, "Sequence" set to 3 gives "3".
    /// </summary>
    public string GetPropByName(string name)
    {
      try
      {
        PropertyInfo pi = this.GetType().GetProperty(name);
        if (pi == null) return string.Empty;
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
    /// Formats a DateTime property as MM/dd/yyyy HH:mm:ss.fff. A property of any other type fails
    /// the cast and comes back as "".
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
        DateTime dateV = (System.DateTime)v;
        return dateV.ToString("MM/dd/yyyy HH:mm:ss.fff");
      }
      catch
      {
        return string.Empty;
      }
    }
    /// <summary>
    /// Because it assigns through the real setter, a write that succeeds marks Dirty and sends a
    /// notification. A write that fails, such as a string assigned to Sequence, is silently
    /// dropped.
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
    /// The Id assignment runs OnPropertyChanged, so the copy comes back marked Dirty.
    /// </summary>
    public PartyType CopyWithoutIDs()
    {
      PartyType newEntity = this.Copy();
      newEntity.Id = 0;
      return newEntity;
    }
    /// <summary>
    /// Which fields survive depends entirely on PartyTypeDTO's two conversion methods.
    /// </summary>
    public PartyType Copy()
    {
      PartyTypeDTO dto = PartyTypeDTO.GetDTOFromDomainEntity(this);
      return PartyTypeDTO.GetDomainEntityFromDTO(dto);
    }
    #endregion 

    /// <summary>
    /// Only InstanceID is set here; every other property keeps its default, and Dirty stays false.
    /// </summary>
    public PartyType()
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
    public string Code
    {
      get { return _code; }
      set { _code = value; OnPropertyChanged("Code"); }
    }

    [DataMember()]
    public string Description
    {
      get { return _description; }
      set { _description = value; OnPropertyChanged("Description"); }
    }

    [DataMember()]
    public Nullable<int> Sequence
    {
      get { return _sequence; }
      set { _sequence = value; OnPropertyChanged("Sequence"); }
    }

    [DataMember()]
    public string ProgramControl
    {
      get { return _programControl; }
      set { _programControl = value; OnPropertyChanged("ProgramControl"); }
    }

    [DataMember()]
    public Nullable<bool> Active
    {
      get { return _active; }
      set { _active = value; OnPropertyChanged("Active"); }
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
    public Nullable<bool> DefaultRegularMail
    {
      get { return _defaultRegularMail; }
      set { _defaultRegularMail = value; OnPropertyChanged("DefaultRegularMail"); }
    }

    [DataMember()]
    public Nullable<bool> DefaultCertifiedMail
    {
      get { return _defaultCertifiedMail; }
      set { _defaultCertifiedMail = value; OnPropertyChanged("DefaultCertifiedMail"); }
    }
    
    /// <summary>
    /// Setting Dirty raises no event.
    /// </summary>
    public bool Dirty
    {
      get { return _dirty; }
      set { _dirty = value; }
    }

    /// <summary>
    /// Sets Dirty before notifying, so a handler that reads Dirty already sees true.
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

    public void SaveToXML(string file)
    {
      // Serializing first means a failure here happens before any file is created or deleted.
      string xml = this.ToXML();
      // save first to temp file to minimize potential lock time
      string tmp = System.IO.Path.GetTempFileName();
      // Fills the empty file that GetTempFileName created.
      System.IO.File.WriteAllText(tmp, xml);
      // now move file, replacing any existing one
      System.IO.File.Delete(file);
      // File.Move fails when the destination exists, which is why the target is deleted just
      // before it; File.Delete does nothing when the target is absent. Between the two calls the
      // target path does not exist.
      System.IO.File.Move(tmp, file);
      // remove temp file
      System.IO.File.Delete(tmp);
    }

    public static PartyType LoadXML(string xml)
    {
      return Serializer.DeserializeResponse<PartyType>(xml);
    }

    /// <summary>
    /// Read errors propagate to the caller; only the text is handed to LoadXML.
    /// </summary>
    public static PartyType LoadXMLFromFile(string file)
    {
      string xml = System.IO.File.ReadAllText(file);
      return PartyType.LoadXML(xml);
    }
    #endregion XML Serialization helpers
  }
}
