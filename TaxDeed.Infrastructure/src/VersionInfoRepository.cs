/*
 * Stages inserts, updates and deletes of VersionInfo rows on a shared IDBContext, and writes an
 * Audit record for each change when the context reports that the table is audited. Init sets the
 * acting user id used for every Create/Modify stamp and audit, so it must be called before the
 * write methods. The flow matches the user repository, except that there are no child rows. Modify
 * picks or attaches a tracked copy, then copies the incoming values onto it only when Dirty is
 * set. Nothing is saved here; pending rows and audits stay in the context.
 */
using AuthorizeNet;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.DBContext;
using System.Transactions;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;

namespace TaxDeed.Infrastructure.Repositories
{
  public class VersionInfoRepository : IVersionInfoRepository
  {
    #region Fields

    /// <summary>
    /// Context used for queries, tracking and audit rows; UnitofWork returns this same object.
    /// </summary>
    private IDBContext _dbContext;

    /// <summary>
    /// Acting user id; it is 0 until Init is called.
    /// </summary>
    private long _loggedinUserId;

    #endregion Fields

    #region Constructors

    public VersionInfoRepository(IDBContext dbContext)
    {
      _dbContext = dbContext;
    
    }

    #endregion Constructors

    #region Methods

    public Domain.UnitofWork.IUnitofWork UnitofWork
    {
      get { return _dbContext; }
    }

    public void Init(long loggedinUserId)
    {
      _loggedinUserId = loggedinUserId;
    }

    public DateTime GetCurrentDateTime()
    {
      return _dbContext.GetCurrentDateTime();
    }

    #endregion Methods

    #region Public Methods

    /// <summary>
    /// Dirty is cleared on each loaded row so that a later Modify does not treat it as edited.
    /// </summary>
    public List<VersionInfo> GetAll()
    {
      // fetch the excisting VersionInfos form DB
      List<VersionInfo> ExcisitngVersionInfos = _dbContext.VersionInfoes.ToList<VersionInfo>();

      foreach (VersionInfo VersionInfo in ExcisitngVersionInfos)
      {
        VersionInfo.Dirty = false;
      }

      return ExcisitngVersionInfos;
    }

    /// <summary>
    /// With Dirty clear, this method may still query or attach a row, but it changes no values and
    /// writes no audit.
    /// </summary>
    public void Modify(VersionInfo entity)
    {

      DateTime DateNow = _dbContext.GetCurrentDateTime();

      // fetch the excisting VersionInfo from DB
      VersionInfo ExcistingVersionInfo;

      #region DBSync handleing

      // With no snapshot, the row is queried (First throws if the Id is missing); a snapshot is
      // attached when nothing with that Id is tracked; otherwise it is reused only when
      // DontResetDBSynch is true.
      if (entity.DBSynch == null)
      {
        ExcistingVersionInfo = _dbContext.VersionInfoes.First(t => t.Id == entity.Id);
      }
      else if (_dbContext.VersionInfoes.Local.Any(e => e.Id == entity.Id) == false)
      {
        ExcistingVersionInfo = entity.DBSynch;
        _dbContext.VersionInfoes.Attach(ExcistingVersionInfo);
      }
      else
      {
        if (entity.DontResetDBSynch == true)
        { ExcistingVersionInfo = entity.DBSynch; }
        else
        { ExcistingVersionInfo = _dbContext.VersionInfoes.First(t => t.Id == entity.Id); }
      }

      #endregion DBSync handleing

      if (entity.Dirty == true)
      {
        #region parent dirty
        entity.ModifyByUserId = _loggedinUserId;
        entity.ModifyDate = _dbContext.GetCurrentDateTime();

        // A default CreateDate or a zero CreateByUserId is treated as unset and filled from the
        // new modify values.
        if (entity.CreateDate == DateTime.MinValue)
        { entity.CreateDate = (DateTime)entity.ModifyDate; }
        if (entity.CreateByUserId == 0)
        { entity.CreateByUserId = (long)entity.ModifyByUserId; }

        entity.Dirty = false;

        #region Log
        // GetObjectType turns a proxy type into the entity type, so the table name is the entity
        // class name.
        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
        {
          // When the tracked row is the entity itself, its pre-change values live in DBSynch.
          VersionInfo oldExcistingVersionInfo = ReferenceEquals(ExcistingVersionInfo, entity) && entity.DBSynch != null ? entity.DBSynch : ExcistingVersionInfo;
          // Both states are serialized before SetValues runs, so a separate tracked row still
          // holds its stored values for OldValue.
          Audit audit = new Audit()
          {
            TableId = entity.Id,
            TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
            Action = "Modified",
            CreateByUserId = _loggedinUserId,
            CreateDate = DateNow,
            ModifyByUserId = _loggedinUserId,
            ModifyDate = DateNow,
            NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())),
            OldValue = FastSerialize.SerializeObject(oldExcistingVersionInfo, ObjectContext.GetObjectType(oldExcistingVersionInfo.GetType()).Name, TypeAccessor.Create(oldExcistingVersionInfo.GetType())),
          };

          _dbContext.Audits.Add(audit);
        }
        #endregion

