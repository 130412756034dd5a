/*
 * Keeps ReceiptGL rows in the context's ReceiptGLs set, stamping creator and modifier with the id
 * given to Init, and adds an Audit entry per add, change or delete when NeedToAuditTable returns
 * true for the type name. ById clears Dirty and calls UpdateDBCopy on a found row. Modify reads
 * entity.DBSynch to pick the tracked instance, captures its old values before stamping anything,
 * then copies the edited entity onto it. Added rows queue their audit in NeedToSaveAudits, while
 * changes and deletes go straight to Audits. Saving is left to the unit of work returned by
 * UnitofWork.
 */
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;

namespace TaxDeed.Infrastructure.Repositories
{
  public class ReceiptGLRepository : IReceiptGLRepository
  {
    private IDBContext _dbContext;     

    private long _loggedinUserId ;

    public ReceiptGLRepository(IDBContext dbContext)
    {
        _dbContext = dbContext;
    }


   public IUnitofWork UnitofWork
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

    public List<ReceiptGL> GetAll()
    {
    
            // Every loaded row has Dirty cleared, so untouched entities are not treated as edited.
            List<ReceiptGL> all = _dbContext.ReceiptGLs.ToList();

            foreach (ReceiptGL t in all)
            {
               t.Dirty = false;
            }
 
            return all;

    }


    public void Modify(ReceiptGL entity)
    {
        DateTime currentDateTime = _dbContext.GetCurrentDateTime();

        ReceiptGL DBsaved = entity.DBSynch;

        // Without DBSynch, the row is loaded by id, and First throws if it is missing. A DBSynch
        // whose id is not in Local is attached. Otherwise the tracked row is reloaded, unless
        // DontResetDBSynch keeps the snapshot.
        if (DBsaved == null)
            DBsaved = _dbContext.ReceiptGLs.First(t => t.Id == entity.Id);
        else if(_dbContext.ReceiptGLs.Local.Any(e => e.Id == entity.Id)==false)
            _dbContext.ReceiptGLs.Attach(DBsaved);        
        else if (!entity.DontResetDBSynch)
            DBsaved = _dbContext.ReceiptGLs.First(t => t.Id == entity.Id);

        // A reloaded row may be the edited instance itself, so its old values come from the entry.
        ReceiptGL DBold = DBsaved == entity.DBSynch ? DBsaved : (ReceiptGL)_dbContext.Entry(DBsaved).OriginalValues.ToObject();


        // A clean entity skips stamping, auditing and SetValues, so nothing changes in the
        // context.
        if (entity.Dirty)
        {
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = _dbContext.GetCurrentDateTime();

            // Create fields are filled only while they are still at their defaults, giving an
            // entity that never passed through Add a creation stamp.
            if (entity.CreateDate == DateTime.MinValue)
                entity.CreateDate = entity.ModifyDate.Value;

            if (entity.CreateByUserId == 0)
                entity.CreateByUserId = entity.ModifyByUserId.Value;
            
            entity.Dirty = false;

            // GetObjectType turns a proxy type into the entity type, so the name checked and
            // stored is the entity's.
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {

                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Modified";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDateTime;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                // DBold was taken before this block, before SetValues overwrites the tracked row.
                audit.OldValue = FastSerialize.SerializeObject(DBold, ObjectContext.GetObjectType(DBold.GetType()).Name, TypeAccessor.Create(DBold.GetType()));
                _dbContext.Audits.Add(audit);
            }

            // SetValues pushes the entity's properties onto the tracked instance, which is what
            // the change tracker later saves.
            _dbContext.Entry(DBsaved).CurrentValues.SetValues(entity);
        }


    }


    public void Delete(ReceiptGL entity)
    {
        // First throws if the id is missing. OldValue below serializes the caller's entity, not
        // the fetched row.
        ReceiptGL DBRemove = _dbContext.ReceiptGLs.First(t => t.Id == entity.Id);

          _dbContext.ReceiptGLs.Remove(DBRemove);

          if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
          {

              Audit audit = new Audit();
              audit.TableId = entity.Id;
              audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
              audit.Action = "Deleted";
              DateTime currentDateTime = _dbContext.GetCurrentDateTime();
              audit.CreateByUserId = _loggedinUserId;
              audit.CreateDate = currentDateTime;
              audit.ModifyByUserId = _loggedinUserId;
              audit.ModifyDate = currentDateTime;
              audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
              _dbContext.Audits.Add(audit);
          }

    }


    public void Add(ReceiptGL entity)
    {
        DateTime currentDateTime = _dbContext.GetCurrentDateTime();

        entity.CreateByUserId = _loggedinUserId;
        // One timestamp is used for both creation and modification, so a new row starts with
        // CreateDate equal to ModifyDate.
        entity.CreateDate = currentDateTime;
        entity.ModifyByUserId = _loggedinUserId;
        entity.ModifyDate = entity.CreateDate;      
       
        entity.Dirty = false;
        _dbContext.ReceiptGLs.Add(entity);


        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
        {

            Audit audit = new Audit();
            // The audit holds the entity in NeedToSave and is queued in NeedToSaveAudits, not
            // Audits. TableId is entity.Id as it stands before saving.
            audit.NeedToSave = entity;
            audit.TableId = entity.Id;
            audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
            audit.Action = "Added";
            audit.CreateByUserId = _loggedinUserId;
            audit.CreateDate = currentDateTime;
            audit.ModifyByUserId = _loggedinUserId;
            audit.ModifyDate = currentDateTime;
            audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
            _dbContext.NeedToSaveAudits.Add(audit);
        }

    }

    public ReceiptGL ById(long Id)
    {
        
            ReceiptGL r = (from t in _dbContext.ReceiptGLs where t.Id == Id select t).FirstOrDefault();

            // A missing id returns null. A found row has Dirty cleared before UpdateDBCopy.
            if (r != null)
                r.Dirty = false;
            else
                return null;

            r.UpdateDBCopy();

            return r;
       
    }



    public ReceiptGL ByIdWithNoLock(long id)
    {
        // ReadUncommitted lets the read see rows that other transactions have not committed,
        // without waiting on their locks. The value of ById is computed before finally calls
        // CommitTransaction.
        TransactionScope tran = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);

        try
        {
            return this.ById(id);

        }
        catch (Exception )
        {
            _dbContext.RollBackTransaction(tran);
            throw;
        }
        finally
        {
            _dbContext.CommitTransaction(tran);
        }
    }
  }
}
