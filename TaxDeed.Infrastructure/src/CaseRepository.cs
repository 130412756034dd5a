/*
 * Loads, adds, deletes and reconciles a Case together with its child collections through an Entity
 * Framework context, and stages an audit row for each change in that same context. The child
 * collections are parties with addresses, documents with images, notes, tasks, fees with
 * disbursements, auction dates, receipts with fees, check requests with fees, and claims. Every
 * case query includes that whole graph, and the readers clear the Dirty flags, so later edits
 * decide what Modify writes. Add, Modify and Delete only stage work: nothing here saves, so the
 * caller commits through UnitofWork. Init should run first, because each stamp and audit carries
 * the user id it stores.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using System;
using System.Transactions;

namespace TaxDeed.Infrastructure.Repositories
{
    /// <summary>
    /// Repository over one IDBContext for the Case aggregate. Besides the context it holds only the
    /// user id from Init. Every Audit it builds is stamped with that id and staged in the same
    /// context: Modified and Deleted audits go to Audits, while Added audits go to NeedToSaveAudits
    /// with the new object kept on them. The shared change tracker is what ties the read methods to
    /// Modify, since the objects they return are the instances the context tracks.
    /// </summary>
    public class CaseRepository : ICaseRepository
    {
        /// <summary>
        /// All queries, Attach and Remove calls and audit staging go through this context, and
        /// UnitofWork hands out the same object, so whoever saves it commits what this repository
        /// staged.
        /// </summary>
        private IDBContext _dbContext = null;
        /// <summary>
        /// Acting user for every stamp and audit. It is 0 until Init runs. Modify's fill-in rule
        /// treats a CreateByUserId of 0 as unset, so without Init the stamps it writes are 0 as
        /// well.
        /// </summary>
        private long _loggedinUserId;

        /// <summary>
        /// Only stores the context; no query runs and no user is set until the methods below are
        /// called.
        /// </summary>
        public CaseRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }
        /// <summary>
        /// Exposes the context typed as its unit-of-work interface. Callers commit the changes and
        /// audits staged by Add, Modify and Delete through it, since none of those methods save.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }
        /// <summary>
        /// Sets the user recorded on every later stamp and audit from this instance. Calling it
        /// again changes the user for subsequent calls only, not for objects already stamped.
        /// </summary>
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }

        /// <summary>
        /// Pass-through to the context's clock, the same source that Add, Modify and Delete read
        /// for their stamps and audit dates.
        /// </summary>
        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Returns every case with its full child graph, each object marked clean. The whole table
        /// is read in one query and materialised by ToList, so the result grows with the number of
        /// cases times their children. Unlike ById, this method does not call UpdateDBCopy on the
        /// results.
        /// </summary>
        public List<Case> GetAll()
        {
            // There are fourteen Include paths: nine child collections and five grandchild
            // collections (addresses, images, fee disbursements, receipt fees, check-request
            // fees). Each grandchild path also loads its child level, so the loops below walk
            // collections this query has already filled.
            var dbCopy = _dbContext.Cases.Include(a => a.Parties)
                .Include(a => a.Parties.Select(x => x.PartyAddresses))
                .Include(a => a.Documents)
                .Include(a => a.Documents.Select(x => x.DocumentImages))
                .Include(a => a.Notes)
                .Include(a => a.Tasks)
                .Include(a => a.CaseFees)
                .Include(a => a.CaseFees.Select(x => x.CaseFeeDisbursements))
                .Include(a => a.CaseAuctionDates)
                .Include(a => a.CaseReceipts)
                .Include(a => a.CaseReceipts.Select(x => x.CaseReceiptFees))
                .Include(a => a.CaseCheckRequests)
                .Include(a => a.CaseCheckRequests.Select(x => x.CaseCheckRequestFees))
                .Include(a => a.Claims)
                .ToList();
            // Clears Dirty on each case and on every loaded descendant. Modify writes an existing
            // row only when its client copy is Dirty, so an object returned here and not edited
            // afterwards produces neither an update nor a Modified audit.
            foreach (var e in dbCopy)
            {
                e.Dirty = false;
                // Two levels are cleared: each party, then each of its addresses. Documents, fees,
                // receipts and check requests repeat this nesting for their own grandchildren.
                foreach (var a in e.Parties)
                {
                    a.Dirty = false;
                    foreach (var aa in a.PartyAddresses)
                    {
                        aa.Dirty = false;
                    }
                }
                foreach (var a in e.Documents)
                {
                    a.Dirty = false;
                    foreach (var aa in a.DocumentImages)
                    {
                        aa.Dirty = false;
                    }
                }
                // Notes have no grandchild collection, so one level is cleared; tasks, auction
                // dates and claims below are handled the same way.
                foreach (var a in e.Notes)
                {
                    a.Dirty = false;
                }
                foreach (var a in e.Tasks)
                {
                    a.Dirty = false;
                }
                foreach (var a in e.CaseFees)
                {
                    a.Dirty = false;
                    foreach (var aa in a.CaseFeeDisbursements)
                    {
                        aa.Dirty = false;
                    }
                }
                foreach (var a in e.CaseAuctionDates)
                {
                    a.Dirty = false;
                }
                foreach (var a in e.CaseReceipts)
                {
                    a.Dirty = false;
                    foreach (var aa in a.CaseReceiptFees)
                    {
                        aa.Dirty = false;
                    }
                }
                foreach (var a in e.CaseCheckRequests)
                {
                    a.Dirty = false;
                    foreach (var aa in a.CaseCheckRequestFees)
                    {
                        aa.Dirty = false;
                    }
                }
                foreach (var a in e.Claims)
                {
                    a.Dirty = false;
                }
            }
            // The returned cases are the instances this context tracks. Passing one back to Modify
            // on the same context can make the stored and client objects the same instance, which
            // is the situation the ReferenceEquals checks there handle.
            return dbCopy;
        }

        /// <summary>
        /// Merges a client-side case graph into the tracked database graph. It first picks the
        /// tracked copy (dbEntity), then writes the case's own columns if Dirty, then diffs each
        /// child collection by Id. Stored rows missing from the client are removed, matching rows
        /// are updated when Dirty, and client rows whose Id is not stored are stamped and appended.
        /// Example: stored parties 5 and 7, client parties 5 (Dirty) and one with Id 0; party 5 is
        /// updated, 7 is removed and the new one is added.
        /// </summary>
        public void Modify(Case entity)
        {
            // One timestamp serves the whole call, and every Modified and Added stamp and audit
            // below uses it. The exceptions are the case's own ModifyDate and the grandchild
            // Deleted audits, which read the clock again.
            var dateTime = _dbContext.GetCurrentDateTime();
            // When the entity carries DBSynch, that object is used as the stored-side copy to diff
            // against; otherwise the graph is loaded below.
            var dbEntity = entity.DBSynch;
            // Without DBSynch the stored graph is queried with the same includes as GetAll. First
            // throws InvalidOperationException when no case has entity.Id, so a case that was
            // never inserted has to go through Add, not Modify.
            if (dbEntity == null)
            {
                // If this context already tracks the case, Entity Framework returns that tracked
                // instance instead of new objects, and that instance can be entity itself. The
                // ReferenceEquals tests in the audit code below cover that outcome.
                dbEntity = _dbContext.Cases.Include(a => a.Parties)
                .Include(a => a.Parties.Select(x => x.PartyAddresses))
                .Include(a => a.Documents)
                .Include(a => a.Documents.Select(x => x.DocumentImages))
                .Include(a => a.Notes)
                .Include(a => a.Tasks)
                .Include(a => a.CaseFees)
                .Include(a => a.CaseFees.Select(x => x.CaseFeeDisbursements))
                .Include(a => a.CaseAuctionDates)
                .Include(a => a.CaseReceipts)
                .Include(a => a.CaseReceipts.Select(x => x.CaseReceiptFees))
                .Include(a => a.CaseCheckRequests)
                .Include(a => a.CaseCheckRequests.Select(x => x.CaseCheckRequestFees))
                .Include(a => a.Claims)
                .First(t => t.Id == entity.Id);


            }
            else
            {
                // Cases.Local lists the cases this context already tracks. Entity Framework throws
                // when a second object with an already tracked key is attached, so DBSynch is
                // attached only when no case with this Id is tracked yet.
                if (!_dbContext.Cases.Local.Any(e => e.Id == entity.Id))
                {
                    // Attach puts DBSynch, and any untracked objects reachable from it, into the
                    // context as Unchanged. Its child collections then become the tracked rows
                    // that the loops below update, remove and append to.
                    _dbContext.Cases.Attach(dbEntity);
                }
                else
                {
                    // With the case already tracked, the default path reloads the graph.
                    // DontResetDBSynch instead keeps DBSynch as dbEntity, without attaching or
                    // reloading it.
                    if (!entity.DontResetDBSynch)
                    {
                        // The reload returns the instance the context already tracks for this Id,
                        // so dbEntity becomes that object rather than DBSynch.
                        dbEntity = _dbContext.Cases.Include(a => a.Parties)
                        .Include(a => a.Parties.Select(x => x.PartyAddresses))
                        .Include(a => a.Documents)
                        .Include(a => a.Documents.Select(x => x.DocumentImages))
                        .Include(a => a.Notes)
                        .Include(a => a.Tasks)
                        .Include(a => a.CaseFees)
                        .Include(a => a.CaseFees.Select(x => x.CaseFeeDisbursements))
                        .Include(a => a.CaseAuctionDates)
                        .Include(a => a.CaseReceipts)
                        .Include(a => a.CaseReceipts.Select(x => x.CaseReceiptFees))
                        .Include(a => a.CaseCheckRequests)
                        .Include(a => a.CaseCheckRequests.Select(x => x.CaseCheckRequestFees))
                        .Include(a => a.Claims)
                        .First(t => t.Id == entity.Id);
                    }
                }
            }

            // Only a Dirty case has its own columns written and audited. Its child collections are
            // reconciled below either way, so a clean case with a changed note still has that note
            // written.
            if (entity.Dirty)
            {

                // Stamping happens on the client entity before SetValues copies it, so the new
                // ModifyByUserId and ModifyDate reach the tracked row.
                entity.ModifyByUserId = _loggedinUserId;
                // This reads the clock again instead of reusing dateTime, so the case's ModifyDate
                // can differ slightly from its audit dates and from the children's stamps.
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // A CreateDate of DateTime.MinValue or a CreateByUserId of 0 counts as never set
                // and takes the modify values. For example, after Init(42) a case arriving with
                // CreateByUserId 0 ends up created by user 42. A row that already carries creation
                // values keeps them.
                if (entity.CreateDate == DateTime.MinValue)
                    entity.CreateDate = entity.ModifyDate.Value;
                if (entity.CreateByUserId == 0L)
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                // Cleared before SetValues so that a later Modify with the same object skips the
                // case's own columns unless something sets Dirty again.
                entity.Dirty = false;
                // ObjectContext.GetObjectType maps an Entity Framework proxy type to its entity
                // type. The audit check and TableName therefore use the entity's class name
                // whether or not the instance is a proxy.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    // Modified audits record both sides and are staged directly in Audits, with
                    // the row's existing Id as TableId; the Added audits further down are staged
                    // differently.
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = dateTime;
                    // NewValue is serialised from the client entity after stamping, so it shows
                    // the new ModifyDate and ModifyByUserId.
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name,
                        TypeAccessor.Create(entity.GetType()));
                    // OldValue has to be serialised before SetValues below overwrites dbEntity's
                    // current values. Moving it after that call would make OldValue equal
                    // NewValue.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    Case oldDbEntity = ReferenceEquals(dbEntity, entity) && entity.DBSynch != null ? entity.DBSynch : dbEntity;
                    // With a freshly queried dbEntity this serialises the stored row's values;
                    // with an attached DBSynch it serialises whatever DBSynch held when the entity
                    // was passed in.
                    audit.OldValue = FastSerialize.SerializeObject(oldDbEntity, ObjectContext.GetObjectType(oldDbEntity.GetType()).Name,
                        TypeAccessor.Create(oldDbEntity.GetType()));
                    // The audit is only staged here; its row is written when the caller saves the
                    // context.
                    _dbContext.Audits.Add(audit);
                }
                // SetValues copies matching scalar property values from the client entity onto the
                // tracked row. Navigation collections are not copied, which is why every child
                // collection is reconciled separately below. When dbEntity is entity itself, the
                // object is copied onto itself.
                _dbContext.Entry(dbEntity).CurrentValues.SetValues(entity);
            }

            //Get all of the database companion objects of the Parties-Parent object
            var dbParties = dbEntity.Parties.ToList();
            // Walks a list of the stored parties taken before any removal or addition, so the loop
            // sees exactly the stored set while Remove and the later appends change the tracked
            // collection. The add pass further down tests against the same snapshot.
            foreach (var PartyInDB in dbParties)
            {
                // load the corresponding data object from what's been sent down from the client
                var Party = entity.Parties.SingleOrDefault(i => i.Id == PartyInDB.Id);
                // Stored addresses of this party, copied to a list before any are removed. They
                // are settled before the party itself. When the client dropped the party (Party
                // null), each address is removed and audited on its own before the party's own
                // removal further down.
                var dbPartyAddresses = PartyInDB.PartyAddresses.ToList();
                foreach (var PartyAddressInDB in dbPartyAddresses)
                {
                    if (Party != null)
                    {
                        // SingleOrDefault returns null when the client party has no address with
                        // this Id, which sends the stored address to removal. It throws
                        // InvalidOperationException when the client holds two addresses with that
                        // Id.
                        var PartyAddress = Party.PartyAddresses.SingleOrDefault(i => i.Id == PartyAddressInDB.Id);
                        // Example: stored addresses 11 and 12, and the client sends only 11.
                        // Address 11 takes this branch, and 12 takes the else branch, where it is
                        // removed.
                        if (PartyAddress != null)
                        {
                            //yes it was in the client object, do we flag the db-Parties-Child object for inserting/modifying
                            if (PartyAddress.Dirty)
                            {
                                // Same stamping rule as for the case: new modify stamps from this
                                // call's dateTime, creation values filled only when still MinValue
                                // or 0, and Dirty cleared.
                                PartyAddress.ModifyByUserId = _loggedinUserId;
                                PartyAddress.ModifyDate = dateTime;
                                if (PartyAddress.CreateDate == DateTime.MinValue)
                                    PartyAddress.CreateDate = PartyAddress.ModifyDate.Value;
                                if (PartyAddress.CreateByUserId == 0L)
                                    PartyAddress.CreateByUserId = PartyAddress.ModifyByUserId.Value;
                                PartyAddress.Dirty = false;
                                // Each entity type is checked against its own table name, so
                                // addresses can be audited while parties are not, or the reverse.
                                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyAddress.GetType()).Name))
                                {
                                    Audit audit = new Audit();
                                    audit.TableId = PartyAddress.Id;
                                    audit.TableName = ObjectContext.GetObjectType(PartyAddress.GetType()).Name;
                                    audit.Action = "Modified";
                                    audit.CreateByUserId = _loggedinUserId;
                                    audit.CreateDate = dateTime;
                                    audit.ModifyByUserId = _loggedinUserId;
                                    audit.ModifyDate = dateTime;
                                    audit.NewValue = FastSerialize.SerializeObject(PartyAddress, ObjectContext.GetObjectType(PartyAddress.GetType()).Name,
                                        TypeAccessor.Create(PartyAddress.GetType()));
                                    // As with the case, the database row is serialised before
                                    // SetValues replaces its values.
                                    // When the tracked row is the edited instance itself, its stored values come from the entry.
                                    PartyAddress oldPartyAddressInDB = ReferenceEquals(PartyAddressInDB, PartyAddress) && _dbContext.Entry(PartyAddressInDB).State != EntityState.Added ? (PartyAddress)_dbContext.Entry(PartyAddressInDB).OriginalValues.ToObject() : PartyAddressInDB;
                                    // The Added guard is needed because Entity Framework keeps no
                                    // original values for an entry in the Added state and throws
                                    // when they are read. For such an entry, or when the two
                                    // objects differ, the stored-side object itself is serialised.
                                    audit.OldValue = FastSerialize.SerializeObject(oldPartyAddressInDB, ObjectContext.GetObjectType(oldPartyAddressInDB.GetType()).Name,
                                        TypeAccessor.Create(oldPartyAddressInDB.GetType()));
                                    _dbContext.Audits.Add(audit);
                                }
                                // Copies scalar values only; an address has no further collection
                                // to reconcile. A matching address that is not Dirty skips this
                                // whole block and keeps its stored values.
                                _dbContext.Entry(PartyAddressInDB).CurrentValues.SetValues(PartyAddress);

                            }
                        }
                        else
                        {
                            //no, it wasn't in the client object, so tell the entity framework
                            //to delete it
                            _dbContext.PartyAddresses.Remove(PartyAddressInDB);
                            // Deleted audits carry only OldValue. Remove only marks the entry as
                            // deleted, so the stored row's values are still there to serialise.
                            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyAddressInDB.GetType()).Name))
                            {
                                Audit audit = new Audit();
                                audit.TableId = PartyAddressInDB.Id;
                                audit.TableName = ObjectContext.GetObjectType(PartyAddressInDB.GetType()).Name;
                                audit.Action = "Deleted";
                                // Nested deletions read the clock per row instead of reusing
                                // dateTime, so their audit dates can be slightly later than the
                                // other stamps from this call.
                                var deleteDateTime = _dbContext.GetCurrentDateTime();
                                audit.CreateByUserId = _loggedinUserId;
                                audit.CreateDate = deleteDateTime;
                                audit.ModifyByUserId = _loggedinUserId;
                                audit.ModifyDate = deleteDateTime;
                                audit.OldValue = FastSerialize.SerializeObject(PartyAddressInDB, ObjectContext.GetObjectType(PartyAddressInDB.GetType()).Name,
                                    TypeAccessor.Create(PartyAddressInDB.GetType()));
                                _dbContext.Audits.Add(audit);
                            }
                        }
                    }
                    else
                    {
                        //no, it wasn't in the client object, so tell the entity framework
                        //to delete it
                        _dbContext.PartyAddresses.Remove(PartyAddressInDB);
                        // The client sent no party with this Id, so none of its stored addresses
                        // survive. Each one is removed and audited exactly as a single missing
                        // address would be.
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyAddressInDB.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = PartyAddressInDB.Id;
                            audit.TableName = ObjectContext.GetObjectType(PartyAddressInDB.GetType()).Name;
                            audit.Action = "Deleted";
                            var deleteDateTime = _dbContext.GetCurrentDateTime();
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = deleteDateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = deleteDateTime;
                            audit.OldValue = FastSerialize.SerializeObject(PartyAddressInDB, ObjectContext.GetObjectType(PartyAddressInDB.GetType()).Name,
                                TypeAccessor.Create(PartyAddressInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                    }
                }

                // New addresses of a surviving party are the client addresses whose Id is not
                // among the stored ones. They are joined through the tracked party's collection,
                // not through a DbSet.
                if (Party != null)
                {
                    //as far as the client is concerned this is a new record
                    foreach (var PartyAddress in Party.PartyAddresses)
                    {

                        // Membership is tested by Id against the stored addresses of this party
                        // only. For example, a client address with Id 0 is not among them and is
                        // treated as new.
                        if (dbPartyAddresses.Any(i => i.Id == PartyAddress.Id))
                            continue;
                        // New rows always get creation stamps from this call, overwriting whatever
                        // the client sent, unlike the fill-if-missing rule for modified rows.
                        PartyAddress.ModifyByUserId = _loggedinUserId;
                        PartyAddress.ModifyDate = dateTime;
                        PartyAddress.CreateDate = PartyAddress.ModifyDate.Value;
                        PartyAddress.CreateByUserId = PartyAddress.ModifyByUserId.Value;
                        PartyAddress.Dirty = false;

                        // Adding to the tracked party's collection is what brings the address into
                        // the context as a new row for the next save.
                        PartyInDB.PartyAddresses.Add(PartyAddress);
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyAddress.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            // Added audits keep a reference to the new row in NeedToSave and go to
                            // NeedToSaveAudits instead of Audits. TableId is read here, before the
                            // row has been inserted.
                            audit.NeedToSave = PartyAddress;
                            audit.TableId = PartyAddress.Id;
                            audit.TableName = ObjectContext.GetObjectType(PartyAddress.GetType()).Name;
                            audit.Action = "Added";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(PartyAddress, ObjectContext.GetObjectType(PartyAddress.GetType()).Name,
                                TypeAccessor.Create(PartyAddress.GetType()));
                            _dbContext.NeedToSaveAudits.Add(audit);
                        }
                    }
                }

                // With the addresses settled, the stored party itself is updated when its client
                // copy is present and Dirty, left as is when present and clean, and removed when
                // absent.
                if (Party != null)
                {
                    if (Party.Dirty)
                    {

                        Party.ModifyByUserId = _loggedinUserId;
                        Party.ModifyDate = dateTime;
                        if (Party.CreateDate == DateTime.MinValue)
                            Party.CreateDate = Party.ModifyDate.Value;
                        if (Party.CreateByUserId == 0L)
                            Party.CreateByUserId = Party.ModifyByUserId.Value;
                        Party.Dirty = false;
                        // The party's audit follows the same Modified pattern as the address
                        // audit: NewValue from the stamped client copy, and the old side taken
                        // before SetValues replaces the tracked values.
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Party.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = Party.Id;
                            audit.TableName = ObjectContext.GetObjectType(Party.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(Party, ObjectContext.GetObjectType(Party.GetType()).Name,
                                TypeAccessor.Create(Party.GetType()));
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            Party oldPartyInDB = ReferenceEquals(PartyInDB, Party) && _dbContext.Entry(PartyInDB).State != EntityState.Added ? (Party)_dbContext.Entry(PartyInDB).OriginalValues.ToObject() : PartyInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldPartyInDB, ObjectContext.GetObjectType(oldPartyInDB.GetType()).Name,
                                TypeAccessor.Create(oldPartyInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // Copies only the party's scalar columns; its addresses were already
                        // reconciled earlier in this iteration.
                        _dbContext.Entry(PartyInDB).CurrentValues.SetValues(Party);

                    }
                }
                else
                {
                    //no, it wasn't in the client object, so tell the entity framework
                    //to delete it
                    _dbContext.Parties.Remove(PartyInDB);
                    // The party's Deleted audit uses the call's dateTime, while the audits for its
                    // addresses, removed just before, read the clock again.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = PartyInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(PartyInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.OldValue = FastSerialize.SerializeObject(PartyInDB, ObjectContext.GetObjectType(PartyInDB.GetType()).Name,
                            TypeAccessor.Create(PartyInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }

            // Second pass: client parties whose Id is not in the dbParties snapshot are new.
            // Because the snapshot was taken before this loop, parties appended at the end of each
            // iteration are never mistaken for stored ones.
            foreach (var Party in entity.Parties)
            {
                if (dbParties.Any(i => i.Id == Party.Id))
                    continue;
                // Stamped like any new row. The Id the client sent is what the audit records as
                // TableId.
                Party.ModifyByUserId = _loggedinUserId;
                Party.ModifyDate = dateTime;
                Party.CreateDate = Party.ModifyDate.Value;
                Party.CreateByUserId = Party.ModifyByUserId.Value;
                Party.Dirty = false;

                // The party's Added audit is queued before its addresses' audits, so
                // NeedToSaveAudits holds each new parent ahead of its new children.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Party.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = Party;
                    audit.TableId = Party.Id;
                    audit.TableName = ObjectContext.GetObjectType(Party.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = dateTime;
                    audit.NewValue = FastSerialize.SerializeObject(Party, ObjectContext.GetObjectType(Party.GetType()).Name,
                        TypeAccessor.Create(Party.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }

                // Every address of a new party is new as well, so each is stamped and audited
                // without an Id test. The addresses enter the context with the party through its
                // PartyAddresses collection rather than through their own Add.
                foreach (var PartyAddress in Party.PartyAddresses)
                {
                    PartyAddress.ModifyByUserId = _loggedinUserId;
                    PartyAddress.ModifyDate = dateTime;
                    PartyAddress.CreateDate = PartyAddress.ModifyDate.Value;
                    PartyAddress.CreateByUserId = PartyAddress.ModifyByUserId.Value;
                    PartyAddress.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyAddress.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.NeedToSave = PartyAddress;
                        audit.TableId = PartyAddress.Id;
                        audit.TableName = ObjectContext.GetObjectType(PartyAddress.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.NewValue = FastSerialize.SerializeObject(PartyAddress, ObjectContext.GetObjectType(PartyAddress.GetType()).Name,
                            TypeAccessor.Create(PartyAddress.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
                // Appending to the tracked case's Parties is what turns the party and its
                // addresses into new rows on save.
                dbEntity.Parties.Add(Party);
            }

            //Get all of the database companion objects of the Documents-Parent object
            var dbDocuments = dbEntity.Documents.ToList();
            // Documents and their images go through the same three phases as parties and
            // addresses. The images of each stored document are settled first, then the stored
            // document itself, and finally documents the database does not have are appended.
            foreach (var DocumentInDB in dbDocuments)
            {
                // load the corresponding data object from what's been sent down from the client
                var Document = entity.Documents.SingleOrDefault(i => i.Id == DocumentInDB.Id);
                // Snapshot of this document's stored images. When the client copy of the document
                // is missing, every image in it is removed.
                var dbDocumentImages = DocumentInDB.DocumentImages.ToList();
                foreach (var DocumentImageInDB in dbDocumentImages)
                {
                    if (Document != null)
                    {
                        // Looked up by Id inside the client's document. No match routes the stored
                        // image to removal, and a duplicated Id makes SingleOrDefault throw.
                        var DocumentImage = Document.DocumentImages.SingleOrDefault(i => i.Id == DocumentImageInDB.Id);
                        if (DocumentImage != null)
                        {
                            //yes it was in the client object, do we flag the db-Documents-Child object for inserting/modifying
                            if (DocumentImage.Dirty)
                            {
                                // A matching image is written only when Dirty; a clean one is not
                                // stamped, audited or copied.
                                DocumentImage.ModifyByUserId = _loggedinUserId;
                                DocumentImage.ModifyDate = dateTime;
                                if (DocumentImage.CreateDate == DateTime.MinValue)
                                    DocumentImage.CreateDate = DocumentImage.ModifyDate.Value;
                                if (DocumentImage.CreateByUserId == 0L)
                                    DocumentImage.CreateByUserId = DocumentImage.ModifyByUserId.Value;
                                DocumentImage.Dirty = false;
                                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(DocumentImage.GetType()).Name))
                                {
                                    Audit audit = new Audit();
                                    audit.TableId = DocumentImage.Id;
                                    audit.TableName = ObjectContext.GetObjectType(DocumentImage.GetType()).Name;
                                    audit.Action = "Modified";
                                    audit.CreateByUserId = _loggedinUserId;
                                    audit.CreateDate = dateTime;
                                    audit.ModifyByUserId = _loggedinUserId;
                                    audit.ModifyDate = dateTime;
                                    audit.NewValue = FastSerialize.SerializeObject(DocumentImage, ObjectContext.GetObjectType(DocumentImage.GetType()).Name,
                                        TypeAccessor.Create(DocumentImage.GetType()));
                                    // The old side is serialised before SetValues overwrites
                                    // DocumentImageInDB.
                                    // When the tracked row is the edited instance itself, its stored values come from the entry.
                                    DocumentImage oldDocumentImageInDB = ReferenceEquals(DocumentImageInDB, DocumentImage) && _dbContext.Entry(DocumentImageInDB).State != EntityState.Added ? (DocumentImage)_dbContext.Entry(DocumentImageInDB).OriginalValues.ToObject() : DocumentImageInDB;
                                    // The old side is the stored image, or the entry's original
                                    // values when the stored and client images are one tracked
                                    // object that is not newly added.
                                    audit.OldValue = FastSerialize.SerializeObject(oldDocumentImageInDB, ObjectContext.GetObjectType(oldDocumentImageInDB.GetType()).Name,
                                        TypeAccessor.Create(oldDocumentImageInDB.GetType()));
                                    _dbContext.Audits.Add(audit);
                                }
                                // Copies the image's scalar values onto the tracked row after both
                                // audit sides have been captured.
                                _dbContext.Entry(DocumentImageInDB).CurrentValues.SetValues(DocumentImage);

                            }
                        }
                        else
                        {
                            //no, it wasn't in the client object, so tell the entity framework
                            //to delete it
                            _dbContext.DocumentImages.Remove(DocumentImageInDB);
                            // Image deletion audits read the clock per row, as the address ones
                            // do.
                            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(DocumentImageInDB.GetType()).Name))
                            {
                                Audit audit = new Audit();
                                audit.TableId = DocumentImageInDB.Id;
                                audit.TableName = ObjectContext.GetObjectType(DocumentImageInDB.GetType()).Name;
                                audit.Action = "Deleted";
                                var deleteDateTime = _dbContext.GetCurrentDateTime();
                                audit.CreateByUserId = _loggedinUserId;
                                audit.CreateDate = deleteDateTime;
                                audit.ModifyByUserId = _loggedinUserId;
                                audit.ModifyDate = deleteDateTime;
                                audit.OldValue = FastSerialize.SerializeObject(DocumentImageInDB, ObjectContext.GetObjectType(DocumentImageInDB.GetType()).Name,
                                    TypeAccessor.Create(DocumentImageInDB.GetType()));
                                _dbContext.Audits.Add(audit);
                            }
                        }
                    }
                    else
                    {
                        //no, it wasn't in the client object, so tell the entity framework
                        //to delete it
                        _dbContext.DocumentImages.Remove(DocumentImageInDB);
                        // The client document is missing, so its stored images are removed one by
                        // one, each with its own Deleted audit when images are audited.
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(DocumentImageInDB.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = DocumentImageInDB.Id;
                            audit.TableName = ObjectContext.GetObjectType(DocumentImageInDB.GetType()).Name;
                            audit.Action = "Deleted";
                            var deleteDateTime = _dbContext.GetCurrentDateTime();
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = deleteDateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = deleteDateTime;
                            audit.OldValue = FastSerialize.SerializeObject(DocumentImageInDB, ObjectContext.GetObjectType(DocumentImageInDB.GetType()).Name,
                                TypeAccessor.Create(DocumentImageInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                    }
                }

                // Images the stored document lacks are joined to DocumentInDB's collection, so
                // they become new rows under that existing document.
                if (Document != null)
                {
                    //as far as the client is concerned this is a new record
                    foreach (var DocumentImage in Document.DocumentImages)
                    {

                        // Compared by Id only with this document's stored images.
                        if (dbDocumentImages.Any(i => i.Id == DocumentImage.Id))
                            continue;
                        DocumentImage.ModifyByUserId = _loggedinUserId;
                        DocumentImage.ModifyDate = dateTime;
                        DocumentImage.CreateDate = DocumentImage.ModifyDate.Value;
                        DocumentImage.CreateByUserId = DocumentImage.ModifyByUserId.Value;
                        DocumentImage.Dirty = false;

                        DocumentInDB.DocumentImages.Add(DocumentImage);
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(DocumentImage.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            // The Added audit keeps the image it describes and is queued on
                            // NeedToSaveAudits.
                            audit.NeedToSave = DocumentImage;
                            audit.TableId = DocumentImage.Id;
                            audit.TableName = ObjectContext.GetObjectType(DocumentImage.GetType()).Name;
                            audit.Action = "Added";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(DocumentImage, ObjectContext.GetObjectType(DocumentImage.GetType()).Name,
                                TypeAccessor.Create(DocumentImage.GetType()));
                            _dbContext.NeedToSaveAudits.Add(audit);
                        }
                    }
                }

                // Next comes the stored document itself: it is updated when present and Dirty,
                // left alone when present and clean, or removed below when the client dropped it.
                if (Document != null)
                {
                    if (Document.Dirty)
                    {

                        Document.ModifyByUserId = _loggedinUserId;
                        Document.ModifyDate = dateTime;
                        if (Document.CreateDate == DateTime.MinValue)
                            Document.CreateDate = Document.ModifyDate.Value;
                        if (Document.CreateByUserId == 0L)
                            Document.CreateByUserId = Document.ModifyByUserId.Value;
                        Document.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Document.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = Document.Id;
                            audit.TableName = ObjectContext.GetObjectType(Document.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(Document, ObjectContext.GetObjectType(Document.GetType()).Name,
                                TypeAccessor.Create(Document.GetType()));
                            // Serialised before SetValues overwrites DocumentInDB.
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            Document oldDocumentInDB = ReferenceEquals(DocumentInDB, Document) && _dbContext.Entry(DocumentInDB).State != EntityState.Added ? (Document)_dbContext.Entry(DocumentInDB).OriginalValues.ToObject() : DocumentInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldDocumentInDB, ObjectContext.GetObjectType(oldDocumentInDB.GetType()).Name,
                                TypeAccessor.Create(oldDocumentInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // Copies only the document's scalar values; its images were handled
                        // earlier in this iteration.
                        _dbContext.Entry(DocumentInDB).CurrentValues.SetValues(Document);

                    }
                }
                else
                {
                    //no, it wasn't in the client object, so tell the entity framework
                    //to delete it
                    _dbContext.Documents.Remove(DocumentInDB);
                    // The stored document is absent from the client; its images were already
                    // removed earlier in this iteration.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(DocumentInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = DocumentInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(DocumentInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.OldValue = FastSerialize.SerializeObject(DocumentInDB, ObjectContext.GetObjectType(DocumentInDB.GetType()).Name,
                            TypeAccessor.Create(DocumentInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }

            // Appends documents whose Id is not in the dbDocuments snapshot, stamping and auditing
            // each one together with its images.
            foreach (var Document in entity.Documents)
            {
                if (dbDocuments.Any(i => i.Id == Document.Id))
                    continue;
                Document.ModifyByUserId = _loggedinUserId;
                Document.ModifyDate = dateTime;
                Document.CreateDate = Document.ModifyDate.Value;
                Document.CreateByUserId = Document.ModifyByUserId.Value;
                Document.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Document.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = Document;
                    audit.TableId = Document.Id;
                    audit.TableName = ObjectContext.GetObjectType(Document.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = dateTime;
                    audit.NewValue = FastSerialize.SerializeObject(Document, ObjectContext.GetObjectType(Document.GetType()).Name,
                        TypeAccessor.Create(Document.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }

                // Every image of a new document is new too, so no Id test runs here; the images
                // enter the context with the document.
                foreach (var DocumentImage in Document.DocumentImages)
                {
                    DocumentImage.ModifyByUserId = _loggedinUserId;
                    DocumentImage.ModifyDate = dateTime;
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
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.NewValue = FastSerialize.SerializeObject(DocumentImage, ObjectContext.GetObjectType(DocumentImage.GetType()).Name,
                            TypeAccessor.Create(DocumentImage.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
                // Joining the tracked case's Documents collection is how the new document and its
                // images reach the context.
                dbEntity.Documents.Add(Document);
            }

            //Get all of the database companion objects of the Notes-Parent object
            var dbNotes = dbEntity.Notes.ToList();
            // Notes have no grandchildren, so each stored note is matched by Id and then either
            // updated when Dirty or removed when missing. Tasks, auction dates and claims below
            // follow the same shape.
            foreach (var NoteInDB in dbNotes)
            {
                // load the corresponding data object from what's been sent down from the client
                var Note = entity.Notes.SingleOrDefault(i => i.Id == NoteInDB.Id);
                // Example: stored notes 3 and 4, client notes 3 and one with Id 0. Note 3 lands
                // here, note 4 goes to the removal branch, and the new note goes to the append
                // loop further down.
                if (Note != null)
                {
                    // A clean matching note needs nothing written, so the whole update is skipped.
                    if (Note.Dirty)
                    {

                        Note.ModifyByUserId = _loggedinUserId;
                        Note.ModifyDate = dateTime;
                        if (Note.CreateDate == DateTime.MinValue)
                            Note.CreateDate = Note.ModifyDate.Value;
                        if (Note.CreateByUserId == 0L)
                            Note.CreateByUserId = Note.ModifyByUserId.Value;
                        Note.Dirty = false;
                        // When notes are audited, NewValue holds the stamped client note and
                        // OldValue the stored side, taken before SetValues.
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Note.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = Note.Id;
                            audit.TableName = ObjectContext.GetObjectType(Note.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(Note, ObjectContext.GetObjectType(Note.GetType()).Name,
                                TypeAccessor.Create(Note.GetType()));
                            // Serialised before SetValues overwrites NoteInDB.
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            Note oldNoteInDB = ReferenceEquals(NoteInDB, Note) && _dbContext.Entry(NoteInDB).State != EntityState.Added ? (Note)_dbContext.Entry(NoteInDB).OriginalValues.ToObject() : NoteInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldNoteInDB, ObjectContext.GetObjectType(oldNoteInDB.GetType()).Name,
                                TypeAccessor.Create(oldNoteInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // Copies the client note's values onto the tracked note only after its
                        // audit has captured both sides.
                        _dbContext.Entry(NoteInDB).CurrentValues.SetValues(Note);

                    }
                }
                else
                {
                    //no, it wasn't in the client object, so tell the entity framework
                    //to delete it
                    _dbContext.Notes.Remove(NoteInDB);
                    // The removed note is audited with the call's single dateTime, not a fresh
                    // clock read.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(NoteInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = NoteInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(NoteInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.OldValue = FastSerialize.SerializeObject(NoteInDB, ObjectContext.GetObjectType(NoteInDB.GetType()).Name,
                            TypeAccessor.Create(NoteInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }

            // Appends client notes whose Id is not in the dbNotes snapshot; stored notes were
            // already updated or removed above.
            foreach (var Note in entity.Notes)
            {
                if (dbNotes.Any(i => i.Id == Note.Id))
                    continue;
                Note.ModifyByUserId = _loggedinUserId;
                Note.ModifyDate = dateTime;
                Note.CreateDate = Note.ModifyDate.Value;
                Note.CreateByUserId = Note.ModifyByUserId.Value;
                Note.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Note.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = Note;
                    audit.TableId = Note.Id;
                    audit.TableName = ObjectContext.GetObjectType(Note.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = dateTime;
                    audit.NewValue = FastSerialize.SerializeObject(Note, ObjectContext.GetObjectType(Note.GetType()).Name,
                        TypeAccessor.Create(Note.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
                // Joining the tracked case's Notes collection is how the new note reaches the
                // context.
                dbEntity.Notes.Add(Note);
            }

            //Get all of the database companion objects of the Tasks-Parent object
            var dbTasks = dbEntity.Tasks.ToList();
            // Tasks are reconciled exactly like notes: by Id, against a snapshot of the stored
            // tasks.
            foreach (var TaskInDB in dbTasks)
            {
                // load the corresponding data object from what's been sent down from the client
                var Task = entity.Tasks.SingleOrDefault(i => i.Id == TaskInDB.Id);
                if (Task != null)
                {
                    // A clean matching task is left untouched; only a Dirty one is stamped,
                    // audited and copied.
                    if (Task.Dirty)
                    {

                        Task.ModifyByUserId = _loggedinUserId;
                        Task.ModifyDate = dateTime;
                        if (Task.CreateDate == DateTime.MinValue)
                            Task.CreateDate = Task.ModifyDate.Value;
                        if (Task.CreateByUserId == 0L)
                            Task.CreateByUserId = Task.ModifyByUserId.Value;
                        Task.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Task.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = Task.Id;
                            audit.TableName = ObjectContext.GetObjectType(Task.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(Task, ObjectContext.GetObjectType(Task.GetType()).Name,
                                TypeAccessor.Create(Task.GetType()));
                            // Serialised before SetValues overwrites TaskInDB.
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            Task oldTaskInDB = ReferenceEquals(TaskInDB, Task) && _dbContext.Entry(TaskInDB).State != EntityState.Added ? (Task)_dbContext.Entry(TaskInDB).OriginalValues.ToObject() : TaskInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldTaskInDB, ObjectContext.GetObjectType(oldTaskInDB.GetType()).Name,
                                TypeAccessor.Create(oldTaskInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // Copies the task's scalar values onto the tracked task after its audit
                        // has captured the old side.
                        _dbContext.Entry(TaskInDB).CurrentValues.SetValues(Task);

                    }
                }
                else
                {
                    //no, it wasn't in the client object, so tell the entity framework
                    //to delete it
                    _dbContext.Tasks.Remove(TaskInDB);
                    // The stored task is absent from the client, so it is removed; its Deleted
                    // audit holds only the stored values.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(TaskInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = TaskInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(TaskInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.OldValue = FastSerialize.SerializeObject(TaskInDB, ObjectContext.GetObjectType(TaskInDB.GetType()).Name,
                            TypeAccessor.Create(TaskInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }

            // Appends client tasks whose Id is not in the dbTasks snapshot, with fresh creation
            // stamps from this call.
            foreach (var Task in entity.Tasks)
            {
                if (dbTasks.Any(i => i.Id == Task.Id))
                    continue;
                Task.ModifyByUserId = _loggedinUserId;
                Task.ModifyDate = dateTime;
                Task.CreateDate = Task.ModifyDate.Value;
                Task.CreateByUserId = Task.ModifyByUserId.Value;
                Task.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Task.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = Task;
                    audit.TableId = Task.Id;
                    audit.TableName = ObjectContext.GetObjectType(Task.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = dateTime;
                    audit.NewValue = FastSerialize.SerializeObject(Task, ObjectContext.GetObjectType(Task.GetType()).Name,
                        TypeAccessor.Create(Task.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
                // The new task enters the context through the tracked case's Tasks collection.
                dbEntity.Tasks.Add(Task);
            }

            //Get all of the database companion objects of the CaseFees-Parent object
            var dbCaseFees = dbEntity.CaseFees.ToList();
            // Fees and their disbursements follow the parties pattern: the disbursements of each
            // stored fee first, then the fee, then new fees.
            foreach (var CaseFeeInDB in dbCaseFees)
            {
                // load the corresponding data object from what's been sent down from the client
                var CaseFee = entity.CaseFees.SingleOrDefault(i => i.Id == CaseFeeInDB.Id);
                // Snapshot of this fee's stored disbursements, so removals inside the loop do not
                // disturb the walk.
                var dbCaseFeeDisbursements = CaseFeeInDB.CaseFeeDisbursements.ToList();
                foreach (var CaseFeeDisbursementInDB in dbCaseFeeDisbursements)
                {
                    if (CaseFee != null)
                    {
                        // Matched by Id within the client fee. No match means removal, and a
                        // duplicate Id makes SingleOrDefault throw.
                        var CaseFeeDisbursement = CaseFee.CaseFeeDisbursements.SingleOrDefault(i => i.Id == CaseFeeDisbursementInDB.Id);
                        if (CaseFeeDisbursement != null)
                        {
                            //yes it was in the client object, do we flag the db-CaseFees-Child object for inserting/modifying
                            if (CaseFeeDisbursement.Dirty)
                            {
                                // Only a Dirty disbursement is stamped; creation values are filled
                                // only when still MinValue or 0.
                                CaseFeeDisbursement.ModifyByUserId = _loggedinUserId;
                                CaseFeeDisbursement.ModifyDate = dateTime;
                                if (CaseFeeDisbursement.CreateDate == DateTime.MinValue)
                                    CaseFeeDisbursement.CreateDate = CaseFeeDisbursement.ModifyDate.Value;
                                if (CaseFeeDisbursement.CreateByUserId == 0L)
                                    CaseFeeDisbursement.CreateByUserId = CaseFeeDisbursement.ModifyByUserId.Value;
                                CaseFeeDisbursement.Dirty = false;
                                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name))
                                {
                                    Audit audit = new Audit();
                                    audit.TableId = CaseFeeDisbursement.Id;
                                    audit.TableName = ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name;
                                    audit.Action = "Modified";
                                    audit.CreateByUserId = _loggedinUserId;
                                    audit.CreateDate = dateTime;
                                    audit.ModifyByUserId = _loggedinUserId;
                                    audit.ModifyDate = dateTime;
                                    audit.NewValue = FastSerialize.SerializeObject(CaseFeeDisbursement, ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name,
                                        TypeAccessor.Create(CaseFeeDisbursement.GetType()));
                                    // Serialised before SetValues overwrites
                                    // CaseFeeDisbursementInDB.
                                    // When the tracked row is the edited instance itself, its stored values come from the entry.
                                    CaseFeeDisbursement oldCaseFeeDisbursementInDB = ReferenceEquals(CaseFeeDisbursementInDB, CaseFeeDisbursement) && _dbContext.Entry(CaseFeeDisbursementInDB).State != EntityState.Added ? (CaseFeeDisbursement)_dbContext.Entry(CaseFeeDisbursementInDB).OriginalValues.ToObject() : CaseFeeDisbursementInDB;
                                    // The old side is taken from the entry's original values only
                                    // when the stored and client disbursements are one object
                                    // whose entry is not Added.
                                    audit.OldValue = FastSerialize.SerializeObject(oldCaseFeeDisbursementInDB, ObjectContext.GetObjectType(oldCaseFeeDisbursementInDB.GetType()).Name,
                                        TypeAccessor.Create(oldCaseFeeDisbursementInDB.GetType()));
                                    _dbContext.Audits.Add(audit);
                                }
                                // Copies the disbursement's scalar values onto the tracked row
                                // after the audit.
                                _dbContext.Entry(CaseFeeDisbursementInDB).CurrentValues.SetValues(CaseFeeDisbursement);

                            }
                        }
                        else
                        {
                            //no, it wasn't in the client object, so tell the entity framework
                            //to delete it
                            _dbContext.CaseFeeDisbursements.Remove(CaseFeeDisbursementInDB);
                            // Removed disbursement; its audit dates come from a fresh clock read,
                            // like the other nested deletions.
                            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFeeDisbursementInDB.GetType()).Name))
                            {
                                Audit audit = new Audit();
                                audit.TableId = CaseFeeDisbursementInDB.Id;
                                audit.TableName = ObjectContext.GetObjectType(CaseFeeDisbursementInDB.GetType()).Name;
                                audit.Action = "Deleted";
                                var deleteDateTime = _dbContext.GetCurrentDateTime();
                                audit.CreateByUserId = _loggedinUserId;
                                audit.CreateDate = deleteDateTime;
                                audit.ModifyByUserId = _loggedinUserId;
                                audit.ModifyDate = deleteDateTime;
                                audit.OldValue = FastSerialize.SerializeObject(CaseFeeDisbursementInDB, ObjectContext.GetObjectType(CaseFeeDisbursementInDB.GetType()).Name,
                                    TypeAccessor.Create(CaseFeeDisbursementInDB.GetType()));
                                _dbContext.Audits.Add(audit);
                            }
                        }
                    }
                    else
                    {
                        //no, it wasn't in the client object, so tell the entity framework
                        //to delete it
                        _dbContext.CaseFeeDisbursements.Remove(CaseFeeDisbursementInDB);
                        // The client has no fee with this Id, so every stored disbursement under
                        // it is removed before the fee itself.
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFeeDisbursementInDB.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = CaseFeeDisbursementInDB.Id;
                            audit.TableName = ObjectContext.GetObjectType(CaseFeeDisbursementInDB.GetType()).Name;
                            audit.Action = "Deleted";
                            var deleteDateTime = _dbContext.GetCurrentDateTime();
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = deleteDateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = deleteDateTime;
                            audit.OldValue = FastSerialize.SerializeObject(CaseFeeDisbursementInDB, ObjectContext.GetObjectType(CaseFeeDisbursementInDB.GetType()).Name,
                                TypeAccessor.Create(CaseFeeDisbursementInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                    }
                }

                // New disbursements of a surviving fee join CaseFeeInDB's collection and are
                // audited as Added.
                if (CaseFee != null)
                {
                    //as far as the client is concerned this is a new record
                    foreach (var CaseFeeDisbursement in CaseFee.CaseFeeDisbursements)
                    {

                        // Membership is by Id against this fee's stored disbursements only.
                        if (dbCaseFeeDisbursements.Any(i => i.Id == CaseFeeDisbursement.Id))
                            continue;
                        CaseFeeDisbursement.ModifyByUserId = _loggedinUserId;
                        CaseFeeDisbursement.ModifyDate = dateTime;
                        CaseFeeDisbursement.CreateDate = CaseFeeDisbursement.ModifyDate.Value;
                        CaseFeeDisbursement.CreateByUserId = CaseFeeDisbursement.ModifyByUserId.Value;
                        CaseFeeDisbursement.Dirty = false;

                        // Joining the tracked fee's collection is what makes the disbursement a
                        // new row under that fee.
                        CaseFeeInDB.CaseFeeDisbursements.Add(CaseFeeDisbursement);
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.NeedToSave = CaseFeeDisbursement;
                            audit.TableId = CaseFeeDisbursement.Id;
                            audit.TableName = ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name;
                            audit.Action = "Added";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(CaseFeeDisbursement, ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name,
                                TypeAccessor.Create(CaseFeeDisbursement.GetType()));
                            _dbContext.NeedToSaveAudits.Add(audit);
                        }
                    }
                }

                // Then the stored fee itself: updated when present and Dirty, otherwise kept, or
                // removed when the client dropped it.
                if (CaseFee != null)
                {
                    if (CaseFee.Dirty)
                    {

                        CaseFee.ModifyByUserId = _loggedinUserId;
                        CaseFee.ModifyDate = dateTime;
                        if (CaseFee.CreateDate == DateTime.MinValue)
                            CaseFee.CreateDate = CaseFee.ModifyDate.Value;
                        if (CaseFee.CreateByUserId == 0L)
                            CaseFee.CreateByUserId = CaseFee.ModifyByUserId.Value;
                        CaseFee.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFee.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = CaseFee.Id;
                            audit.TableName = ObjectContext.GetObjectType(CaseFee.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(CaseFee, ObjectContext.GetObjectType(CaseFee.GetType()).Name,
                                TypeAccessor.Create(CaseFee.GetType()));
                            // Serialised before SetValues overwrites CaseFeeInDB.
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            CaseFee oldCaseFeeInDB = ReferenceEquals(CaseFeeInDB, CaseFee) && _dbContext.Entry(CaseFeeInDB).State != EntityState.Added ? (CaseFee)_dbContext.Entry(CaseFeeInDB).OriginalValues.ToObject() : CaseFeeInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldCaseFeeInDB, ObjectContext.GetObjectType(oldCaseFeeInDB.GetType()).Name,
                                TypeAccessor.Create(oldCaseFeeInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // Copies only the fee's scalar values; its disbursements were already
                        // reconciled.
                        _dbContext.Entry(CaseFeeInDB).CurrentValues.SetValues(CaseFee);

                    }
                }
                else
                {
                    //no, it wasn't in the client object, so tell the entity framework
                    //to delete it
                    _dbContext.CaseFees.Remove(CaseFeeInDB);
                    // The stored fee is missing from the client and is removed after its
                    // disbursements, audited with the call's dateTime.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFeeInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = CaseFeeInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(CaseFeeInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.OldValue = FastSerialize.SerializeObject(CaseFeeInDB, ObjectContext.GetObjectType(CaseFeeInDB.GetType()).Name,
                            TypeAccessor.Create(CaseFeeInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }

            // Appends fees whose Id is not in the dbCaseFees snapshot, stamping and auditing each
            // one together with its disbursements.
            foreach (var CaseFee in entity.CaseFees)
            {
                if (dbCaseFees.Any(i => i.Id == CaseFee.Id))
                    continue;
                CaseFee.ModifyByUserId = _loggedinUserId;
                CaseFee.ModifyDate = dateTime;
                CaseFee.CreateDate = CaseFee.ModifyDate.Value;
                CaseFee.CreateByUserId = CaseFee.ModifyByUserId.Value;
                CaseFee.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFee.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = CaseFee;
                    audit.TableId = CaseFee.Id;
                    audit.TableName = ObjectContext.GetObjectType(CaseFee.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = dateTime;
                    audit.NewValue = FastSerialize.SerializeObject(CaseFee, ObjectContext.GetObjectType(CaseFee.GetType()).Name,
                        TypeAccessor.Create(CaseFee.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }

                // All disbursements of a new fee are new, so none is compared by Id; they come
                // into the context with the fee.
                foreach (var CaseFeeDisbursement in CaseFee.CaseFeeDisbursements)
                {
                    CaseFeeDisbursement.ModifyByUserId = _loggedinUserId;
                    CaseFeeDisbursement.ModifyDate = dateTime;
                    CaseFeeDisbursement.CreateDate = CaseFeeDisbursement.ModifyDate.Value;
                    CaseFeeDisbursement.CreateByUserId = CaseFeeDisbursement.ModifyByUserId.Value;
                    CaseFeeDisbursement.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.NeedToSave = CaseFeeDisbursement;
                        audit.TableId = CaseFeeDisbursement.Id;
                        audit.TableName = ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.NewValue = FastSerialize.SerializeObject(CaseFeeDisbursement, ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name,
                            TypeAccessor.Create(CaseFeeDisbursement.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
                // Joining the tracked case's CaseFees collection brings the new fee and its
                // disbursements into the context.
                dbEntity.CaseFees.Add(CaseFee);
            }

            //Get all of the database companion objects of the CaseAuctionDates-Parent object
            var dbCaseAuctionDates = dbEntity.CaseAuctionDates.ToList();
            // Auction dates have no grandchildren and are reconciled like notes: matched by Id,
            // then updated when Dirty or removed when missing.
            foreach (var CaseAuctionDateInDB in dbCaseAuctionDates)
            {
                // load the corresponding data object from what's been sent down from the client
                var CaseAuctionDate = entity.CaseAuctionDates.SingleOrDefault(i => i.Id == CaseAuctionDateInDB.Id);
                if (CaseAuctionDate != null)
                {
                    // A clean matching auction date is not written or audited.
                    if (CaseAuctionDate.Dirty)
                    {

                        CaseAuctionDate.ModifyByUserId = _loggedinUserId;
                        CaseAuctionDate.ModifyDate = dateTime;
                        if (CaseAuctionDate.CreateDate == DateTime.MinValue)
                            CaseAuctionDate.CreateDate = CaseAuctionDate.ModifyDate.Value;
                        if (CaseAuctionDate.CreateByUserId == 0L)
                            CaseAuctionDate.CreateByUserId = CaseAuctionDate.ModifyByUserId.Value;
                        CaseAuctionDate.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseAuctionDate.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = CaseAuctionDate.Id;
                            audit.TableName = ObjectContext.GetObjectType(CaseAuctionDate.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(CaseAuctionDate, ObjectContext.GetObjectType(CaseAuctionDate.GetType()).Name,
                                TypeAccessor.Create(CaseAuctionDate.GetType()));
                            // Serialised before SetValues overwrites CaseAuctionDateInDB.
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            CaseAuctionDate oldCaseAuctionDateInDB = ReferenceEquals(CaseAuctionDateInDB, CaseAuctionDate) && _dbContext.Entry(CaseAuctionDateInDB).State != EntityState.Added ? (CaseAuctionDate)_dbContext.Entry(CaseAuctionDateInDB).OriginalValues.ToObject() : CaseAuctionDateInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldCaseAuctionDateInDB, ObjectContext.GetObjectType(oldCaseAuctionDateInDB.GetType()).Name,
                                TypeAccessor.Create(oldCaseAuctionDateInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // Copies the auction date's scalar values onto the tracked row after its
                        // audit.
                        _dbContext.Entry(CaseAuctionDateInDB).CurrentValues.SetValues(CaseAuctionDate);

                    }
                }
                else
                {
                    //no, it wasn't in the client object, so tell the entity framework
                    //to delete it
                    _dbContext.CaseAuctionDates.Remove(CaseAuctionDateInDB);
                    // The stored auction date is absent from the client and is removed, audited
                    // with the call's dateTime.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseAuctionDateInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = CaseAuctionDateInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(CaseAuctionDateInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.OldValue = FastSerialize.SerializeObject(CaseAuctionDateInDB, ObjectContext.GetObjectType(CaseAuctionDateInDB.GetType()).Name,
                            TypeAccessor.Create(CaseAuctionDateInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }

            // Appends client auction dates whose Id is not in the stored snapshot.
            foreach (var CaseAuctionDate in entity.CaseAuctionDates)
            {
                if (dbCaseAuctionDates.Any(i => i.Id == CaseAuctionDate.Id))
                    continue;
                CaseAuctionDate.ModifyByUserId = _loggedinUserId;
                CaseAuctionDate.ModifyDate = dateTime;
                CaseAuctionDate.CreateDate = CaseAuctionDate.ModifyDate.Value;
                CaseAuctionDate.CreateByUserId = CaseAuctionDate.ModifyByUserId.Value;
                CaseAuctionDate.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseAuctionDate.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = CaseAuctionDate;
                    audit.TableId = CaseAuctionDate.Id;
                    audit.TableName = ObjectContext.GetObjectType(CaseAuctionDate.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = dateTime;
                    audit.NewValue = FastSerialize.SerializeObject(CaseAuctionDate, ObjectContext.GetObjectType(CaseAuctionDate.GetType()).Name,
                        TypeAccessor.Create(CaseAuctionDate.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
                // The new auction date enters the context through the tracked case's collection.
                dbEntity.CaseAuctionDates.Add(CaseAuctionDate);
            }

            //Get all of the database companion objects of the CaseReceipts-Parent object
            var dbCaseReceipts = dbEntity.CaseReceipts.ToList();
            // Receipts and their fees follow the same two-level pattern as fees and disbursements.
            foreach (var CaseReceiptInDB in dbCaseReceipts)
            {
                // load the corresponding data object from what's been sent down from the client
                var CaseReceipt = entity.CaseReceipts.SingleOrDefault(i => i.Id == CaseReceiptInDB.Id);
                // Snapshot of this receipt's stored fees. When the client dropped the receipt, all
                // of them are removed.
                var dbCaseReceiptFees = CaseReceiptInDB.CaseReceiptFees.ToList();
                foreach (var CaseReceiptFeeInDB in dbCaseReceiptFees)
                {
                    if (CaseReceipt != null)
                    {
                        // Matched by Id within the client receipt. No match routes the stored fee
                        // to removal, and a duplicate Id makes SingleOrDefault throw.
                        var CaseReceiptFee = CaseReceipt.CaseReceiptFees.SingleOrDefault(i => i.Id == CaseReceiptFeeInDB.Id);
                        if (CaseReceiptFee != null)
                        {
                            //yes it was in the client object, do we flag the db-CaseReceipts-Child object for inserting/modifying
                            if (CaseReceiptFee.Dirty)
                            {
                                // A Dirty receipt fee gets this call's modify stamps and
                                // fill-if-missing creation stamps.
                                CaseReceiptFee.ModifyByUserId = _loggedinUserId;
                                CaseReceiptFee.ModifyDate = dateTime;
                                if (CaseReceiptFee.CreateDate == DateTime.MinValue)
                                    CaseReceiptFee.CreateDate = CaseReceiptFee.ModifyDate.Value;
                                if (CaseReceiptFee.CreateByUserId == 0L)
                                    CaseReceiptFee.CreateByUserId = CaseReceiptFee.ModifyByUserId.Value;
                                CaseReceiptFee.Dirty = false;
                                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name))
                                {
                                    Audit audit = new Audit();
                                    audit.TableId = CaseReceiptFee.Id;
                                    audit.TableName = ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name;
                                    audit.Action = "Modified";
                                    audit.CreateByUserId = _loggedinUserId;
                                    audit.CreateDate = dateTime;
                                    audit.ModifyByUserId = _loggedinUserId;
                                    audit.ModifyDate = dateTime;
                                    audit.NewValue = FastSerialize.SerializeObject(CaseReceiptFee, ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name,
                                        TypeAccessor.Create(CaseReceiptFee.GetType()));
                                    // Serialised before SetValues overwrites CaseReceiptFeeInDB.
                                    // When the tracked row is the edited instance itself, its stored values come from the entry.
                                    CaseReceiptFee oldCaseReceiptFeeInDB = ReferenceEquals(CaseReceiptFeeInDB, CaseReceiptFee) && _dbContext.Entry(CaseReceiptFeeInDB).State != EntityState.Added ? (CaseReceiptFee)_dbContext.Entry(CaseReceiptFeeInDB).OriginalValues.ToObject() : CaseReceiptFeeInDB;
                                    audit.OldValue = FastSerialize.SerializeObject(oldCaseReceiptFeeInDB, ObjectContext.GetObjectType(oldCaseReceiptFeeInDB.GetType()).Name,
                                        TypeAccessor.Create(oldCaseReceiptFeeInDB.GetType()));
                                    _dbContext.Audits.Add(audit);
                                }
                                // Copies the receipt fee's scalar values onto the tracked row once
                                // both audit sides are captured.
                                _dbContext.Entry(CaseReceiptFeeInDB).CurrentValues.SetValues(CaseReceiptFee);

                            }
                        }
                        else
                        {
                            //no, it wasn't in the client object, so tell the entity framework
                            //to delete it
                            _dbContext.CaseReceiptFees.Remove(CaseReceiptFeeInDB);
                            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceiptFeeInDB.GetType()).Name))
                            {
                                Audit audit = new Audit();
                                audit.TableId = CaseReceiptFeeInDB.Id;
                                audit.TableName = ObjectContext.GetObjectType(CaseReceiptFeeInDB.GetType()).Name;
                                audit.Action = "Deleted";
                                // The deletion audit reads the clock again, so its dates can trail
                                // dateTime slightly.
                                var deleteDateTime = _dbContext.GetCurrentDateTime();
                                audit.CreateByUserId = _loggedinUserId;
                                audit.CreateDate = deleteDateTime;
                                audit.ModifyByUserId = _loggedinUserId;
                                audit.ModifyDate = deleteDateTime;
                                audit.OldValue = FastSerialize.SerializeObject(CaseReceiptFeeInDB, ObjectContext.GetObjectType(CaseReceiptFeeInDB.GetType()).Name,
                                    TypeAccessor.Create(CaseReceiptFeeInDB.GetType()));
                                _dbContext.Audits.Add(audit);
                            }
                        }
                    }
                    else
                    {
                        //no, it wasn't in the client object, so tell the entity framework
                        //to delete it
                        _dbContext.CaseReceiptFees.Remove(CaseReceiptFeeInDB);
                        // The whole client receipt is missing, so each stored receipt fee is
                        // removed and audited individually.
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceiptFeeInDB.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = CaseReceiptFeeInDB.Id;
                            audit.TableName = ObjectContext.GetObjectType(CaseReceiptFeeInDB.GetType()).Name;
                            audit.Action = "Deleted";
                            var deleteDateTime = _dbContext.GetCurrentDateTime();
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = deleteDateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = deleteDateTime;
                            audit.OldValue = FastSerialize.SerializeObject(CaseReceiptFeeInDB, ObjectContext.GetObjectType(CaseReceiptFeeInDB.GetType()).Name,
                                TypeAccessor.Create(CaseReceiptFeeInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                    }
                }

                // Receipt fees the stored receipt lacks are joined to CaseReceiptInDB's collection
                // as new rows.
                if (CaseReceipt != null)
                {
                    //as far as the client is concerned this is a new record
                    foreach (var CaseReceiptFee in CaseReceipt.CaseReceiptFees)
                    {

                        if (dbCaseReceiptFees.Any(i => i.Id == CaseReceiptFee.Id))
                            continue;
                        CaseReceiptFee.ModifyByUserId = _loggedinUserId;
                        CaseReceiptFee.ModifyDate = dateTime;
                        CaseReceiptFee.CreateDate = CaseReceiptFee.ModifyDate.Value;
                        CaseReceiptFee.CreateByUserId = CaseReceiptFee.ModifyByUserId.Value;
                        CaseReceiptFee.Dirty = false;

                        // Adding to the tracked receipt's collection is what registers the fee as
                        // new; there is no separate DbSet Add.
                        CaseReceiptInDB.CaseReceiptFees.Add(CaseReceiptFee);
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.NeedToSave = CaseReceiptFee;
                            audit.TableId = CaseReceiptFee.Id;
                            audit.TableName = ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name;
                            audit.Action = "Added";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(CaseReceiptFee, ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name,
                                TypeAccessor.Create(CaseReceiptFee.GetType()));
                            _dbContext.NeedToSaveAudits.Add(audit);
                        }
                    }
                }

                if (CaseReceipt != null)
                {
                    // Then the stored receipt itself: updated when present and Dirty, otherwise
                    // kept, or removed when absent.
                    if (CaseReceipt.Dirty)
                    {

                        CaseReceipt.ModifyByUserId = _loggedinUserId;
                        CaseReceipt.ModifyDate = dateTime;
                        if (CaseReceipt.CreateDate == DateTime.MinValue)
                            CaseReceipt.CreateDate = CaseReceipt.ModifyDate.Value;
                        if (CaseReceipt.CreateByUserId == 0L)
                            CaseReceipt.CreateByUserId = CaseReceipt.ModifyByUserId.Value;
                        CaseReceipt.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceipt.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = CaseReceipt.Id;
                            audit.TableName = ObjectContext.GetObjectType(CaseReceipt.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(CaseReceipt, ObjectContext.GetObjectType(CaseReceipt.GetType()).Name,
                                TypeAccessor.Create(CaseReceipt.GetType()));
                            // Serialised before SetValues overwrites CaseReceiptInDB.
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            CaseReceipt oldCaseReceiptInDB = ReferenceEquals(CaseReceiptInDB, CaseReceipt) && _dbContext.Entry(CaseReceiptInDB).State != EntityState.Added ? (CaseReceipt)_dbContext.Entry(CaseReceiptInDB).OriginalValues.ToObject() : CaseReceiptInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldCaseReceiptInDB, ObjectContext.GetObjectType(oldCaseReceiptInDB.GetType()).Name,
                                TypeAccessor.Create(oldCaseReceiptInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // Copies only the receipt's scalar values; its fees were already
                        // reconciled.
                        _dbContext.Entry(CaseReceiptInDB).CurrentValues.SetValues(CaseReceipt);

                    }
                }
                else
                {
                    //no, it wasn't in the client object, so tell the entity framework
                    //to delete it
                    _dbContext.CaseReceipts.Remove(CaseReceiptInDB);
                    // The stored receipt is missing from the client and is removed after its fees,
                    // audited with the call's dateTime.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceiptInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = CaseReceiptInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(CaseReceiptInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.OldValue = FastSerialize.SerializeObject(CaseReceiptInDB, ObjectContext.GetObjectType(CaseReceiptInDB.GetType()).Name,
                            TypeAccessor.Create(CaseReceiptInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }

            // Appends receipts whose Id is not in the dbCaseReceipts snapshot, each with its fees.
            foreach (var CaseReceipt in entity.CaseReceipts)
            {
                if (dbCaseReceipts.Any(i => i.Id == CaseReceipt.Id))
                    continue;
                CaseReceipt.ModifyByUserId = _loggedinUserId;
                CaseReceipt.ModifyDate = dateTime;
                CaseReceipt.CreateDate = CaseReceipt.ModifyDate.Value;
                CaseReceipt.CreateByUserId = CaseReceipt.ModifyByUserId.Value;
                CaseReceipt.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceipt.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = CaseReceipt;
                    audit.TableId = CaseReceipt.Id;
                    audit.TableName = ObjectContext.GetObjectType(CaseReceipt.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = dateTime;
                    audit.NewValue = FastSerialize.SerializeObject(CaseReceipt, ObjectContext.GetObjectType(CaseReceipt.GetType()).Name,
                        TypeAccessor.Create(CaseReceipt.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }

                // Every fee of a new receipt is new, so there is no Id test; the fees enter with
                // the receipt.
                foreach (var CaseReceiptFee in CaseReceipt.CaseReceiptFees)
                {
                    CaseReceiptFee.ModifyByUserId = _loggedinUserId;
                    CaseReceiptFee.ModifyDate = dateTime;
                    CaseReceiptFee.CreateDate = CaseReceiptFee.ModifyDate.Value;
                    CaseReceiptFee.CreateByUserId = CaseReceiptFee.ModifyByUserId.Value;
                    CaseReceiptFee.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.NeedToSave = CaseReceiptFee;
                        audit.TableId = CaseReceiptFee.Id;
                        audit.TableName = ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.NewValue = FastSerialize.SerializeObject(CaseReceiptFee, ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name,
                            TypeAccessor.Create(CaseReceiptFee.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
                // Joining the tracked case's CaseReceipts collection brings the new receipt and
                // its fees into the context.
                dbEntity.CaseReceipts.Add(CaseReceipt);
            }

            //Get all of the database companion objects of the CaseCheckRequests-Parent object
            var dbCaseCheckRequests = dbEntity.CaseCheckRequests.ToList();
            // Check requests and their fees follow the same two-level pattern as receipts.
            foreach (var CaseCheckRequestInDB in dbCaseCheckRequests)
            {
                // load the corresponding data object from what's been sent down from the client
                var CaseCheckRequest = entity.CaseCheckRequests.SingleOrDefault(i => i.Id == CaseCheckRequestInDB.Id);
                // Snapshot of this check request's stored fees, taken before any of them are
                // removed.
                var dbCaseCheckRequestFees = CaseCheckRequestInDB.CaseCheckRequestFees.ToList();
                foreach (var CaseCheckRequestFeeInDB in dbCaseCheckRequestFees)
                {
                    if (CaseCheckRequest != null)
                    {
                        // Matched by Id within the client check request. No match means removal,
                        // and a duplicate Id makes SingleOrDefault throw.
                        var CaseCheckRequestFee = CaseCheckRequest.CaseCheckRequestFees.SingleOrDefault(i => i.Id == CaseCheckRequestFeeInDB.Id);
                        if (CaseCheckRequestFee != null)
                        {
                            //yes it was in the client object, do we flag the db-CaseCheckRequests-Child object for inserting/modifying
                            if (CaseCheckRequestFee.Dirty)
                            {
                                // Only a Dirty check-request fee is stamped, audited and copied.
                                CaseCheckRequestFee.ModifyByUserId = _loggedinUserId;
                                CaseCheckRequestFee.ModifyDate = dateTime;
                                if (CaseCheckRequestFee.CreateDate == DateTime.MinValue)
                                    CaseCheckRequestFee.CreateDate = CaseCheckRequestFee.ModifyDate.Value;
                                if (CaseCheckRequestFee.CreateByUserId == 0L)
                                    CaseCheckRequestFee.CreateByUserId = CaseCheckRequestFee.ModifyByUserId.Value;
                                CaseCheckRequestFee.Dirty = false;
                                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name))
                                {
                                    Audit audit = new Audit();
                                    audit.TableId = CaseCheckRequestFee.Id;
                                    audit.TableName = ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name;
                                    audit.Action = "Modified";
                                    audit.CreateByUserId = _loggedinUserId;
                                    audit.CreateDate = dateTime;
                                    audit.ModifyByUserId = _loggedinUserId;
                                    audit.ModifyDate = dateTime;
                                    audit.NewValue = FastSerialize.SerializeObject(CaseCheckRequestFee, ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name,
                                        TypeAccessor.Create(CaseCheckRequestFee.GetType()));
                                    // Serialised before SetValues overwrites
                                    // CaseCheckRequestFeeInDB.
                                    // When the tracked row is the edited instance itself, its stored values come from the entry.
                                    CaseCheckRequestFee oldCaseCheckRequestFeeInDB = ReferenceEquals(CaseCheckRequestFeeInDB, CaseCheckRequestFee) && _dbContext.Entry(CaseCheckRequestFeeInDB).State != EntityState.Added ? (CaseCheckRequestFee)_dbContext.Entry(CaseCheckRequestFeeInDB).OriginalValues.ToObject() : CaseCheckRequestFeeInDB;
                                    audit.OldValue = FastSerialize.SerializeObject(oldCaseCheckRequestFeeInDB, ObjectContext.GetObjectType(oldCaseCheckRequestFeeInDB.GetType()).Name,
                                        TypeAccessor.Create(oldCaseCheckRequestFeeInDB.GetType()));
                                    _dbContext.Audits.Add(audit);
                                }
                                // Copies the fee's scalar values onto the tracked row after its
                                // audit.
                                _dbContext.Entry(CaseCheckRequestFeeInDB).CurrentValues.SetValues(CaseCheckRequestFee);

                            }
                        }
                        else
                        {
                            //no, it wasn't in the client object, so tell the entity framework
                            //to delete it
                            _dbContext.CaseCheckRequestFees.Remove(CaseCheckRequestFeeInDB);
                            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestFeeInDB.GetType()).Name))
                            {
                                Audit audit = new Audit();
                                audit.TableId = CaseCheckRequestFeeInDB.Id;
                                audit.TableName = ObjectContext.GetObjectType(CaseCheckRequestFeeInDB.GetType()).Name;
                                audit.Action = "Deleted";
                                // As with the other grandchild deletions, the audit dates come
                                // from a fresh clock read.
                                var deleteDateTime = _dbContext.GetCurrentDateTime();
                                audit.CreateByUserId = _loggedinUserId;
                                audit.CreateDate = deleteDateTime;
                                audit.ModifyByUserId = _loggedinUserId;
                                audit.ModifyDate = deleteDateTime;
                                audit.OldValue = FastSerialize.SerializeObject(CaseCheckRequestFeeInDB, ObjectContext.GetObjectType(CaseCheckRequestFeeInDB.GetType()).Name,
                                    TypeAccessor.Create(CaseCheckRequestFeeInDB.GetType()));
                                _dbContext.Audits.Add(audit);
                            }
                        }
                    }
                    else
                    {
                        //no, it wasn't in the client object, so tell the entity framework
                        //to delete it
                        _dbContext.CaseCheckRequestFees.Remove(CaseCheckRequestFeeInDB);
                        // The client has no check request with this Id, so every stored fee under
                        // it is removed before the request itself.
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestFeeInDB.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = CaseCheckRequestFeeInDB.Id;
                            audit.TableName = ObjectContext.GetObjectType(CaseCheckRequestFeeInDB.GetType()).Name;
                            audit.Action = "Deleted";
                            var deleteDateTime = _dbContext.GetCurrentDateTime();
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = deleteDateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = deleteDateTime;
                            audit.OldValue = FastSerialize.SerializeObject(CaseCheckRequestFeeInDB, ObjectContext.GetObjectType(CaseCheckRequestFeeInDB.GetType()).Name,
                                TypeAccessor.Create(CaseCheckRequestFeeInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                    }
                }

                // New fees of a surviving check request join CaseCheckRequestInDB's collection and
                // are audited as Added.
                if (CaseCheckRequest != null)
                {
                    //as far as the client is concerned this is a new record
                    foreach (var CaseCheckRequestFee in CaseCheckRequest.CaseCheckRequestFees)
                    {

                        if (dbCaseCheckRequestFees.Any(i => i.Id == CaseCheckRequestFee.Id))
                            continue;
                        CaseCheckRequestFee.ModifyByUserId = _loggedinUserId;
                        CaseCheckRequestFee.ModifyDate = dateTime;
                        CaseCheckRequestFee.CreateDate = CaseCheckRequestFee.ModifyDate.Value;
                        CaseCheckRequestFee.CreateByUserId = CaseCheckRequestFee.ModifyByUserId.Value;
                        CaseCheckRequestFee.Dirty = false;

                        // Joining the tracked check request's collection is what makes the fee a
                        // new row under it.
                        CaseCheckRequestInDB.CaseCheckRequestFees.Add(CaseCheckRequestFee);
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.NeedToSave = CaseCheckRequestFee;
                            audit.TableId = CaseCheckRequestFee.Id;
                            audit.TableName = ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name;
                            audit.Action = "Added";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(CaseCheckRequestFee, ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name,
                                TypeAccessor.Create(CaseCheckRequestFee.GetType()));
                            _dbContext.NeedToSaveAudits.Add(audit);
                        }
                    }
                }

                if (CaseCheckRequest != null)
                {
                    // Then the stored check request itself: updated when present and Dirty, or
                    // left alone when clean.
                    if (CaseCheckRequest.Dirty)
                    {

                        CaseCheckRequest.ModifyByUserId = _loggedinUserId;
                        CaseCheckRequest.ModifyDate = dateTime;
                        if (CaseCheckRequest.CreateDate == DateTime.MinValue)
                            CaseCheckRequest.CreateDate = CaseCheckRequest.ModifyDate.Value;
                        if (CaseCheckRequest.CreateByUserId == 0L)
                            CaseCheckRequest.CreateByUserId = CaseCheckRequest.ModifyByUserId.Value;
                        CaseCheckRequest.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequest.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = CaseCheckRequest.Id;
                            audit.TableName = ObjectContext.GetObjectType(CaseCheckRequest.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(CaseCheckRequest, ObjectContext.GetObjectType(CaseCheckRequest.GetType()).Name,
                                TypeAccessor.Create(CaseCheckRequest.GetType()));
                            // Serialised before SetValues overwrites CaseCheckRequestInDB.
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            CaseCheckRequest oldCaseCheckRequestInDB = ReferenceEquals(CaseCheckRequestInDB, CaseCheckRequest) && _dbContext.Entry(CaseCheckRequestInDB).State != EntityState.Added ? (CaseCheckRequest)_dbContext.Entry(CaseCheckRequestInDB).OriginalValues.ToObject() : CaseCheckRequestInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldCaseCheckRequestInDB, ObjectContext.GetObjectType(oldCaseCheckRequestInDB.GetType()).Name,
                                TypeAccessor.Create(oldCaseCheckRequestInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // Copies only the check request's scalar values; its fees were already
                        // reconciled.
                        _dbContext.Entry(CaseCheckRequestInDB).CurrentValues.SetValues(CaseCheckRequest);

                    }
                }
                else
                {
                    //no, it wasn't in the client object, so tell the entity framework
                    //to delete it
                    _dbContext.CaseCheckRequests.Remove(CaseCheckRequestInDB);
                    // The stored check request is absent from the client and is removed after its
                    // fees, audited with the call's dateTime.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = CaseCheckRequestInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(CaseCheckRequestInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.OldValue = FastSerialize.SerializeObject(CaseCheckRequestInDB, ObjectContext.GetObjectType(CaseCheckRequestInDB.GetType()).Name,
                            TypeAccessor.Create(CaseCheckRequestInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }

            // Appends check requests whose Id is not in the stored snapshot, stamping and auditing
            // each one together with its fees.
            foreach (var CaseCheckRequest in entity.CaseCheckRequests)
            {
                if (dbCaseCheckRequests.Any(i => i.Id == CaseCheckRequest.Id))
                    continue;
                CaseCheckRequest.ModifyByUserId = _loggedinUserId;
                CaseCheckRequest.ModifyDate = dateTime;
                CaseCheckRequest.CreateDate = CaseCheckRequest.ModifyDate.Value;
                CaseCheckRequest.CreateByUserId = CaseCheckRequest.ModifyByUserId.Value;
                CaseCheckRequest.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequest.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = CaseCheckRequest;
                    audit.TableId = CaseCheckRequest.Id;
                    audit.TableName = ObjectContext.GetObjectType(CaseCheckRequest.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = dateTime;
                    audit.NewValue = FastSerialize.SerializeObject(CaseCheckRequest, ObjectContext.GetObjectType(CaseCheckRequest.GetType()).Name,
                        TypeAccessor.Create(CaseCheckRequest.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }

                // Every fee of a new check request is new and enters the context with the request.
                foreach (var CaseCheckRequestFee in CaseCheckRequest.CaseCheckRequestFees)
                {
                    CaseCheckRequestFee.ModifyByUserId = _loggedinUserId;
                    CaseCheckRequestFee.ModifyDate = dateTime;
                    CaseCheckRequestFee.CreateDate = CaseCheckRequestFee.ModifyDate.Value;
                    CaseCheckRequestFee.CreateByUserId = CaseCheckRequestFee.ModifyByUserId.Value;
                    CaseCheckRequestFee.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.NeedToSave = CaseCheckRequestFee;
                        audit.TableId = CaseCheckRequestFee.Id;
                        audit.TableName = ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.NewValue = FastSerialize.SerializeObject(CaseCheckRequestFee, ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name,
                            TypeAccessor.Create(CaseCheckRequestFee.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
                // Joining the tracked case's CaseCheckRequests collection registers the new
                // request and its fees.
                dbEntity.CaseCheckRequests.Add(CaseCheckRequest);
            }

            //Get all of the database companion objects of the Claims-Parent object
            var dbClaims = dbEntity.Claims.ToList();
            // Claims are the last collection and have no grandchildren; they are reconciled like
            // notes.
            foreach (var ClaimInDB in dbClaims)
            {
                // load the corresponding data object from what's been sent down from the client
                var Claim = entity.Claims.SingleOrDefault(i => i.Id == ClaimInDB.Id);
                if (Claim != null)
                {
                    // A clean matching claim is left as stored.
                    if (Claim.Dirty)
                    {

                        Claim.ModifyByUserId = _loggedinUserId;
                        Claim.ModifyDate = dateTime;
                        if (Claim.CreateDate == DateTime.MinValue)
                            Claim.CreateDate = Claim.ModifyDate.Value;
                        if (Claim.CreateByUserId == 0L)
                            Claim.CreateByUserId = Claim.ModifyByUserId.Value;
                        Claim.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Claim.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = Claim.Id;
                            audit.TableName = ObjectContext.GetObjectType(Claim.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(Claim, ObjectContext.GetObjectType(Claim.GetType()).Name,
                                TypeAccessor.Create(Claim.GetType()));
                            // Serialised before SetValues overwrites ClaimInDB.
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            Claim oldClaimInDB = ReferenceEquals(ClaimInDB, Claim) && _dbContext.Entry(ClaimInDB).State != EntityState.Added ? (Claim)_dbContext.Entry(ClaimInDB).OriginalValues.ToObject() : ClaimInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldClaimInDB, ObjectContext.GetObjectType(oldClaimInDB.GetType()).Name,
                                TypeAccessor.Create(oldClaimInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // Copies the claim's scalar values onto the tracked claim after its audit.
                        _dbContext.Entry(ClaimInDB).CurrentValues.SetValues(Claim);

                    }
                }
                else
                {
                    //no, it wasn't in the client object, so tell the entity framework
                    //to delete it
                    _dbContext.Claims.Remove(ClaimInDB);
                    // The stored claim is missing from the client and is removed, audited with the
                    // call's dateTime.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ClaimInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = ClaimInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(ClaimInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.OldValue = FastSerialize.SerializeObject(ClaimInDB, ObjectContext.GetObjectType(ClaimInDB.GetType()).Name,
                            TypeAccessor.Create(ClaimInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }

            // Appends client claims whose Id is not in the dbClaims snapshot.
            foreach (var Claim in entity.Claims)
            {
                if (dbClaims.Any(i => i.Id == Claim.Id))
                    continue;
                Claim.ModifyByUserId = _loggedinUserId;
                Claim.ModifyDate = dateTime;
                Claim.CreateDate = Claim.ModifyDate.Value;
                Claim.CreateByUserId = Claim.ModifyByUserId.Value;
                Claim.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Claim.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = Claim;
                    audit.TableId = Claim.Id;
                    audit.TableName = ObjectContext.GetObjectType(Claim.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = dateTime;
                    audit.NewValue = FastSerialize.SerializeObject(Claim, ObjectContext.GetObjectType(Claim.GetType()).Name,
                        TypeAccessor.Create(Claim.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
                // After this append the graph is fully staged; nothing is written until the caller
                // saves the context.
                dbEntity.Claims.Add(Claim);
            }
        }
        /// <summary>
        /// Stages removal of the stored case that has the same Id as entity. The stored case is
        /// loaded with its full graph before Remove. First throws InvalidOperationException when no
        /// such case exists. Only the case gets a Deleted audit, and its OldValue is serialised
        /// from the entity passed in, not from the loaded row.
        /// </summary>
        public void Delete(Case entity)
        {
            // The entity argument supplies only the Id for this lookup; the object that is removed
            // is the one the query returns.
            var e = _dbContext.Cases.Include(a => a.Parties)
                .Include(a => a.Parties.Select(x => x.PartyAddresses))
                .Include(a => a.Documents)
                .Include(a => a.Documents.Select(x => x.DocumentImages))
                .Include(a => a.Notes)
                .Include(a => a.Tasks)
                .Include(a => a.CaseFees)
                .Include(a => a.CaseFees.Select(x => x.CaseFeeDisbursements))
                .Include(a => a.CaseAuctionDates)
                .Include(a => a.CaseReceipts)
                .Include(a => a.CaseReceipts.Select(x => x.CaseReceiptFees))
                .Include(a => a.CaseCheckRequests)
                .Include(a => a.CaseCheckRequests.Select(x => x.CaseCheckRequestFees))
                .Include(a => a.Claims)
                .First(t => t.Id == entity.Id);
            // Remove marks the loaded case as deleted in the context; the row goes away when the
            // caller saves.
            _dbContext.Cases.Remove(e);
            // Only the case itself is audited; no audit is written for any of the loaded children.
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                // The audit's dates come from a clock read made only when auditing is on.
                var dateTime = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = dateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = dateTime;
                // OldValue records the caller's entity rather than the loaded e, so the audit
                // shows the values the caller held.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name,
                    TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }

        /// <summary>
        /// Stages a new case together with all the children it already holds. Every object gets the
        /// same currentDateTime and the current user as both creator and modifier, and Dirty is
        /// cleared. Child audits are queued while the graph is walked, and the case's own audit is
        /// queued last, all on NeedToSaveAudits. Only the case is passed to Cases.Add; Entity
        /// Framework adds the untracked objects reachable from it as well.
        /// </summary>
        public void Add(Case entity)
        {
            // A single clock read is shared by every stamp and audit in this call, so the whole
            // new graph carries identical dates.
            var currentDateTime = _dbContext.GetCurrentDateTime();
            // Creation stamps are set unconditionally, overwriting any CreateDate or
            // CreateByUserId the caller had put on the entity.
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            // ModifyDate copies CreateDate, so a new case starts with both dates equal.
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;

            // Parties and their addresses are only stamped and audited here. They enter the
            // context through the case in the Cases.Add call at the end.
            foreach (var Party in entity.Parties)
            {
                Party.ModifyByUserId = _loggedinUserId;
                Party.ModifyDate = currentDateTime;
                Party.CreateDate = Party.ModifyDate.Value;
                Party.CreateByUserId = Party.ModifyByUserId.Value;
                Party.Dirty = false;

                // Each party audit is queued before the audits of that party's addresses.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Party.GetType()).Name))
                {
                    Audit audit = new Audit();
                    // NeedToSave keeps the new party on its audit, and TableId is read before the
                    // row has been inserted.
                    audit.NeedToSave = Party;
                    audit.TableId = Party.Id;
                    audit.TableName = ObjectContext.GetObjectType(Party.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(Party, ObjectContext.GetObjectType(Party.GetType()).Name,
                        TypeAccessor.Create(Party.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }

                // Addresses get the same stamps as their party; no Id test runs because everything
                // in an added graph is new.
                foreach (var PartyAddress in Party.PartyAddresses)
                {
                    PartyAddress.ModifyByUserId = _loggedinUserId;
                    PartyAddress.ModifyDate = currentDateTime;
                    PartyAddress.CreateDate = PartyAddress.ModifyDate.Value;
                    PartyAddress.CreateByUserId = PartyAddress.ModifyByUserId.Value;
                    PartyAddress.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyAddress.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.NeedToSave = PartyAddress;
                        audit.TableId = PartyAddress.Id;
                        audit.TableName = ObjectContext.GetObjectType(PartyAddress.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = currentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentDateTime;
                        audit.NewValue = FastSerialize.SerializeObject(PartyAddress, ObjectContext.GetObjectType(PartyAddress.GetType()).Name,
                            TypeAccessor.Create(PartyAddress.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
            }
            // Documents and images are stamped and audited the same way as parties and addresses.
            foreach (var Document in entity.Documents)
            {
                Document.ModifyByUserId = _loggedinUserId;
                Document.ModifyDate = currentDateTime;
                Document.CreateDate = Document.ModifyDate.Value;
                Document.CreateByUserId = Document.ModifyByUserId.Value;
                Document.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Document.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = Document;
                    audit.TableId = Document.Id;
                    audit.TableName = ObjectContext.GetObjectType(Document.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(Document, ObjectContext.GetObjectType(Document.GetType()).Name,
                        TypeAccessor.Create(Document.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }

                // Each image takes the call's shared timestamp and user.
                foreach (var DocumentImage in Document.DocumentImages)
                {
                    DocumentImage.ModifyByUserId = _loggedinUserId;
                    DocumentImage.ModifyDate = currentDateTime;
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
                        audit.CreateDate = currentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentDateTime;
                        audit.NewValue = FastSerialize.SerializeObject(DocumentImage, ObjectContext.GetObjectType(DocumentImage.GetType()).Name,
                            TypeAccessor.Create(DocumentImage.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
            }
            // Notes have no nested collection, so one loop stamps and audits them.
            foreach (var Note in entity.Notes)
            {
                Note.ModifyByUserId = _loggedinUserId;
                Note.ModifyDate = currentDateTime;
                Note.CreateDate = Note.ModifyDate.Value;
                Note.CreateByUserId = Note.ModifyByUserId.Value;
                Note.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Note.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = Note;
                    audit.TableId = Note.Id;
                    audit.TableName = ObjectContext.GetObjectType(Note.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(Note, ObjectContext.GetObjectType(Note.GetType()).Name,
                        TypeAccessor.Create(Note.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
            }
            // Tasks are stamped and audited the same way as notes.
            foreach (var Task in entity.Tasks)
            {
                Task.ModifyByUserId = _loggedinUserId;
                Task.ModifyDate = currentDateTime;
                Task.CreateDate = Task.ModifyDate.Value;
                Task.CreateByUserId = Task.ModifyByUserId.Value;
                Task.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Task.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = Task;
                    audit.TableId = Task.Id;
                    audit.TableName = ObjectContext.GetObjectType(Task.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(Task, ObjectContext.GetObjectType(Task.GetType()).Name,
                        TypeAccessor.Create(Task.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
            }
            // Fees and their disbursements are stamped, then each gets an Added audit when its
            // table is audited.
            foreach (var CaseFee in entity.CaseFees)
            {
                CaseFee.ModifyByUserId = _loggedinUserId;
                CaseFee.ModifyDate = currentDateTime;
                CaseFee.CreateDate = CaseFee.ModifyDate.Value;
                CaseFee.CreateByUserId = CaseFee.ModifyByUserId.Value;
                CaseFee.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFee.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = CaseFee;
                    audit.TableId = CaseFee.Id;
                    audit.TableName = ObjectContext.GetObjectType(CaseFee.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(CaseFee, ObjectContext.GetObjectType(CaseFee.GetType()).Name,
                        TypeAccessor.Create(CaseFee.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }

                // Disbursements carry the same stamps as their fee.
                foreach (var CaseFeeDisbursement in CaseFee.CaseFeeDisbursements)
                {
                    CaseFeeDisbursement.ModifyByUserId = _loggedinUserId;
                    CaseFeeDisbursement.ModifyDate = currentDateTime;
                    CaseFeeDisbursement.CreateDate = CaseFeeDisbursement.ModifyDate.Value;
                    CaseFeeDisbursement.CreateByUserId = CaseFeeDisbursement.ModifyByUserId.Value;
                    CaseFeeDisbursement.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.NeedToSave = CaseFeeDisbursement;
                        audit.TableId = CaseFeeDisbursement.Id;
                        audit.TableName = ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = currentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentDateTime;
                        audit.NewValue = FastSerialize.SerializeObject(CaseFeeDisbursement, ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name,
                            TypeAccessor.Create(CaseFeeDisbursement.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
            }
            // Auction dates form a single level and are stamped and audited like notes.
            foreach (var CaseAuctionDate in entity.CaseAuctionDates)
            {
                CaseAuctionDate.ModifyByUserId = _loggedinUserId;
                CaseAuctionDate.ModifyDate = currentDateTime;
                CaseAuctionDate.CreateDate = CaseAuctionDate.ModifyDate.Value;
                CaseAuctionDate.CreateByUserId = CaseAuctionDate.ModifyByUserId.Value;
                CaseAuctionDate.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseAuctionDate.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = CaseAuctionDate;
                    audit.TableId = CaseAuctionDate.Id;
                    audit.TableName = ObjectContext.GetObjectType(CaseAuctionDate.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(CaseAuctionDate, ObjectContext.GetObjectType(CaseAuctionDate.GetType()).Name,
                        TypeAccessor.Create(CaseAuctionDate.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
            }
            // Receipts and their fees are stamped and audited at two levels, like fees and
            // disbursements.
            foreach (var CaseReceipt in entity.CaseReceipts)
            {
                CaseReceipt.ModifyByUserId = _loggedinUserId;
                CaseReceipt.ModifyDate = currentDateTime;
                CaseReceipt.CreateDate = CaseReceipt.ModifyDate.Value;
                CaseReceipt.CreateByUserId = CaseReceipt.ModifyByUserId.Value;
                CaseReceipt.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceipt.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = CaseReceipt;
                    audit.TableId = CaseReceipt.Id;
                    audit.TableName = ObjectContext.GetObjectType(CaseReceipt.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(CaseReceipt, ObjectContext.GetObjectType(CaseReceipt.GetType()).Name,
                        TypeAccessor.Create(CaseReceipt.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }

                // Receipt fees take the shared timestamp and user.
                foreach (var CaseReceiptFee in CaseReceipt.CaseReceiptFees)
                {
                    CaseReceiptFee.ModifyByUserId = _loggedinUserId;
                    CaseReceiptFee.ModifyDate = currentDateTime;
                    CaseReceiptFee.CreateDate = CaseReceiptFee.ModifyDate.Value;
                    CaseReceiptFee.CreateByUserId = CaseReceiptFee.ModifyByUserId.Value;
                    CaseReceiptFee.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.NeedToSave = CaseReceiptFee;
                        audit.TableId = CaseReceiptFee.Id;
                        audit.TableName = ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = currentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentDateTime;
                        audit.NewValue = FastSerialize.SerializeObject(CaseReceiptFee, ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name,
                            TypeAccessor.Create(CaseReceiptFee.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
            }
            // Check requests and their fees are handled at two levels, like receipts.
            foreach (var CaseCheckRequest in entity.CaseCheckRequests)
            {
                CaseCheckRequest.ModifyByUserId = _loggedinUserId;
                CaseCheckRequest.ModifyDate = currentDateTime;
                CaseCheckRequest.CreateDate = CaseCheckRequest.ModifyDate.Value;
                CaseCheckRequest.CreateByUserId = CaseCheckRequest.ModifyByUserId.Value;
                CaseCheckRequest.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequest.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = CaseCheckRequest;
                    audit.TableId = CaseCheckRequest.Id;
                    audit.TableName = ObjectContext.GetObjectType(CaseCheckRequest.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(CaseCheckRequest, ObjectContext.GetObjectType(CaseCheckRequest.GetType()).Name,
                        TypeAccessor.Create(CaseCheckRequest.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }

                // Check-request fees take the shared timestamp and user.
                foreach (var CaseCheckRequestFee in CaseCheckRequest.CaseCheckRequestFees)
                {
                    CaseCheckRequestFee.ModifyByUserId = _loggedinUserId;
                    CaseCheckRequestFee.ModifyDate = currentDateTime;
                    CaseCheckRequestFee.CreateDate = CaseCheckRequestFee.ModifyDate.Value;
                    CaseCheckRequestFee.CreateByUserId = CaseCheckRequestFee.ModifyByUserId.Value;
                    CaseCheckRequestFee.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.NeedToSave = CaseCheckRequestFee;
                        audit.TableId = CaseCheckRequestFee.Id;
                        audit.TableName = ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = currentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentDateTime;
                        audit.NewValue = FastSerialize.SerializeObject(CaseCheckRequestFee, ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name,
                            TypeAccessor.Create(CaseCheckRequestFee.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
            }
            // Claims are the last collection; they are single level.
            foreach (var Claim in entity.Claims)
            {
                Claim.ModifyByUserId = _loggedinUserId;
                Claim.ModifyDate = currentDateTime;
                Claim.CreateDate = Claim.ModifyDate.Value;
                Claim.CreateByUserId = Claim.ModifyByUserId.Value;
                Claim.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(Claim.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = Claim;
                    audit.TableId = Claim.Id;
                    audit.TableName = ObjectContext.GetObjectType(Claim.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(Claim, ObjectContext.GetObjectType(Claim.GetType()).Name,
                        TypeAccessor.Create(Claim.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
            }

            // Cases.Add runs after the child loops, so every child already carries its stamps when
            // the graph is marked Added.
            _dbContext.Cases.Add(entity);
            // The case's own Added audit is queued last, after all the child audits from the loops
            // above.
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                // As with the child audits, NeedToSave holds the object and TableId is read before
                // insert.
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDateTime;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name,
                    TypeAccessor.Create(entity.GetType()));
                // The audit is queued, not written; it is written only when the caller saves the
                // context.
                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }

        /// <summary>
        /// Loads one case with the same graph as GetAll and returns null when the Id is unknown. It
        /// clears Dirty across the graph and then calls UpdateDBCopy on the case.
        /// </summary>
        public Case ById(long Id)
        {
            // FirstOrDefault, unlike the First used by Modify and Delete, yields null instead of
            // throwing when no case matches.
            var e = _dbContext.Cases.Include(a => a.Parties)
                .Include(a => a.Parties.Select(x => x.PartyAddresses))
                .Include(a => a.Documents)
                .Include(a => a.Documents.Select(x => x.DocumentImages))
                .Include(a => a.Notes)
                .Include(a => a.Tasks)
                .Include(a => a.CaseFees)
                .Include(a => a.CaseFees.Select(x => x.CaseFeeDisbursements))
                .Include(a => a.CaseAuctionDates)
                .Include(a => a.CaseReceipts)
                .Include(a => a.CaseReceipts.Select(x => x.CaseReceiptFees))
                .Include(a => a.CaseCheckRequests)
                .Include(a => a.CaseCheckRequests.Select(x => x.CaseCheckRequestFees))
                .Include(a => a.Claims)
                .FirstOrDefault(t => t.Id == Id);
            // For a missing case, the method returns before touching any collection.
            if (e != null)
                e.Dirty = false;
            else
                return null;
            // The Dirty reset covers the same two-level graph as in GetAll, so an unedited result
            // produces no writes in Modify.
            foreach (var a in e.Parties)
            {
                a.Dirty = false;
                foreach (var aa in a.PartyAddresses)
                {
                    aa.Dirty = false;
                }
            }
            foreach (var a in e.Documents)
            {
                a.Dirty = false;
                foreach (var aa in a.DocumentImages)
                {
                    aa.Dirty = false;
                }
            }
            foreach (var a in e.Notes)
            {
                a.Dirty = false;
            }
            foreach (var a in e.Tasks)
            {
                a.Dirty = false;
            }
            foreach (var a in e.CaseFees)
            {
                a.Dirty = false;
                foreach (var aa in a.CaseFeeDisbursements)
                {
                    aa.Dirty = false;
                }
            }
            foreach (var a in e.CaseAuctionDates)
            {
                a.Dirty = false;
            }
            foreach (var a in e.CaseReceipts)
            {
                a.Dirty = false;
                foreach (var aa in a.CaseReceiptFees)
                {
                    aa.Dirty = false;
                }
            }
            foreach (var a in e.CaseCheckRequests)
            {
                a.Dirty = false;
                foreach (var aa in a.CaseCheckRequestFees)
                {
                    aa.Dirty = false;
                }
            }
            foreach (var a in e.Claims)
            {
                a.Dirty = false;
            }

            // Called last, after every Dirty flag in the graph is false; GetAll does not take this
            // step.
            e.UpdateDBCopy();
            // The returned case is the instance this context tracks.
            return e;
        }



        /// <summary>
        /// Runs ById inside a read-uncommitted transaction opened on the context. At that isolation
        /// level the read does not wait on other transactions' locks and can see their uncommitted
        /// rows. The result, including null for a missing Id, is whatever ById returns.
        /// </summary>
        public Case ByIdWithNoLock(long id)
        {
            // The isolation level is the System.Transactions one, passed to the context's own
            // transaction helper.
            var scope = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            // Declared outside the try so the result can be returned after the finally block.
            Case e = null;
            try
            {
                // Any exception from ById, including the include query itself, goes to the catch
                // below.
                e = ById(id);
            }
            catch (Exception)
            {
                // On failure the transaction is rolled back, and the bare throw rethrows the
                // exception with its original stack trace.
                _dbContext.RollBackTransaction(scope);
                throw;
            }
            finally
            {
                // Being in finally, this call runs after the try completes and also after the
                // catch has rolled back and rethrown.
                _dbContext.CommitTransaction(scope);
            }
            // Returns the loaded case, or null when ById found none.
            return e;
        }
    }
}
