/*
 * Stages inserts, updates and deletes of User rows and their UserPreference children on a shared
 * IDBContext, and writes an Audit record for each change when the context reports that the
 * entity's table is audited. Init must be called first, because every Create/Modify stamp and
 * every Audit takes the acting user id it stores. Modify finds a tracked copy of the user, copies
 * the incoming values onto it when Dirty is set, then compares the preference lists by Id to
 * update, delete or add children. No method here saves. Changes and Audit rows wait in the
 * context; audits for added rows go to NeedToSaveAudits and keep a reference to their entity.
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
  public class UserRepository : IUserRepository
  {
    #region Fields

    /// <summary>
    /// Single context used for queries, change tracking and audit rows; the UnitofWork property
    /// hands out this same object.
    /// </summary>
    private IDBContext _dbContext;

    /// <summary>
    /// Acting user id; it is 0 until Init is called.
    /// </summary>
    private long _loggedinUserId;

    #endregion Fields

    #region Constructors

    public UserRepository(IDBContext dbContext)
    {
      _dbContext = dbContext;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Returns the context itself, so callers work with the very context that holds this
    /// repository's pending changes.
    /// </summary>
    public Domain.UnitofWork.IUnitofWork UnitofWork
    {
      get { return _dbContext; }
    }

    public void Init(long loggedinUserId)
    {
      _loggedinUserId = loggedinUserId;
    }

    /// <summary>
    /// Delegates to the context's clock, the same source Add, Modify and Delete use for their
    /// timestamps.
    /// </summary>
    public DateTime GetCurrentDateTime()
    {
      return _dbContext.GetCurrentDateTime();
    }

    #endregion Methods

    #region Public Methods

    /// <summary>
    /// Preferences are loaded eagerly, and Dirty is cleared on each user and preference so that
    /// objects just read are not taken as edits by a later Modify.
    /// </summary>
    public List<User> GetAll()
    {
      // fetch the excisting Users form DB
      List<User> ExcisitngUsers = _dbContext.Users.Include("UserPreferences").ToList<User>();

      foreach (User User in ExcisitngUsers)
      {
        User.Dirty = false;
        foreach (UserPreference i in User.UserPreferences)
          i.Dirty = false;
      }

      return ExcisitngUsers;
    }

    public void Modify(User entity)
    {

      DateTime DateNow = _dbContext.GetCurrentDateTime();

      // fetch the excisting User from DB
      User ExcistingUser;

      #region DBSync handleing

      // Chooses the tracked row to update: with no DBSynch snapshot the row is queried (First
      // throws if no user has that Id); with a snapshot but no user of that Id in Local, the
      // snapshot is attached without a query; if one is already tracked, the snapshot is reused
      // only when DontResetDBSynch is true, otherwise the row is queried.
      if (entity.DBSynch == null)
      {
        ExcistingUser = _dbContext.Users.Include("UserPreferences").First(t => t.Id == entity.Id);
      }
      else if (_dbContext.Users.Local.Any(e => e.Id == entity.Id) == false)
      {
        ExcistingUser = entity.DBSynch;
        // Attaching makes the snapshot the tracked instance that SetValues and the preference
        // handling below work on.
        _dbContext.Users.Attach(ExcistingUser);
      }
      else
      {
        if (entity.DontResetDBSynch == true)
        { ExcistingUser = entity.DBSynch; }
        else
        { ExcistingUser = _dbContext.Users.Include("UserPreferences").First(t => t.Id == entity.Id); }
      }

      #endregion DBSync handleing

      // Only a Dirty user gets new stamps, an audit and copied values; the preference handling
      // further down runs either way.
      if (entity.Dirty == true)
      {
        #region parent dirty
        entity.ModifyByUserId = _loggedinUserId;
        entity.ModifyDate = _dbContext.GetCurrentDateTime();

        // A default CreateDate or a zero CreateByUserId counts as never set and is filled from the
        // modify values. For example, a CreateDate of DateTime.MinValue takes the ModifyDate just
        // assigned.
        if (entity.CreateDate == DateTime.MinValue)
        { entity.CreateDate = (DateTime)entity.ModifyDate; }
        if (entity.CreateByUserId == 0)
        { entity.CreateByUserId = (long)entity.ModifyByUserId; }

        // Clearing the flag means a second Modify with the same object skips this block unless
        // Dirty is set again.
        entity.Dirty = false;

        #region Log
        // GetObjectType maps an Entity Framework proxy type to its entity type, so the audited
        // table name is the entity's own class name.
        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
        {
          // When the tracked row is the entity itself, its pre-change values live in DBSynch.
          User oldExcistingUser = ReferenceEquals(ExcistingUser, entity) && entity.DBSynch != null ? entity.DBSynch : ExcistingUser;
          // OldValue is serialized before SetValues below overwrites the tracked row, so a
          // separately tracked instance still holds its stored values here.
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
            OldValue = FastSerialize.SerializeObject(oldExcistingUser, ObjectContext.GetObjectType(oldExcistingUser.GetType()).Name, TypeAccessor.Create(oldExcistingUser.GetType())),
          };

          _dbContext.Audits.Add(audit);
        }
        #endregion

        // Copies only scalar values onto the tracked row; the preference collection is not carried
        // over, which is why the children are reconciled below.
        _dbContext.Entry(ExcistingUser).CurrentValues.SetValues(entity);

        #endregion parent dirty 
      }


      #region UserPreferences

      // delete UserPreferences
      // opertaion is pretty expensive
      // sinxce we cannot detecte whcih UserPreferences have been removed from the list directly.
      // load full list form DB and iterate trough the list and then run link query agaianst modified to detect which elemnt have been removed.

      List<UserPreference> ExcisitngUserPreferences = ExcistingUser.UserPreferences.ToList();

      // The loop walks a list copy, so removing rows does not change the collection being
      // enumerated. The copy also fixes the set of stored Ids used by the add pass.
      // SingleOrDefault throws if the edited list holds two preferences with the same Id.
      foreach (UserPreference UserPreferenceInDB in ExcisitngUserPreferences)
      {
        // detect if UserPreference is deleted during add or edit operation.
        UserPreference UserPreferenceInModified = entity.UserPreferences.SingleOrDefault(i => i.Id == UserPreferenceInDB.Id);

        if (UserPreferenceInModified != null)
        {// item has been found
          #region Update
          // A matched child whose Dirty flag is clear is left unchanged and gets no audit.
          if (UserPreferenceInModified.Dirty == true)//Id For Update
          {
            UserPreferenceInModified.ModifyByUserId = _loggedinUserId;
            UserPreferenceInModified.ModifyDate = DateNow;
            if (UserPreferenceInModified.CreateDate == DateTime.MinValue)
            { UserPreferenceInModified.CreateDate = (DateTime)UserPreferenceInModified.ModifyDate; }
            if (UserPreferenceInModified.CreateByUserId == 0)
            { UserPreferenceInModified.CreateByUserId = (long)UserPreferenceInModified.ModifyByUserId; }

            UserPreferenceInModified.Dirty = false;

            #region Log
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(UserPreferenceInModified.GetType()).Name))
            {
              // When the tracked row is the edited instance itself, its stored values come from the entry.
              UserPreference oldUserPreferenceInDB = ReferenceEquals(UserPreferenceInDB, UserPreferenceInModified) && _dbContext.Entry(UserPreferenceInDB).State != EntityState.Added ? (UserPreference)_dbContext.Entry(UserPreferenceInDB).OriginalValues.ToObject() : UserPreferenceInDB;
              Audit audit = new Audit()
              {
                TableId = UserPreferenceInModified.Id,
                TableName = ObjectContext.GetObjectType(UserPreferenceInModified.GetType()).Name,
                Action = "Modified",
                CreateByUserId = _loggedinUserId,
                CreateDate = DateNow,
                ModifyByUserId = _loggedinUserId,
                ModifyDate = DateNow,
                NewValue = FastSerialize.SerializeObject(UserPreferenceInModified, ObjectContext.GetObjectType(UserPreferenceInModified.GetType()).Name, TypeAccessor.Create(UserPreferenceInModified.GetType())),
                OldValue = FastSerialize.SerializeObject(oldUserPreferenceInDB, ObjectContext.GetObjectType(oldUserPreferenceInDB.GetType()).Name, TypeAccessor.Create(oldUserPreferenceInDB.GetType())),
              };

              _dbContext.Audits.Add(audit);
            }
            #endregion
            // Applies the edited values to the tracked child after its OldValue has been
            // serialized.
            _dbContext.Entry(UserPreferenceInDB).CurrentValues.SetValues(UserPreferenceInModified);
          }

          #endregion
        }
        else
        {
          #region DELETE

          // A stored child whose Id is missing from the edited list is marked deleted; its
          // OldValue comes from the same loaded object.
          _dbContext.UserPreferences.Remove(UserPreferenceInDB);

          #region Log
          if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(UserPreferenceInDB.GetType()).Name))
          {
            Audit audit = new Audit()
            {
              TableId = UserPreferenceInDB.Id,
              TableName = ObjectContext.GetObjectType(UserPreferenceInDB.GetType()).Name,
              Action = "Deleted",
              CreateByUserId = _loggedinUserId,
              CreateDate = DateNow,
              ModifyByUserId = _loggedinUserId,
              ModifyDate = DateNow,
              OldValue = FastSerialize.SerializeObject(UserPreferenceInDB, ObjectContext.GetObjectType(UserPreferenceInDB.GetType()).Name, TypeAccessor.Create(UserPreferenceInDB.GetType())),
            };

            _dbContext.Audits.Add(audit);

          }
          #endregion

          #endregion DELETE
        }
      }//for removing Childern

      // Any edited child whose Id is not in the stored list is new. For example, stored Ids {5, 7}
      // with edited Ids {5, 0}: the first pass deletes 7 and this pass adds 0.
      foreach (UserPreference entityUserPreference in entity.UserPreferences)
      {
        // detect if the database list does not have this UserPreference 
        if (ExcisitngUserPreferences.Any(i => i.Id == entityUserPreference.Id) == false)
        {// it is a new UserPreference that needs to be added
          // Unlike updated children, new ones always get fresh Create stamps, overwriting any
          // incoming values.
          entityUserPreference.ModifyByUserId = _loggedinUserId;
          entityUserPreference.ModifyDate = DateNow;
          entityUserPreference.CreateDate = (DateTime)entityUserPreference.ModifyDate;
          entityUserPreference.CreateByUserId = (long)entityUserPreference.ModifyByUserId;
          entityUserPreference.Dirty = false;

          // by adding this at partent save method savechange will add new UserPreference to DB.
          #region Log
          if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entityUserPreference.GetType()).Name))
          {
            // NeedToSave keeps a reference to the child itself, next to the TableId read at this
            // point.
            Audit audit = new Audit()
            {
              NeedToSave = entityUserPreference,
              TableId = entityUserPreference.Id,
              TableName = ObjectContext.GetObjectType(entityUserPreference.GetType()).Name,
              Action = "Added",
              CreateByUserId = _loggedinUserId,
              CreateDate = DateNow,
              ModifyByUserId = _loggedinUserId,
              ModifyDate = DateNow,
              NewValue = FastSerialize.SerializeObject(entityUserPreference, ObjectContext.GetObjectType(entityUserPreference.GetType()).Name, TypeAccessor.Create(entityUserPreference.GetType())),
            };

            _dbContext.NeedToSaveAudits.Add(audit);
          }
          #endregion

          ExcistingUser.UserPreferences.Add(entityUserPreference);
        }
      }


      #endregion UserPreferences

    }

    /// <summary>
    /// Deletion refetches the user by Id with its preferences; First throws if no such row exists.
    /// The audit OldValue is taken from the caller's object, not from the fetched row, and no audit
    /// is written for the preferences.
    /// </summary>
    public void Delete(User entity)
    {

      // fetch the excisting User form DB
      User ExcisitngUser = _dbContext.Users.Include("UserPreferences").First(t => t.Id == entity.Id);

      _dbContext.Users.Remove(ExcisitngUser);

      #region Log
      if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
      {
        // The timestamp is read only when an audit is needed.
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
    /// Stamps the user and each preference with the same DateNow and acting user, and queues an
    /// Added audit for each preference before the user's own audit.
    /// </summary>
    public void Add(User entity)
    {
      DateTime DateNow = _dbContext.GetCurrentDateTime();

      entity.CreateByUserId = _loggedinUserId;
      entity.CreateDate = DateNow;
      entity.ModifyByUserId = _loggedinUserId;
      // Reuses CreateDate so that both stamps hold the same instant.
      entity.ModifyDate = entity.CreateDate;
      entity.Dirty = false;

      #region UserPreferences

      foreach (UserPreference entityUserPreference in entity.UserPreferences)
      {
        entityUserPreference.ModifyByUserId = _loggedinUserId;
        entityUserPreference.ModifyDate = DateNow;
        entityUserPreference.CreateDate = (DateTime)entityUserPreference.ModifyDate;
        entityUserPreference.CreateByUserId = (long)entityUserPreference.ModifyByUserId;
        entityUserPreference.Dirty = false;
        #region Log
        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entityUserPreference.GetType()).Name))
        {
          Audit audit = new Audit()
          {
            NeedToSave = entityUserPreference,
            TableId = entityUserPreference.Id,
            TableName = ObjectContext.GetObjectType(entityUserPreference.GetType()).Name,
            Action = "Added",
            CreateByUserId = _loggedinUserId,
            CreateDate = DateNow,
            ModifyByUserId = _loggedinUserId,
            ModifyDate = DateNow,
            NewValue = FastSerialize.SerializeObject(entityUserPreference, ObjectContext.GetObjectType(entityUserPreference.GetType()).Name, TypeAccessor.Create(entityUserPreference.GetType())),
          };

          _dbContext.NeedToSaveAudits.Add(audit);
        }
        #endregion
      }

      #endregion UserPreferences

      // DbSet.Add also puts every preference reachable through the user's collection into the
      // Added state.
      _dbContext.Users.Add(entity);

      #region Log
      if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
      {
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
    /// Returns null for an unknown Id, unlike Modify and Delete, which throw. The Dirty flags are
    /// cleared before UpdateDBCopy runs.
    /// </summary>
    public User ById(long Id)
    {
      User entity = _dbContext.Users.Include("UserPreferences")
            .FirstOrDefault(t => t.Id == Id);

      if (entity != null)
      {
        entity.Dirty = false;
      }
      else
      {
        return null;
      }
      #region Mark All Children as Not Dirty
      foreach (UserPreference i in entity.UserPreferences)
        i.Dirty = false;
      #endregion Mark All Children as Not Dirty

      // save a copy of loaded entity to detect changes
      entity.UpdateDBCopy();
      return entity;
    }


    //NoLock statement

    public User ByIdWithNoLock(long id)
    {
      // Read Uncommitted lets this lookup see rows that other transactions have not committed yet.
      TransactionScope ts = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);

      try
      {
        return ById(id);
      }
      catch (Exception ex)
      {
        // The rollback runs before the original exception is rethrown with its stack intact; the
        // finally block runs after both the return and the rethrow.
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
