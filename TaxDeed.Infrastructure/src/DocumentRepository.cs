/*
 * Stores Document records with their DocumentImage children through a shared IDBContext, stamping
 * the acting user and the context's time on each write and adding Audit rows for tables the
 * context says to audit. Init sets the user for later writes. GetAll, ById and ByIdWithNoLock
 * clear Dirty flags, and Modify later uses those flags to decide which values to copy onto the
 * tracked rows. Modify matches images by Id: matching images are updated, images found only in the
 * database are removed, and images found only on the entity are added. No method saves; changes
 * stay pending in the context behind UnitofWork.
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
    public class DocumentRepository : IDocumentRepository
    {
          /// <summary>
          /// Every entity this repository attaches, removes or adds, and every audit it creates,
          /// stays pending in this context until the unit of work saves.
          /// </summary>
          private IDBContext _dbContext = null;
          /// <summary>
          /// Used for all create, modify and audit user stamps; it stays 0 until Init is called.
          /// </summary>
          private long _loggedinUserId;
          

          public DocumentRepository(IDBContext dbContext)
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
              // Time comes from the context and not the local clock, so stamps match what Modify,
              // Add and Delete write.
              return _dbContext.GetCurrentDateTime();
          }

          #region IDocumentRepository Interface for Document


          public List<Document> GetAll()
          {
                
              // Images are loaded with each document and every Dirty flag is cleared, so a later
              // Modify copies only changes made after this read; unlike ById, UpdateDBCopy is not
              // called here.
              List<Document> items = _dbContext.Documents.Include(i => i.DocumentImages).ToList();
              foreach (var entity in items)
              {
                  entity.Dirty = false;
              foreach (var DocumentImage in entity.DocumentImages)
              {
                  DocumentImage.Dirty = false;
              }
              }



              return items;
          }

          public void Modify(Document entity)
          {
              // One reading stamps the audits and child images, so everything written in this call
              // shares a time.
              DateTime dtCurrent = _dbContext.GetCurrentDateTime();
              Document DBSynch =  entity.DBSynch;
              if (DBSynch == null)
              {
                  // The entity has no snapshot, so the tracked row and its images are loaded;
                  // First throws InvalidOperationException when no Document has this Id.
                  DBSynch = _dbContext.Documents.Include(i => i.DocumentImages).First(t => t.Id == entity.Id);
              }
              else
              {
                  if (!_dbContext.Documents.Local.Any(e => e.Id == entity.Id))
                  {
                      // The context is not tracking this Id, so the snapshot is attached as
                      // unchanged and becomes the row that receives the changes.
                      _dbContext.Documents.Attach(DBSynch);
                  }
                  else
                  {
                      // The context already tracks this Id, so the query returns the instance it
                      // holds, which can be the entity itself; DontResetDBSynch keeps the caller's
                      // snapshot instead.
                      if(!entity.DontResetDBSynch)
                         DBSynch = _dbContext.Documents.Include(i => i.DocumentImages).First(t => t.Id == entity.Id);
                  }
              }


              // A clean document skips the scalar copy and the audit but still goes through the
              // image matching below.
              if (entity.Dirty)
              {
                  entity.ModifyByUserId = _loggedinUserId;
                  entity.ModifyDate = _dbContext.GetCurrentDateTime();
                  // Creation stamps are filled only when they were never set; for example, a
                  // CreateDate of DateTime.MinValue becomes the new ModifyDate.
                  if (entity.CreateDate == DateTime.MinValue){
                      entity.CreateDate = entity.ModifyDate.Value;
                  }
                  if (entity.CreateByUserId == 0){
                      entity.CreateByUserId = entity.ModifyByUserId.Value;
                  }

                  entity.Dirty = false;
                  // GetObjectType maps an EF proxy type back to its entity type, so the audit
                  // check and TableName use the entity name.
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
                      Document oldDBSynch = ReferenceEquals(DBSynch, entity) && entity.DBSynch != null ? entity.DBSynch : DBSynch;
                      audit.OldValue = FastSerialize.SerializeObject(oldDBSynch, ObjectContext.GetObjectType(oldDBSynch.GetType()).Name, TypeAccessor.Create(oldDBSynch.GetType()));
                      _dbContext.Audits.Add(audit);
                  }

                // Copies the entity's scalar values onto the tracked row, and EF marks the
                // properties whose values differ as modified; navigation collections are not
                // copied, so images are handled below.
                _dbContext.Entry(DBSynch).CurrentValues.SetValues(entity);

              }
    



              // Update or delete children
              var DBSynchDocumentImagesList = DBSynch.DocumentImages.ToList();
              // The loop walks a list copy because Remove can change DBSynch.DocumentImages while
              // it runs, and the add pass uses the same copy as its baseline. Example: stored
              // images 5 and 7 with entity images 5 and 0 means 5 is updated if dirty, 7 is
              // deleted and 0 is added.
              foreach (var DocumentImageInDB in DBSynchDocumentImagesList)
              {
                  // SingleOrDefault throws if the entity holds more than one image with this Id.
                  var DocumentImage = entity.DocumentImages.SingleOrDefault(i => i.Id == DocumentImageInDB.Id);
                  if (DocumentImage != null)
                      {
                              // Clean matching images are left as stored.
                              if (DocumentImage.Dirty)
                              {
                                   DocumentImage.ModifyByUserId = _loggedinUserId;
                                   DocumentImage.ModifyDate = dtCurrent;
                                   if (DocumentImage.CreateDate == DateTime.MinValue)
                                   {
                                       DocumentImage.CreateDate = DocumentImage.ModifyDate.Value;
                                   }
                                   if (DocumentImage.CreateByUserId == 0){
                                       DocumentImage.CreateByUserId = DocumentImage.ModifyByUserId.Value;
                                   }
                                  DocumentImage.Dirty = false;
                                  if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(DocumentImage.GetType()).Name))
                                  {
                                      Audit audit = new Audit();
                                      audit.TableId = DocumentImage.Id;
                                      audit.TableName = ObjectContext.GetObjectType(DocumentImage.GetType()).Name;
                                      audit.Action = "Modified";
                                      audit.CreateByUserId = _loggedinUserId;
                                      audit.CreateDate = dtCurrent;
                                      audit.ModifyByUserId = _loggedinUserId;
                                      audit.ModifyDate = dtCurrent;
                                      audit.NewValue = FastSerialize.SerializeObject(DocumentImage, ObjectContext.GetObjectType(DocumentImage.GetType()).Name, TypeAccessor.Create(DocumentImage.GetType()));
                                      // When the tracked row is the edited instance itself, its stored values come from the entry.
                                      DocumentImage oldDocumentImageInDB = ReferenceEquals(DocumentImageInDB, DocumentImage) && _dbContext.Entry(DocumentImageInDB).State != EntityState.Added ? (DocumentImage)_dbContext.Entry(DocumentImageInDB).OriginalValues.ToObject() : DocumentImageInDB;
                                      audit.OldValue = FastSerialize.SerializeObject(oldDocumentImageInDB, ObjectContext.GetObjectType(oldDocumentImageInDB.GetType()).Name, TypeAccessor.Create(oldDocumentImageInDB.GetType()));
                                      _dbContext.Audits.Add(audit);
                                  }


                             // Copies the edited image's scalars onto the tracked stored image.
                             _dbContext.Entry(DocumentImageInDB).CurrentValues.SetValues(DocumentImage);

                       }
                    }
                  else
                  {
                      // A stored image missing from the entity is removed, and its audit records
                      // only OldValue.
                      _dbContext.DocumentImages.Remove(DocumentImageInDB);
                      if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(DocumentImageInDB.GetType()).Name))
                      {
                          Audit audit = new Audit();
                          audit.TableId = DocumentImageInDB.Id;
                          audit.TableName = ObjectContext.GetObjectType(DocumentImageInDB.GetType()).Name;
                          audit.Action = "Deleted";
                          audit.CreateByUserId = _loggedinUserId;
                          audit.CreateDate = dtCurrent;
                          audit.ModifyByUserId = _loggedinUserId;
                          audit.ModifyDate = dtCurrent;
                          audit.OldValue = FastSerialize.SerializeObject(DocumentImageInDB, ObjectContext.GetObjectType(DocumentImageInDB.GetType()).Name, TypeAccessor.Create(DocumentImageInDB.GetType()));
                          _dbContext.Audits.Add(audit);

                      }
                  }
              }



              foreach (var DocumentImage in entity.DocumentImages)
              {
                  // An image counts as new when its Id matches nothing in the stored list,
                  // whatever that Id value is.
                  var DocumentImageInDB = DBSynchDocumentImagesList.Any(i => i.Id == DocumentImage.Id);
                  if (!DocumentImageInDB)
                  {
                      // New images always get fresh creation stamps, while updated images keep any
                      // creation stamps already set.
                      DocumentImage.ModifyByUserId = _loggedinUserId;
                      DocumentImage.ModifyDate = dtCurrent;
                      DocumentImage.CreateDate = DocumentImage.ModifyDate.Value;
                      DocumentImage.CreateByUserId = DocumentImage.ModifyByUserId.Value;
                      DocumentImage.Dirty = false;
                      if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(DocumentImage.GetType()).Name))
                      {
                          Audit audit = new Audit();
                          // Added audits keep a reference to the image and go to NeedToSaveAudits,
                          // not Audits; TableId is read now, before any save.
                          audit.NeedToSave = DocumentImage;
                          audit.TableId = DocumentImage.Id;
                          audit.TableName = ObjectContext.GetObjectType(DocumentImage.GetType()).Name;
                          audit.Action = "Added";
                          audit.CreateByUserId = _loggedinUserId;
                          audit.CreateDate = dtCurrent;
                          audit.ModifyByUserId = _loggedinUserId;
                          audit.ModifyDate = dtCurrent;
                          audit.NewValue = FastSerialize.SerializeObject(DocumentImage, ObjectContext.GetObjectType(DocumentImage.GetType()).Name, TypeAccessor.Create(DocumentImage.GetType()));
                          _dbContext.NeedToSaveAudits.Add(audit);
                      }


                      // Adding the image to the tracked parent's collection lets EF change
                      // detection pick it up as a new row.
                      DBSynch.DocumentImages.Add(DocumentImage);
                  }
              }
            



          }

          public void Delete(Document entity)
          {
              // Loads the tracked row with its images; First throws InvalidOperationException when
              // the Id is missing.
              var dbEntry = _dbContext.Documents.Include(i => i.DocumentImages).First(t => t.Id == entity.Id);
              _dbContext.Documents.Remove(dbEntry);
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
                                      // row, and the removed images get no audits of their own.
                                      audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                                      _dbContext.Audits.Add(audit);
                                  }
          }

          public void Add(Document entity)
          {
              DateTime dtCurrent = _dbContext.GetCurrentDateTime();
              // Both creation and modify stamps are overwritten with the current user and time,
              // whatever the caller set.
              entity.CreateByUserId = _loggedinUserId;
              entity.CreateDate = dtCurrent;
              entity.ModifyByUserId = _loggedinUserId;
              entity.ModifyDate = entity.CreateDate;
              entity.Dirty = false;
              // Images are stamped and their audits queued before the parent's, so their Added
              // audits come first in NeedToSaveAudits.
              foreach (var DocumentImage in entity.DocumentImages)
              {
                      DocumentImage.ModifyByUserId = _loggedinUserId;
                      DocumentImage.ModifyDate = dtCurrent;
                      DocumentImage.CreateDate = DocumentImage.ModifyDate.Value;
                      DocumentImage.CreateByUserId = DocumentImage.ModifyByUserId.Value;
                      DocumentImage.Dirty = false;
                   if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(DocumentImage.GetType()).Name))
                   {
                       Audit audit = new Audit();
                       audit.NeedToSave = DocumentImage;
                       audit.TableId = DocumentImage.Id;
                       audit.TableName = ObjectContext.GetObjectType(DocumentImage.GetType()).Name;
                       audit.Action = "Added";
                       audit.CreateByUserId = _loggedinUserId;
                       audit.CreateDate = dtCurrent;
                       audit.ModifyByUserId = _loggedinUserId;
                       audit.ModifyDate = dtCurrent;
                       audit.NewValue = FastSerialize.SerializeObject(DocumentImage, ObjectContext.GetObjectType(DocumentImage.GetType()).Name, TypeAccessor.Create(DocumentImage.GetType()));
                       _dbContext.NeedToSaveAudits.Add(audit);
                   }

              }
              // DbSet.Add also adds the images reachable through the document's collection.
              _dbContext.Documents.Add(entity);
              if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
              {
                  Audit audit = new Audit();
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

          public Document ById(long Id)
          {
                // Returns null when no Document has this Id; otherwise Dirty is cleared on the
                // document and every image before UpdateDBCopy is called.
                var Document = _dbContext.Documents.Include(i => i.DocumentImages).FirstOrDefault(t => t.Id == Id);
                 if (Document != null)
                 {
                     Document.Dirty = false;
                 }
                 else
                 {
                     return null;
                 }
                foreach (var DocumentImage in Document.DocumentImages)
                {
                    DocumentImage.Dirty = false;
                }

              Document.UpdateDBCopy();
              return Document;
          }

          public Document ByIdWithNoLock(long id)
          {
              // ReadUncommitted lets the read proceed without waiting on other writers' locks and
              // can see their uncommitted rows.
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
                   // On success this runs after ById's result is computed.
                   _dbContext.CommitTransaction(trans);
              }
          }

          #endregion
    }
}
