/*
 * Looks up a single party record by its online auction number, using a parameterized raw SQL query
 * against the partylookup table through the shared context.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;




using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.DBContext;

namespace TaxDeed.Infrastructure.Repositories
{
    public class PartyManagementRepository : IPartyManagementRepository
    {
        private IDBContext _dbContext;
        private long _loggedinUserId;



        public PartyManagementRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }



        public IUnitofWork UnitofWork
        {
            get
            {
                return this._dbContext;
            }
        }


        /// <summary>
        /// Sets the current logged in user
        /// </summary>
        /// <param name="loggedinUserId"></param>
        public void Init(long loggedinUserId)
        {
            this._loggedinUserId = loggedinUserId;
        }
        #region GET



        public PartyLookup GetByAuctionId(string refnum)
        {
            // When refnum counts as empty, null is returned and no query is sent to the database.
            if (refnum.IsEmpty())
                return null;

            string sql = "select * from partylookup where OnLineAuctionNumber=@refnum";
            // The reference number goes in as a SqlParameter, not into the SQL text.
            // FirstOrDefault returns null when no row matches, and the first row when several
            // share the number.
            return _dbContext.DataBase.SqlQuery<PartyLookup>(sql, new SqlParameter("@refnum", refnum)).FirstOrDefault();
        }

        #endregion




    } // End of class
}
