/*
 * Stores DocumentType records through a shared IDBContext, stamping the acting user and the
 * context's time on each write and adding Audit rows for tables the context says to audit. Init
 * sets the user. Reads clear Dirty, and Modify copies values onto the tracked row only when Dirty
 * is set again. Unlike the document path, there are no child rows to match. No method saves;
 * changes stay pending behind UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.DBContext;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;




using System.Xml.Serialization;

using System.ServiceModel;
using System.CodeDom.Compiler;
using System.Web.Services;
using System.Data;



using TaxDeed.Infrastructure.CrossCutting.Utilities;
using System.Security.Cryptography;

namespace TaxDeed.Infrastructure.Repositories
{
    public class DocumentTypeRepository : IDocumentTypeRepository
    {
          /// <summary>
          /// Every entity this repository attaches, removes or adds, and every audit it creates,
          /// stays pending here until the unit of work saves.
          /// </summary>
          private IDBContext _dbContext = null;
          /// <summary>
          /// Used for all user stamps; it stays 0 until Init is called.
          /// </summary>
          private long _loggedinUserId;
          

          public DocumentTypeRepository(IDBContext dbContext)
          {
              _dbContext = dbContext; 
               


          }


          public IUnitofWork UnitofWork
          {
              get
              {
                  // The as cast returns null when the context does not implement IUnitofWork.
                  return _dbContext as IUnitofWork;
              }
          }


          public void Init(long loggedinUserId)
          {
              _loggedinUserId = loggedinUserId;
          }

          public DateTime GetCurrentDateTime()
          {
              return _dbContext.GetCurrentDateTime();
          }

          #region IDocumentTypeRepository Interface for DocumentType


          public List<DocumentType> GetAll()
          {
                
              // There are no children to load; only the Dirty flags are cleared, and UpdateDBCopy
              // is not called.
              List<DocumentType> items = _dbContext.DocumentTypes.ToList();
              foreach (var entity in items)
              {
                  entity.Dirty = false;
              }



              return items;
          }

          public void Modify(DocumentType entity)
          {
              DateTime dtCurrent = _dbContext.GetCurrentDateTime();
              DocumentType DBSynch =  entity.DBSynch;
              if (DBSynch == null)
              {
                  // There is no snapshot, so the tracked row is loaded; First throws
                  // InvalidOperationException when the Id is missing.
                  DBSynch = _dbContext.DocumentTypes.First(t => t.Id == entity.Id);
              }
              else
              {
                  if (!_dbContext.DocumentTypes.Local.Any(e => e.Id == entity.Id))
                  {
                      // The context is not tracking this Id, so the snapshot is attached as
                      // unchanged and receives the changes.
                      _dbContext.DocumentTypes.Attach(DBSynch);
                  }
                  else
                  {
                      // The context already tracks this Id, so the query returns the held
                      // instance, which can be the entity itself, unless DontResetDBSynch keeps
                      // the snapshot.
                      if(!entity.DontResetDBSynch)
                         DBSynch = _dbContext.DocumentTypes.First(t => t.Id == entity.Id);
                  }
              }


              // A clean entity makes Modify do nothing beyond locating the row.
              if (entity.Dirty)
              {
                  entity.ModifyByUserId = _loggedinUserId;
                  entity.ModifyDate = _dbContext.GetCurrentDateTime();
                  // Creation stamps are filled only when unset, for example a CreateDate of
                  // DateTime.MinValue or a CreateByUserId of 0.
                  if (entity.CreateDate == DateTime.MinValue){
                      entity.CreateDate = entity.ModifyDate.Value;
                  }
                  if (entity.CreateByUserId == 0){
                      entity.CreateByUserId = entity.ModifyByUserId.Value;
                  }

                  entity.Dirty = false;
                  if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                  {
                      Audit audit = new Audit();
                      audit.TableId = entity.Id;
                      audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                      audit.Action = "Modified";
                      audit.CreateByUserId = _loggedinUserId;
                      audit.CreateDate = dtCurrent;
                      audit.ModifyByUserId = _loggedinUserId;
                      audit.ModifyDate = dtCurrent;
                      audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                      // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                      DocumentType oldDBSynch = ReferenceEquals(DBSynch, entity) && entity.DBSynch != null ? entity.DBSynch : DBSynch;
                      audit.OldValue = FastSerialize.SerializeObject(oldDBSynch, ObjectContext.GetObjectType(oldDBSynch.GetType()).Name, TypeAccessor.Create(oldDBSynch.GetType()));
                      _dbContext.Audits.Add(audit);
                  }

                // EF marks as modified the scalar properties whose values differ from the tracked
                // row.
                _dbContext.Entry(DBSynch).CurrentValues.SetValues(entity);

              }
    



          }

          public void Delete(DocumentType entity)
          {
              // First throws InvalidOperationException when no DocumentType has this Id.
              var dbEntry = _dbContext.DocumentTypes.First(t => t.Id == entity.Id);
              _dbContext.DocumentTypes.Remove(dbEntry);
              if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                                  {
                                      Audit audit = new Audit();
                                      audit.TableId = entity.Id;
                                      audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                                      audit.Action = "Deleted";
                                      DateTime dtCurrent = _dbContext.GetCurrentDateTime();
                                      audit.CreateByUserId = _loggedinUserId;
                                      audit.CreateDate = dtCurrent;
                                      audit.ModifyByUserId = _loggedinUserId;
                                      audit.ModifyDate = dtCurrent;
                                      // OldValue serializes the caller's entity, not the loaded
                                      // row.
                                      audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                                      _dbContext.Audits.Add(audit);
                                  }
          }

          public void Add(DocumentType entity)
          {
              DateTime dtCurrent = _dbContext.GetCurrentDateTime();
              // Both creation and modify stamps are overwritten, whatever the caller set.
              entity.CreateByUserId = _loggedinUserId;
              entity.CreateDate = dtCurrent;
              entity.ModifyByUserId = _loggedinUserId;
              entity.ModifyDate = entity.CreateDate;
              entity.Dirty = false;
              _dbContext.DocumentTypes.Add(entity);
              if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
              {
                  Audit audit = new Audit();
                  // The audit keeps a reference to the new row and is queued in NeedToSaveAudits;
                  // TableId is read before any save.
                  audit.NeedToSave = entity;
                  audit.TableId = entity.Id;
                  audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                  audit.Action = "Added";
                  audit.CreateByUserId = _loggedinUserId;
                  audit.CreateDate = dtCurrent;
                  audit.ModifyByUserId = _loggedinUserId;
                  audit.ModifyDate = dtCurrent;
                  audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                  _dbContext.NeedToSaveAudits.Add(audit);
              }
          }

          public DocumentType ById(long Id)
          {
                // Returns null when the Id is missing; otherwise Dirty is cleared before
                // UpdateDBCopy is called.
                var DocumentType = _dbContext.DocumentTypes.FirstOrDefault(t => t.Id == Id);
                 if (DocumentType != null)
                 {
                     DocumentType.Dirty = false;
                 }
                 else
                 {
                     return null;
                 }


              DocumentType.UpdateDBCopy();
              return DocumentType;
          }

          public DocumentType ByIdWithNoLock(long id)
          {
              // ReadUncommitted lets the read skip waiting on other writers' locks and can see
              // their uncommitted rows.
              var trans = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);
              try
              {
                  return ById(id);
              }
              catch (Exception)
              {
                  // On failure the transaction is rolled back and the exception is rethrown with
                  // its original stack.
                  _dbContext.RollBackTransaction(trans);
                  throw;
              }
              finally {
                   _dbContext.CommitTransaction(trans);
              }
          }

          #endregion
    }
}
