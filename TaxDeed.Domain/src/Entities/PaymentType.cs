/*
 * Represents a payment type lookup entry that tracks edits the same way as the other entities:
 * each data setter stores its value, marks the object Dirty and raises PropertyChanged. CreateNew
 * gives a starting entry with empty strings and zero ids instead of nulls. Copy converts to
 * PaymentTypeDTO and back, and UpdateDBCopy keeps such a copy in DBSynch as a snapshot. Reflection
 * helpers get and set properties by name and hide every error. The XML helpers use the shared
 * Serializer and save by way of a temp file copied over the target.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using System.ComponentModel;
using ExpressMath;

using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;


namespace TaxDeed.Domain.Entities
{
  public class PaymentType : INotifyPropertyChanged, ICoreLib
  {
    private long _id;
    private string _code;
    private string _description;
    private string _reportCategory;
    private string _programControl;
    private Nullable<long> _refundFeeId;
    private Nullable<long> _overageFeeId;
    private Nullable<long> _endorsementId;
    private Nullable<long> _gLNumberId;
    private string _outsideCCFormula;
    private Nullable<bool> _active;
    private long _createByUserId;
    private DateTime _createDate;
    private Nullable<long> _modifyByUserId;
    private Nullable<DateTime> _modifyDate;
    private string _onlineAuctionCode;
    private Nullable<bool> _onlineAuctionSkip;
    /// <summary>
    /// Backing field for Dirty; within this class it only ever goes from false to true.
    /// </summary>
    private bool _dirty;
    public override string ToString()
    {
      return "PaymentType: " + "Id=" + this.Id + " " + "Code=" + Code + " " + "Description=" + this.Description;
    }
    /// <summary>
    /// Fills the strings with "" and the four id properties with 0 rather than leaving them null,
    /// and sets Active to true and OnlineAuctionSkip to false. OutsideCCFormula, OnlineAuctionCode
    /// and ModifyDate stay null. Every assignment passes through a setter, so the result is already
    /// Dirty.
    /// </summary>
    public static PaymentType CreateNew()
    {
      PaymentType newPaymentType = new PaymentType();
      newPaymentType.Code = "";
      newPaymentType.Description = "";
      newPaymentType.ReportCategory = "";
      newPaymentType.ProgramControl = "";
      newPaymentType.RefundFeeId = 0;
      newPaymentType.OverageFeeId = 0;
      newPaymentType.EndorsementId = 0;
      newPaymentType.Active = true;
      newPaymentType.GLNumberId = 0;
      newPaymentType.OnlineAuctionSkip = false;
      return newPaymentType;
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
    /// Null until UpdateDBCopy runs.
    /// </summary>
    public PaymentType DBSynch { get; set; }

    public void UpdateDBCopy()
    {
      this.DBSynch = this.Copy();
    }

    #endregion 

    #region Property Callers

    /// <summary>
    /// After CreateNew, "RefundFeeId" yields "0" and "OutsideCCFormula" yields "" because its value
    /// is null. An unknown name, an indexer, or any exception also yields "".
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
    /// CreateDate is a non-nullable DateTime, so on an untouched object it formats the default
    /// DateTime value rather than returning "". Any property that is not a DateTime throws on the
    /// cast, and the catch returns "".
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
    /// Writes through the property's setter, so a successful write marks Dirty and sends a
    /// notification. Unknown names, indexers and exceptions such as a type mismatch all end
    /// silently.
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
    /// Only Id is cleared. RefundFeeId, OverageFeeId, EndorsementId and GLNumberId stay as Copy
    /// produced them, and the Id setter marks the copy Dirty.
    /// </summary>
    public PaymentType CopyWithoutIDs()
    {
      PaymentType newEntity = this.Copy();
      newEntity.Id = 0;
      return newEntity;
    }

    /// <summary>
    /// Whatever PaymentTypeDTO's conversions leave out is missing from the copy.
    /// </summary>
    public PaymentType Copy()
    {
      PaymentTypeDTO dto = PaymentTypeDTO.GetDTOFromDomainEntity(this);
      return PaymentTypeDTO.GetDomainEntityFromDTO(dto);
    }
    #endregion 

    /// <summary>
    /// Each instance gets a new Guid. Dirty stays false until a setter runs.
    /// </summary>
    public PaymentType()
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
    public string ReportCategory
    {
      get { return _reportCategory; }
      set { _reportCategory = value; OnPropertyChanged("ReportCategory"); }
    }

    [DataMember()]
    public string ProgramControl
    {
      get { return _programControl; }
      set { _programControl = value; OnPropertyChanged("ProgramControl"); }
    }

    [DataMember()]
    public Nullable<long> RefundFeeId
    {
      get { return _refundFeeId; }
      set { _refundFeeId = value; OnPropertyChanged("RefundFeeId"); }
    }

    [DataMember()]
    public Nullable<long> OverageFeeId
    {
      get { return _overageFeeId; }
      set { _overageFeeId = value; OnPropertyChanged("OverageFeeId"); }
    }

    [DataMember()]
    public Nullable<long> EndorsementId
    {
      get { return _endorsementId; }
      set { _endorsementId = value; OnPropertyChanged("EndorsementId"); }
    }

    [DataMember()]
    public Nullable<long> GLNumberId
    {
      get { return _gLNumberId; }
      set { _gLNumberId = value; OnPropertyChanged("GLNumberId"); }
    }

    /// <summary>
    /// Stored as plain text; nothing in this class evaluates it.
    /// </summary>
    [DataMember()]
    public string OutsideCCFormula
    {
      get { return _outsideCCFormula; }
      set { _outsideCCFormula = value; OnPropertyChanged("OutsideCCFormula"); }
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
    public string OnlineAuctionCode
    {
      get { return _onlineAuctionCode; }
      set { _onlineAuctionCode = value; OnPropertyChanged("OnlineAuctionCode"); }
    }

    [DataMember()]
    public Nullable<bool> OnlineAuctionSkip
    {
      get { return _onlineAuctionSkip; }
      set { _onlineAuctionSkip = value; OnPropertyChanged("OnlineAuctionSkip"); }
    }
    
    public bool Dirty
    {
      get { return _dirty; }
      set { _dirty = value; }
    }

    /// <summary>
    /// Dirty is set before handlers run, even when the assigned value equals the current one.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
      this.Dirty = true;

      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #region XML Serialization helpers

    /// <summary>
    /// Hands the serializer the runtime type from GetType rather than a fixed type.
    /// </summary>
    public string ToXML()
    {
      return Serializer.SerializeResponse(this, this.GetType());
    }

    /// <summary>
    /// The temp file receives the full XML before it is copied over the target, so readers never see a
    /// truncated file.
    /// </summary>
    public void SaveToXML(string file)
    {
      // Serialization runs before any file is touched, so an exception here creates no temp file
      // and leaves the target unchanged.
      string xml = this.ToXML();
      // save first to temp file to minimize potential lock time
      string tmp = System.IO.Path.GetTempFileName();
      // Overwrites the empty file GetTempFileName created with the complete document.
      System.IO.File.WriteAllText(tmp, xml);
      // now copy file over the target
      System.IO.File.Copy(tmp, file, true);
      // remove temp file
      System.IO.File.Delete(tmp);
    }

    public static PaymentType LoadXML(string xml)
    {
      return Serializer.DeserializeResponse<PaymentType>(xml);
    }

    /// <summary>
    /// I/O exceptions from ReadAllText are not caught and reach the caller.
    /// </summary>
    public static PaymentType LoadXMLFromFile(string file)
    {
      string xml = System.IO.File.ReadAllText(file);
      return PaymentType.LoadXML(xml);
    }
    #endregion XML Serialization helpers
  }
}
