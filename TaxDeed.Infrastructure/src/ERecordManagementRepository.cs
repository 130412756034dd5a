/*
 * Reads eRecord rows by their status column with raw SQL through the shared database context. One
 * query returns rows marked PENDING and the other returns rows marked SUBMITTED. Init only stores
 * a user id, and UnitofWork returns the context itself.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;  
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ERecordManagementRepository : IERecordManagementRepository
    {
        IDBContext _dbContext;
        long _loggedinUserId; 

        public ERecordManagementRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        #region IGenericRepository Implementation

        public IUnitofWork UnitofWork
        {
            get
            {
                return _dbContext;
            }
        }

        public void Init(long loggedinUserId)
        {
            this._loggedinUserId = loggedinUserId;
        }

        /// <summary>
        /// Selects every column of each row whose status equals 'PENDING'; an empty list, not null,
        /// comes back when none match.
        /// </summary>
        public List<ERecord>  GetDocumentsToSubmit()
        {
            string sqlQuery = @"
                            SELECT * 
                            FROM   erecord 
                            WHERE  status='PENDING'                        
                         ";
            var result = _dbContext.DataBase.SqlQuery<ERecord>(sqlQuery)
                    ;
            // ToList runs the query here, so the caller gets a filled list rather than a deferred
            // query.
            return result.ToList();  
        }

        /// <summary>
        /// Same shape as GetDocumentsToSubmit, but for rows whose status equals 'SUBMITTED'.
        /// </summary>
        public List<ERecord> GetDocumentsToReceive()
        {
            string sqlQuery = @"
                            SELECT * 
                            FROM   erecord 
                            WHERE  status='SUBMITTED'                        
                         ";
            var result = _dbContext.DataBase.SqlQuery<ERecord>(sqlQuery)
                    ;
            return result.ToList();
        }
        #endregion
    }
}
