/*
 * Looks up TaxCollector records through a raw parameterized query on TaxCollectorView, filtering
 * by either a tax certificate number or a tax collector number.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using System.Data.Entity;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.UnitofWork;
using System.Data.Entity.Core.Objects;

namespace TaxDeed.Infrastructure.Repositories
{
    public class TaxCollectorSystemRepository : ITaxCollectorSystemRepository
    {
        private IDBContext _dbContext;
        private long _loggedinUserId;

        public TaxCollectorSystemRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }

        #region ITaxCollectorSystemRepository Members

        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }
        #endregion

        /// <summary>
        /// Returns null, not an empty list, when IsEmpty holds for both numbers.
        /// </summary>
        public List<Domain.Entities.TaxCollector> GetTaxCollector(string certNumber, string taxCollectorNumber)
        {
            string select = "";
            SqlParameter parameter;
            if (certNumber.IsEmpty() && taxCollectorNumber.IsEmpty())
                return null;
            // The certificate number wins when both are given. For example, cert "C-100" with
            // collector "77" filters only on TaxCertificateNumber = "C-100".
            if (!certNumber.IsEmpty())
            {
                select = @"select * from TaxCollectorView" +
                                     " where [TaxCertificateNumber]=@number";
                parameter = new SqlParameter("@number", certNumber);
            }
            else
            {
                select = @"select * from TaxCollectorView" +
                           " where [TaxCollectorNumber]=@number";
                parameter = new SqlParameter("@number", taxCollectorNumber);

            }
            // The value is bound as @number rather than concatenated into the SQL, and the view's
            // columns are mapped by name onto TaxCollector.
            IEnumerable<Domain.Entities.TaxCollector> list =
                        this._dbContext.DataBase.SqlQuery<Domain.Entities.TaxCollector>(@select, parameter);
            return list.ToList();
        }
    }
}
