/*
 * Keeps PaymentType rows in the context's PaymentTypes set and writes an Audit record for each
 * add, change or delete whenever NeedToAuditTable says the type is audited. Init has to run first,
 * because the stored user id stamps the Create/Modify fields and the audits; without it they get
 * 0. ById loads a row, clears Dirty and calls UpdateDBCopy. Modify then uses the entity's DBSynch
 * to choose which instance takes the edits and where the old values for the audit come from. No
 * method here saves: changes stay in the context until the unit of work exposed by UnitofWork
 * commits them.
 */
using System.Data.Entity.Infrastructure;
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
  public class PaymentTypeRepository : IPaymentTypeRepository
  {
    private IDBContext _dbContext;     

    private long _loggedinUserId ;

    public PaymentTypeRepository(IDBContext dbContext)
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

    public List<PaymentType> GetAll()
    {
    
            // Dirty is cleared on every loaded row, so freshly read entities do not count as
            // edited.
            List<PaymentType> all = _dbContext.PaymentTypes.ToList();

            foreach (PaymentType t in all)
            {
               t.Dirty = false;
            }
 
            return all;

    }


    public void Modify(PaymentType entity)
    {
        DateTime currentDateTime = _dbContext.GetCurrentDateTime();

        PaymentType DBsaved = entity.DBSynch;

        // Chooses the tracked instance to update. With no DBSynch, the row is loaded by id, and
        // First throws if it is gone. A DBSynch whose id is not in the Local set is attached as it
        // is. Otherwise the tracked row is reloaded, unless DontResetDBSynch keeps the snapshot.
        if (DBsaved == null)
            DBsaved = _dbContext.PaymentTypes.First(t => t.Id == entity.Id);
        else if(_dbContext.PaymentTypes.Local.Any(e => e.Id == entity.Id)==false)
            _dbContext.PaymentTypes.Attach(DBsaved);        
        else if (!entity.DontResetDBSynch)
            DBsaved = _dbContext.PaymentTypes.First(t => t.Id == entity.Id);


        // Only Dirty entities are stamped, audited and copied onto the tracked row. A clean entity
        // leaves the context unchanged.
        if (entity.Dirty)
        {
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = _dbContext.GetCurrentDateTime();

            // Create fields are filled only when they are still at their defaults, so an entity
            // that never went through Add still gets a creation stamp.
            if (entity.CreateDate == DateTime.MinValue)
                entity.CreateDate = entity.ModifyDate.Value;

            if (entity.CreateByUserId == 0)
                entity.CreateByUserId = entity.ModifyByUserId.Value;
            
            entity.Dirty = false;

            // GetObjectType maps a proxy type back to the entity type, so the name checked is the
            // entity's own.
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
                // While DBsaved is still the DBSynch snapshot, it serves as the old value. A
                // reloaded row's pre-edit values come from the entry's OriginalValues instead.
                PaymentType DBold = ReferenceEquals(DBsaved, entity.DBSynch) ? DBsaved : (PaymentType)_dbContext.Entry(DBsaved).OriginalValues.ToObject();
                audit.OldValue = FastSerialize.SerializeObject(DBold, ObjectContext.GetObjectType(DBold.GetType()).Name, TypeAccessor.Create(DBold.GetType()));
                _dbContext.Audits.Add(audit);
            }

            // SetValues copies the entity's properties onto the tracked instance, so the change
            // tracker records the edit even when the entity itself is not the tracked object.
            _dbContext.Entry(DBsaved).CurrentValues.SetValues(entity);
        }


    }


    public void Delete(PaymentType entity)
    {
        // First throws if no row has this id. The audit below serializes the caller's entity, not
        // this fetched row.
        PaymentType DBRemove = _dbContext.PaymentTypes.First(t => t.Id == entity.Id);

          _dbContext.PaymentTypes.Remove(DBRemove);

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


    public void Add(PaymentType entity)
    {
        DateTime currentDateTime = _dbContext.GetCurrentDateTime();

        entity.CreateByUserId = _loggedinUserId;
        // One timestamp serves both creation and modification, so a new row has CreateDate equal
        // to ModifyDate.
        entity.CreateDate = currentDateTime;
        entity.ModifyByUserId = _loggedinUserId;
        entity.ModifyDate = entity.CreateDate;      
       
        entity.Dirty = false;
        _dbContext.PaymentTypes.Add(entity);


        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
        {

            Audit audit = new Audit();
            // This audit keeps a link to the entity in NeedToSave and goes to NeedToSaveAudits
            // rather than to Audits. TableId holds entity.Id as it stands before any save.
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

    public PaymentType ById(long Id)
    {
        
            PaymentType r = (from t in _dbContext.PaymentTypes where t.Id == Id select t).FirstOrDefault();

            // Returns null when no row has this id. For a found row, Dirty is cleared before
            // UpdateDBCopy runs.
            if (r != null)
                r.Dirty = false;
            else
                return null;

            r.UpdateDBCopy();

            return r;
       
    }



    public PaymentType ByIdWithNoLock(long id)
    {
        // ReadUncommitted lets the lookup read rows that other transactions have not committed,
        // without waiting on their locks. The result of ById is computed before the finally block
        // calls CommitTransaction.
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
