/*
 * Reads case summaries, audit rows and log rows with raw SQL, run through the shared context's
 * DataBase.SqlQuery, which maps each result row onto a typed entity. GetRecentCases turns a
 * comma-separated id list into a numeric IN filter and an ordering expression, so rows come back
 * in the order the ids were given. GetAuditsByTableNameAndIds joins one condition per table with
 * OR and binds each table name as a parameter. GetOverrides joins with AND whichever ids in a
 * filter are positive. GetMockCases builds a fixed in-memory list and never touches the database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;

namespace TaxDeed.Infrastructure.Repositories
{
    public class RecentCaseRepository : IRecentCaseRepository
    {
        #region Constructors and Dependencies
        /// <summary>
        /// The one context supplies the raw-SQL executor and, through UnitofWork, the object
        /// callers commit on.
        /// </summary>
        private IDBContext _dbContext;
        private long _loggedinUserId = 0;
        public RecentCaseRepository(IDBContext dbContext)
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
        #endregion


        #region Get Methods

        /// <summary>
        /// Returns up to ten case summaries for the ids in caselist, in input order; for "12, x, 7"
        /// only 12 and 7 are kept, and 12 comes first.
        /// </summary>
        public List<RecentCaseDetail> GetRecentCases(string caselist)
        {
            // Null, empty or whitespace-only input returns an empty list without a query.
            if ((caselist ?? "").Trim() == "")
                return new List<RecentCaseDetail>();
            List<string> cases_ids = new List<string>();
            // Each piece is trimmed and kept only if it parses as a long; re-rendering with
            // ToString means only the parsed number reaches the SQL text, so " 0042" becomes "42".
            foreach (string part in caselist.Split(','))
            {
                long caseId;
                if (long.TryParse((part ?? "").Trim(), out caseId))
                    cases_ids.Add(caseId.ToString());
            }
            // With no parsable id the method returns empty rather than sending "IN()", which SQL
            // Server rejects.
            if (cases_ids.Count == 0)
                return new List<RecentCaseDetail>();
            // Applicant is one party of type 'applicant' (TOP 1 with no ORDER BY). PropertyOwners
            // concatenates all owner names as ", A, B" via FOR XML PATH, and STUFF deletes only
            // its first character. The left join keeps cases with no status, which then show ''.
            string sql = @"
                           select Top 10 
                           ISNULL(c.Id,0) as CaseId,
                           CONVERT(VARCHAR,ISNULL(c.casenumber,'')) as CaseNumber,
                           ISNULL(c.TaxCertificateNumber,'') as CertificateNumber,   
                           ISNULL(c.ParcelId,'') as ParcelID,
                           ISNULL(c.BaseBid,0) as Basebid,
                           ISNULL(c.HighBid,0) as HighBid,
                           ISNULL(c.Surplus,0) as Surplus,
                           c.SaleDate as SaleDate,
                           ISNULL(s.Description,'') as [Status],
   
                           ISNULL((select top 1 p.PartyName 
                            from Party p 
                             inner join PartyType pt on p.PartyTypeId=pt.Id and pt.ProgramControl='applicant'
                            where p.CaseId = c.Id),'') as Applicant, 
   
                           ISNULL(STUFF((
                                  select ', ' +  p.PartyName 
                                  from         Party     p 
                                    inner join PartyType pt on p.PartyTypeId=pt.Id and pt.ProgramControl='owner'
                                  where p.CaseId = c.Id
                                  FOR XML PATH('')
                                  ),1,1,''),'') as PropertyOwners
        
        
                        from              [Case]   c
                          left outer join [Status] s on c.StatusId=s.Id
                            
                        where c.Id In(" + string.Join(",", cases_ids) + ")";
            // Builds nested CASE expressions that give each id its position in the input; for ids
            // 12 and 7 this yields "Case When c.Id=12 then 1 else Case When c.Id=7 then 2" plus
            // one "end" per CASE from orderByEnd.
            string orderBy = " order by ";
            string orderByEnd = "";
            int i = 0;
            foreach (string case_id in cases_ids)
            {
                if ((case_id ?? "").Trim() != "")
                {
                    i++;
                    // From the second id on, each new CASE sits in the previous one's else branch.
                    // For a repeated id the first branch matches first, so its earlier position is
                    // the one used.
                    if (i > 1)
                        orderBy += @" else
 ";
                    orderBy += @" Case When c.Id=" + case_id + @" then " + i;
                    orderByEnd += @" end ";


                }
            }
            // The ordering follows the WHERE clause, so TOP 10 keeps the first ten ids in input
            // order.
            sql += @"
" + orderBy + @"
" + orderByEnd;
            // Columns bind to RecentCaseDetail properties by their aliases, so renaming an alias
            // breaks that mapping; ToList runs the query.
            IEnumerable<RecentCaseDetail> recentCases = _dbContext.DataBase.SqlQuery<RecentCaseDetail>(sql);
            return recentCases.ToList<RecentCaseDetail>();
        }

        /// <summary>
        /// Returns ten fixed sample records built in memory, some repeated, all with the same
        /// CaseId; nothing is read from the database.
        /// </summary>
        public List<RecentCaseDetail> GetMockCases()
        {
            List<RecentCaseDetail> recentCases = new List<RecentCaseDetail>();
            RecentCaseDetail item = new RecentCaseDetail();
            item.CaseId = 1000765;
            item.Applicant = "NORTHWIND HOLDINGS CO";
            item.CaseNumber = "03781";
            item.CertificateNumber = "09695";
            item.ParcelID = @"04-29-16-51822-001-0110";
            item.SaleDate = new DateTime(2013, 9, 13);
            item.Status = @"NEW";
            item.BaseBid = 3717.28M;
            item.HighBid = 0.00M;
            item.Surplus = 0.00M;
            item.PropertyOwners = "ALAN PAUL REED (TH)";
            recentCases.Add(item);

            item = new RecentCaseDetail();
            item.CaseId = 1000765;
            item.Applicant = "JOHN Q. SAMPLE";
            item.CaseNumber = "03785";
            item.CertificateNumber = "19488";
            item.ParcelID = @"01-31-16-50274-003-0070";
            item.SaleDate = new DateTime(2013, 9, 20);
            item.Status = @"REDEEMED";
            item.BaseBid = 4523.00M;
            item.HighBid = 0.00M;
            item.Surplus = 0.00M;
            // Here the two owner names are joined by the line break inside the verbatim string,
            // not by the ", " that the SQL query produces.
            item.PropertyOwners = "PETER EXAMPLE (TH)" + @"
" + "MARY EXAMPLE (TH)";
            recentCases.Add(item);


            item = new RecentCaseDetail();
            item.CaseId = 1000765;
            item.Applicant = "GLOBEX CAPITAL CORP";
            item.CaseNumber = "03793";
            item.CertificateNumber = "16340";
            item.ParcelID = @"19/31/17/62514/000/0210";
            item.SaleDate = new DateTime(2013, 10, 4);
            item.Status = @"SALE";
            item.BaseBid = 2754.10M;
            item.HighBid = 0.00M;
            item.Surplus = 0.00M;
            item.PropertyOwners = "WALTER K MORGAN (TH)";
            recentCases.Add(item);


            item = new RecentCaseDetail();
            item.CaseId = 1000765;
            item.Applicant = "NORTHWIND HOLDINGS CO";
            item.CaseNumber = "03781";
            item.CertificateNumber = "09695";
            item.ParcelID = @"04-29-16-51822-001-0110";
            item.SaleDate = new DateTime(2013, 9, 13);
            item.Status = @"SALE";
            item.BaseBid = 3717.28M;
            item.HighBid = 0.00M;
            item.Surplus = 0.00M;
            item.PropertyOwners = "ALAN PAUL REED (TH)";
            recentCases.Add(item);

            item = new RecentCaseDetail();
            item.CaseId = 1000765;
            item.Applicant = "JOHN Q. SAMPLE";
            item.CaseNumber = "03785";
            item.CertificateNumber = "19488";
            item.ParcelID = @"01-31-16-50274-003-0070";
            item.SaleDate = new DateTime(2013, 9, 20);
            item.Status = @"REDEEMED";
            item.BaseBid = 4523.00M;
            item.HighBid = 0.00M;
            item.Surplus = 0.00M;
            item.PropertyOwners = "PETER EXAMPLE (TH)" + @"
" + "MARY EXAMPLE (TH)";
            recentCases.Add(item);


            item = new RecentCaseDetail();
            item.CaseId = 1000765;
            item.Applicant = "GLOBEX CAPITAL CORP";
            item.CaseNumber = "03793";
            item.CertificateNumber = "16340";
            item.ParcelID = @"19/31/17/62514/000/0210";
            item.SaleDate = new DateTime(2013, 10, 4);
            item.Status = @"SALE";
            item.BaseBid = 2754.10M;
            item.HighBid = 0.00M;
            item.Surplus = 0.00M;
            item.PropertyOwners = "WALTER K MORGAN (TH)";
            recentCases.Add(item);



            item = new RecentCaseDetail();
            item.CaseId = 1000765;
            item.Applicant = "NORTHWIND HOLDINGS CO";
            item.CaseNumber = "03781";
            item.CertificateNumber = "09695";
            item.ParcelID = @"04-29-16-51822-001-0110";
            item.SaleDate = new DateTime(2013, 9, 13);
            item.Status = @"NEW";
            item.BaseBid = 3717.28M;
            item.HighBid = 0.00M;
            item.Surplus = 0.00M;
            item.PropertyOwners = "ALAN PAUL REED (TH)";
            recentCases.Add(item);

            item = new RecentCaseDetail();
            item.CaseId = 1000765;
            item.Applicant = "JOHN Q. SAMPLE";
            item.CaseNumber = "03785";
            item.CertificateNumber = "19488";
            item.ParcelID = @"01-31-16-50274-003-0070";
            item.SaleDate = new DateTime(2013, 9, 20);
            item.Status = @"REDEEMED";
            item.BaseBid = 4523.00M;
            item.HighBid = 0.00M;
            item.Surplus = 0.00M;
            item.PropertyOwners = "PETER EXAMPLE (TH)" + @"
" + "MARY EXAMPLE (TH)";
            recentCases.Add(item);


            item = new RecentCaseDetail();
            item.CaseId = 1000765;
            item.Applicant = "GLOBEX CAPITAL CORP";
            item.CaseNumber = "03793";
            item.CertificateNumber = "16340";
            item.ParcelID = @"19/31/17/62514/000/0210";
            item.SaleDate = new DateTime(2013, 10, 4);
            item.Status = @"NEW";
            item.BaseBid = 2754.10M;
            item.HighBid = 0.00M;
            item.Surplus = 0.00M;
            item.PropertyOwners = "WALTER K MORGAN (TH)";
            recentCases.Add(item);


            item = new RecentCaseDetail();
            item.CaseId = 1000765;
            item.Applicant = "NORTHWIND HOLDINGS CO";
            item.CaseNumber = "03781";
            item.CertificateNumber = "09695";
            item.ParcelID = @"04-29-16-51822-001-0110";
            item.SaleDate = new DateTime(2013, 9, 13);
            item.Status = @"SALE";
            item.BaseBid = 3717.28M;
            item.HighBid = 0.00M;
            item.Surplus = 0.00M;
            item.PropertyOwners = "ALAN PAUL REED (TH)";
            recentCases.Add(item);



            return recentCases;
        }
        public List<Audit> GetAuditsByTableNameAndIds(Dictionary<string, List<long>> tables)
        {
            // NOLOCK reads without shared locks, so uncommitted audit rows can appear.
            string sql = "select * from Audit with (nolock) where ";
            string filter = "";
            List<object> parameters = new List<object>();
            foreach (KeyValuePair<string, List<long>> table in tables)
            {
                string[] idStrings = table.Value.ToArray().Select(t => t.ToString()).ToArray();
                if (idStrings != null && idStrings.Length > 0)
                {
                    if (!(filter ?? "").IsEmpty())
                    {
                        filter += " OR ";
                    }
                    // The suffix is the count of parameters added so far, which gives each table a
                    // unique name.
                    string paramName = "@tableName" + parameters.Count;
                    // Ids go in as the text of long values; only the table name is bound as a
                    // parameter.
                    filter += string.Format(" (tablename={0} and TableId in ({1}))", paramName, string.Join(",", idStrings));
                    parameters.Add(new SqlParameter(paramName, (object)table.Key ?? DBNull.Value));
                }
            }
            sql += "(" + filter + ")";
            IEnumerable<Audit> audits = _dbContext.DataBase.SqlQuery<Audit>(sql, parameters.ToArray());

            return audits.ToList<Audit>();
        }

        /// <summary>
        /// Returns log rows that match every positive id in the filter; CaseId 5 and ReceiptId 9
        /// give "CaseId = 5 AND ReceiptId = 9". Zero or negative ids are left out, and if all are,
        /// the statement ends at "where " and fails.
        /// </summary>
        public List<LogInfo> GetOverrides(LoginfoFilter filter)
        {
            // NOLOCK here too, so rows from uncommitted work can be read.
            string sql = "select * from Loginfo with (nolock) where ";

            string sqlfilter = "";

            if (filter.CaseId > 0)
            {
                if (!sqlfilter.IsEmpty())
                    sqlfilter += " AND ";
                sqlfilter += " CaseId = " + filter.CaseId.ToString();
            }
            if (filter.DocumentId > 0)
            {
                if (!sqlfilter.IsEmpty())
                    sqlfilter += " AND ";
                sqlfilter += " DocumentId = " + filter.DocumentId.ToString();
            }
            if (filter.ReceiptId > 0)
            {
                if (!sqlfilter.IsEmpty())
                    sqlfilter += " AND ";
                sqlfilter += " ReceiptId = " + filter.ReceiptId.ToString();
            }
            if (filter.CheckRequestId > 0)
            {
                if (!sqlfilter.IsEmpty())
                    sqlfilter += " AND ";
                sqlfilter += " CheckRequestId = " + filter.CheckRequestId.ToString();
            }

            sql += sqlfilter;
            IEnumerable<LogInfo> loginfos = _dbContext.DataBase.SqlQuery<LogInfo>(sql);

            return loginfos.ToList<LogInfo>();
        }

        #endregion

    }
}