        // Only scalar values are copied onto the tracked row.
        _dbContext.Entry(ExcistingVersionInfo).CurrentValues.SetValues(entity);

        #endregion parent dirty 
      }



    }

    /// <summary>
    /// Refetches by Id and throws if no row exists; the audit OldValue comes from the caller's
    /// object.
    /// </summary>
    public void Delete(VersionInfo entity)
    {

      // fetch the excisting VersionInfo form DB
      VersionInfo ExcisitngVersionInfo = _dbContext.VersionInfoes.First(t => t.Id == entity.Id);

      _dbContext.VersionInfoes.Remove(ExcisitngVersionInfo);

      #region Log
      if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
      {
        DateTime DateNow = _dbContext.GetCurrentDateTime();
        Audit audit = new Audit()
        {
          TableId = entity.Id,
          TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
          Action = "Deleted",
          CreateByUserId = _loggedinUserId,
          CreateDate = DateNow,
          ModifyByUserId = _loggedinUserId,
          ModifyDate = DateNow,
          OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())),
        };

        _dbContext.Audits.Add(audit);
      }
      #endregion
    }

    /// <summary>
    /// Create and Modify stamps share one DateNow and the acting user id.
    /// </summary>
    public void Add(VersionInfo entity)
    {
      DateTime DateNow = _dbContext.GetCurrentDateTime();

      entity.CreateByUserId = _loggedinUserId;
      entity.CreateDate = DateNow;
      entity.ModifyByUserId = _loggedinUserId;
      entity.ModifyDate = entity.CreateDate;
      entity.Dirty = false;

      _dbContext.VersionInfoes.Add(entity);

      #region Log
      if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
      {
        // NeedToSave holds the entity with its Audit in NeedToSaveAudits.
        Audit audit = new Audit()
        {
          NeedToSave = entity,
          TableId = entity.Id,
          TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
          Action = "Added",
          CreateByUserId = _loggedinUserId,
          CreateDate = DateNow,
          ModifyByUserId = _loggedinUserId,
          ModifyDate = DateNow,
          NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())),
        };

        _dbContext.NeedToSaveAudits.Add(audit);
      }
      #endregion
    }

    /// <summary>
    /// Returns null when the Id is not found; otherwise Dirty is cleared before UpdateDBCopy runs.
    /// </summary>
    public VersionInfo ById(long Id)
    {
      VersionInfo entity = _dbContext.VersionInfoes
            .FirstOrDefault(t => t.Id == Id);

      if (entity != null)
      {
        entity.Dirty = false;
      }
      else
      {
        return null;
      }

      // save a copy of loaded entity to detect changes
      entity.UpdateDBCopy();
      return entity;
    }


    //NoLock statement

    public VersionInfo ByIdWithNoLock(long id)
    {
      // The lookup runs under Read Uncommitted; a failure rolls back before the rethrow, and the
      // finally block runs on both paths.
      TransactionScope ts = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);

      try
      {
        return ById(id);
      }
      catch (Exception ex)
      {
        _dbContext.RollBackTransaction(ts);
        throw;
      }
      finally
      {
        _dbContext.CommitTransaction(ts);
      }
    }

    #endregion Public Methods

  }
}
