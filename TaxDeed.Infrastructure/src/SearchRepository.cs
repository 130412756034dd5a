/*
 * Builds raw T-SQL strings for zip-code, case and task searches, runs them through the context's
 * DataBase.SqlQuery, and turns each result into a list. GetSearchResults assembles its statement
 * from pieces in a fixed order: a fixed select list, three aggregated text columns (notes, tasks,
 * claims), a from clause, a filter fragment chosen by search type, and an order by.
 * GetTaskSearchResults follows the same pattern, with one fixed statement wrapped around a where
 * clause it generates. Filter values are concatenated straight into the SQL text, and single
 * quotes in free-text values are doubled. The injected IDBContext also serves as the unit of work
 * exposed to callers.
 */
using System.Data.Entity;     //needed to extend IQueryable
using System.Collections.Generic;

using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.DBContext;
using System.Linq;
using System.Data.Entity.Validation;

namespace TaxDeed.Infrastructure.Repositories
{
    /// <summary>
    /// Implements ISearchRepository on top of an IDBContext. Every method issues raw SQL rather
    /// than LINQ, so the column aliases in the SQL must match the property names of the result
    /// types.
    /// </summary>
    public class SearchRepository : ISearchRepository
    {
        /// <summary>
        /// Context supplied at construction. It runs the raw queries through DataBase and is also
        /// handed to callers as their unit of work through UnitofWork.
        /// </summary>
        private IDBContext _dbContext;
        private long _loggedinUserId;


        /// <summary>
        /// Only stores the context; no query runs until a search method is called.
        /// </summary>
        public SearchRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Returns the context object itself, which compiles only because IDBContext is an
        /// IUnitofWork. Callers therefore save changes through the same context instance these
        /// searches read from.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }


        /// <summary>
        /// Returns every zipcode row whose State is 'FL'. The ZipCode column is aliased to ZipCode1
        /// because SqlQuery matches result columns to properties by name.
        /// </summary>
        public List<ZipCode> GetFLZipCodes()
        {
            string query = "select  Id, ZipCode as ZipCode1, City, State, County, CreateByUserId, CreateDate, ModifyByUserId, ModifyDate from zipcode where State='FL'";


            // SqlQuery is deferred; the ToList below runs it, so the query executes before the
            // method returns and any SQL error surfaces here.
            IEnumerable<ZipCode> spResults = _dbContext.DataBase.SqlQuery<ZipCode>(query);
            return spResults.ToList();
        }

        /// <summary>
        /// Exact match on the zipcode column. Single quotes in the argument are doubled so the
        /// value stays inside the SQL string literal, e.g. 12'3 becomes '12''3'. A null argument
        /// throws NullReferenceException at Replace before any query runs.
        /// </summary>
        public List<ZipCode> GetZipCodes(string zipcode)
        {
            string query = "select  Id, ZipCode as ZipCode1, City, State, County, CreateByUserId, CreateDate, ModifyByUserId, ModifyDate from zipcode where zipcode='" + zipcode.Replace("'", "''") + "'";


            IEnumerable<ZipCode> spResults = _dbContext.DataBase.SqlQuery<ZipCode>(query);
            return spResults.ToList();
        }

        /// <summary>
        /// Builds one SQL statement for searchFilter.SearchType and returns at most MaxRecords
        /// rows. The final text is select list + conds + tasks + claims + fromJoins + where + order
        /// by. Each switch case may replace where, orderby and one of the aggregated-column
        /// strings, and it must leave each of those strings as complete SQL before the final
        /// concatenation.
        /// </summary>
        public List<SearchResult> GetSearchResults(SearchFilter searchFilter)
        {

            //start with the select----------------------
            //as happens in most of these searches, using sql concat triggers the
            //entity framework to not return the fields that it does know about, which are the datetime fields.
            //it was returning min datetime (1/1/1) and yet the field in the 
            //db is null with no default value---hence, sql is returning null.
            //putting the entities in seems to work fine---yes, do we want createdate? no, but ef doesnt know where the field came from. 
            string query = @"
                           select Top " + searchFilter.MaxRecords + " '" + searchFilter.SearchType.ToString() + @"' as SearchType, 
                           " + (searchFilter.WebSearch ? 1 : 0) + @" as Websearch,
                           ISNULL(c.Id,0) as CaseId,
                           CONVERT(VARCHAR,ISNULL(c.casenumber,'')) as CaseNumber,
                           ISNULL(c.TaxCertificateNumber,'') as CertificateNumber,   
                           ISNULL(c.TaxCollectorNumber,'') as TaxCollectorNumber,   
                           ISNULL(c.ParcelId,'') as ParcelID,
                           ISNULL(c.BaseBid,0) as Basebid,
                           ISNULL(c.OpeningBid,0) as OpeningBid,
                           ISNULL(c.BidCredit,0) as BidCredit,
                           ISNULL(c.HighBid,0) as HighBid,
                           ISNULL(c.Surplus,0) as LedgerSurplus,
                           ISNULL(c.CountyHeld,0) as CountyHeld,

                           ISNULL(c.SurplusFundsToDisburse,0) as SurplusFundsToDisburse,
                           ISNULL(c.SurplusFees,0) as SurplusFees,
                           ISNULL(c.SurplusRemaining,0) as SurplusRemaining,
                           ISNULL(c.SurplusDisbursed,0) as SurplusDisbursed,
                           
                           c.CreateDate as CreateDate, 
                           c.SaleDate as SaleDate,
                           ISNULL(s.Description,'') as [Status],
                           isnull(s.programcontrol,'') as [StatusProgramControl],
                           c.CreateDate,
                           c.PropertyAddress1,
   
                           ISNULL((select top 1 p.PartyName 
                            from Party p (nolock)
                             inner join PartyType pt (nolock) on p.PartyTypeId=pt.Id and pt.ProgramControl='applicant'
                            where p.CaseId = c.Id),'') as Applicant, 
   
                           ISNULL(STUFF((
                                  select '~~' +  p.PartyName 
                                  from         Party     p (nolock)
                                    inner join PartyType pt on p.PartyTypeId=pt.Id and pt.ProgramControl='owner'
                                  where p.CaseId = c.Id
                                  FOR XML PATH('')
                                  ),1,1,''),'') as PropertyOwners
                        ";

            // Claim and task searches inner join one row per claim or task, so a case with several
            // matches would repeat; DISTINCT collapses identical rows. The Replace only takes
            // effect while the select list starts with exactly 'select Top'.
            if (searchFilter.SearchType == SearchTypeEnum.ClaimSearch || searchFilter.SearchType == SearchTypeEnum.Tasks)
            {
                query = query.Replace("select Top", "select Distinct Top");
            }

            //---from table/joins---------------------
            string fromJoins = @"

                        from              [Case]   c (nolock)
                          left outer join [Status] s (nolock) on c.StatusId=s.Id 

                        ";



            //---wheres and orders depending on the type of search---
            string where = "";
            // The where fragment is appended directly after fromJoins, so it can hold join clauses
            // as well as a where clause; the party, task, note and claim searches put their joins
            // here.
            string orderby = "";

            // Default Notes column, holding every note on the case as '~~' + description + ' ' +
            // memo. FOR XML PATH('') concatenates the rows and STUFF(...,1,1,'') drops the first
            // character, so notes A and B give '~A~~B' and a case with no notes gives ''. The
            // string starts with a comma because it follows the PropertyOwners column.
            string conds = "  ,ISNULL(STUFF((\r\n" +
                           "                                  select '~~' + n.Description + ' ' + isnull(n.memo,'')\r\n" +
                           "                                  from Note n (nolock)\r\n" +
                           "                                  where n.CaseId = c.Id\r\n" +
                           "                                  FOR XML PATH('')\r\n" +
                           "                                  ), 1, 1, ''),'') as Notes ";

            // Default Tasks column, limited to tasks not completed, where a null completed flag
            // counts as not completed. isnull(TaskDate,'') turns a null date into 1900-01-01,
            // style 101 renders it as mm/dd/yyyy, and the replace blanks that value, so undated
            // tasks show no date.
            string tasks = "  ,ISNULL(STUFF((\r\n" +
                           "                                  select '~~' +  t.Description + ' ' + isnull(t.memo,'') + ' ' + replace(CONVERT(varchar, isnull(t.TaskDate,''), 101),'01/01/1900','')\r\n" +
                           "                                  from         [Task]     t (nolock)\r\n" +
                           "                                  where t.CaseId = c.Id\r\n" +
                           "                                    AND isnull(t.completed,0)=0\r\n" +
                           "                                  FOR XML PATH('')\r\n" +
                           "                                  ),1,1,''),'') as Tasks ";

            // Default Claims column: one '~~party $amount status' entry per claim on the case,
            // with the amount formatted by convert style 1 and the party and status taken through
            // left joins.
            string claims = "  ,ISNULL(STUFF((\r\n" +
                           "                                  select '~~' + p.partyname + ' $' +  convert(varchar(30), cl.amount, 1 ) + ' ' + cs.Description\r\n" +
                           "                                  from Claim cl (nolock)\r\n" +
                           "                                    left outer join party p (nolock) on p.id=cl.partyid\r\n" +
                           "\t\t\t\t\t\t\t\t\tleft outer join ClaimStatus cs (nolock) on cs.id=cl.claimstatusid\r\n" +
                           "                                  where cl.CaseId = c.Id                                   \r\n" +
                           "                                  FOR XML PATH('')\r\n" +
                           "                                  ), 1, 1, ''),'') as Claims ";
            // Each case sets the filter fragment and ordering for one search type. Free-text
            // values are trimmed, their single quotes doubled, and they are wrapped in '%...%' so
            // they match anywhere in the column. Date bounds are sent as 'MM/dd/yyyy 00:00:00' and
            // 'MM/dd/yyyy 23:59:59', so the whole end day is included, and a bound equal to
            // DateTime.MinValue counts as unset and is skipped except where noted.
            switch (searchFilter.SearchType)
            {
                case SearchTypeEnum.TaxCertificateNumber:
                    where = " where c.TaxCertificateNumber like '%" + searchFilter.CertificateNumber.NullSafeTrim().Replace("'", "''") + "%'";
                    orderby = " Order By c.TaxCertificateNumber";
                    break;
                case SearchTypeEnum.TaxCollectorNumber:
                    where = " where c.TaxCollectorNumber like '%" + searchFilter.TaxCollectorNumber.NullSafeTrim().Replace("'", "''") + "%'";
                    orderby = " Order By c.TaxCollectorNumber";
                    break;
                case SearchTypeEnum.ParcelID:
                    where = " where c.ParcelId like '%" + searchFilter.ParcelID.NullSafeTrim().Replace("'", "''") + "%'";
                    orderby = " Order By c.ParcelId";
                    break;
                case SearchTypeEnum.CaseNumber:
                    where = " where c.casenumber like '%" + searchFilter.CaseNumber.NullSafeTrim().Replace("'", "''") + "%'";
                    orderby = " Order By isnull(c.Id,0)";
                    break;
                case SearchTypeEnum.PropertyAddress:
                    where = " where c.PropertyAddress1 like '%" + searchFilter.PropertyAddress.NullSafeTrim().Replace("'", "''") + "%'";
                    orderby = " Order By c.PropertyAddress1";
                    break;
                // The applicant search emits joins with no where keyword. The date conditions
                // begin with ' AND ', so they extend the ON clause of the PartyType join and act
                // as part of that join's condition.
                case SearchTypeEnum.ApplicantName:
                    where = "  left outer join Party      p  on c.Id = p.CaseId and p.PartyName like '%" + searchFilter.Applicant.NullSafeTrim().Replace("'", "''") + "%'";
                    where += " inner join PartyType  pt on p.PartyTypeId=pt.Id and pt.ProgramControl='applicant'";

                    if (searchFilter.StartDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00'";
                    }
                    if (searchFilter.EndDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                    }
                    // Rows are ordered by the joined party name, and with no DISTINCT a case with
                    // several matching applicant rows appears once for each of them.
                    orderby = " Order By p.PartyName";
                    break;


                // Same shape as the applicant search, limited to parties whose type has
                // ProgramControl 'owner'.
                case SearchTypeEnum.OwnerName:
                    where = "  left outer join Party      p  on c.Id = p.CaseId and p.PartyName like '%" + searchFilter.Owner.NullSafeTrim().Replace("'", "''") + "%'";
                    where += " inner join PartyType  pt on p.PartyTypeId=pt.Id and pt.ProgramControl='owner'";

                    if (searchFilter.StartDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00'";
                    }
                    if (searchFilter.EndDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                    }
                    orderby = " Order By p.PartyName";
                    break;
                // Matches a party of any type on the case, and the date bounds again extend this
                // join's ON clause.
                case SearchTypeEnum.PartyName:
                    where = "  inner join Party      p  on c.Id = p.CaseId and p.PartyName like '%" + searchFilter.AnyParty.NullSafeTrim().Replace("'", "''") + "%'";

                    if (searchFilter.StartDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00'";
                    }
                    if (searchFilter.EndDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                    }
                    orderby = " Order By p.PartyName";
                    break;
                // StatusID is concatenated as it is, and this search applies no date bounds.
                case SearchTypeEnum.Status:
                    where = " where c.StatusId = " + searchFilter.StatusID;
                    orderby = " Order By c.SaleDate";
                    break;
                // Selects cases that have at least one posted receipt of type 'ownerredeemed' and
                // no posted receipt of type 'ApplicantBill'. The inner [case] c aliases are scoped
                // to their own subqueries and do not clash with the outer c.
                case SearchTypeEnum.OwnerRedeemedAndApplicantNotBillyetX:
                    where = " where\r\n" +
                            "                                 c.id in (select c.id from  [case] c\r\n" +
                            "\t\t\t\t\t                                 inner join CaseReceipt cr on cr.CaseId = c.Id\r\n" +
                            "\t\t\t\t\t                                 inner join Receipt r      on r.Id = cr.ReceiptId and r.Status='posted'\r\n" +
                            "\t\t\t\t\t                                 inner join ReceiptType rt on r.ReceiptTypeId = rt.Id and rt.ProgramControl='ownerredeemed')\r\n" +
                            "                                and \r\n" +
                            "                                 c.id not in (select c.id from  [case] c\r\n" +
                            "\t\t\t\t\t                                 inner join CaseReceipt cr on cr.CaseId = c.Id\r\n" +
                            "\t\t\t\t\t                                 inner join Receipt r      on r.Id = cr.ReceiptId and r.Status='posted'\r\n" +
                            "\t\t\t\t\t                                 inner join ReceiptType rt on r.ReceiptTypeId = rt.Id and rt.ProgramControl='ApplicantBill')";

                    
                    orderby = " Order By c.SaleDate";
                    break;

                // Settings choose between two surplus rules. When ShowSurplusFields is on and the
                // old search is not requested, cases with nonzero SurplusRemaining qualify;
                // otherwise cases need nonzero Surplus and status 'sold'. In either branch
                // ShowInSurplusVisible can limit results to cases flagged showinsurpluslist=1, and
                // the optional SaleDate bounds then apply to both.
                case SearchTypeEnum.Surplus:
                    if (searchFilter.Settings.ShowSurplusFields && !searchFilter.Settings.ShowSurplusFieldsUseOldSurplusSearch)
                    {
                        where = " where isnull(c.SurplusRemaining,0)<>0  ";
                        if (searchFilter.Settings.ShowInSurplusVisible)
                        {
                            where += " and isnull(c.showinsurpluslist,0)=1 ";
                        }
                    }
                    else
                    {
                        where = " where isnull(c.Surplus,0)<>0 and s.programcontrol='sold' ";
                        if (searchFilter.Settings.ShowInSurplusVisible)
                        {
                            where += " and isnull(c.showinsurpluslist,0)=1 ";
                        }
                    }


                    //surplusfrom options works for either surplus settings----------------
                    if (searchFilter.StartDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00'";
                    }
                    if (searchFilter.EndDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                    }

                    orderby = " Order By c.SaleDate";
                    break;

                // Returns cases with nonzero ledger Surplus in the optional date range, excluding
                // status 'escrowdeposit', and 'misc' as well unless MiscCaseUpdatesLedgerBalance
                // is set. Because s comes from a left join, a case with no status row has a null
                // programcontrol, the <> test is not true, and the case is excluded.
                case SearchTypeEnum.CountyHoldingSurplus:

                    where = " where isnull(c.Surplus,0)<>0  ";


                    //surplusfrom options works for either surplus settings----------------
                    if (searchFilter.StartDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00'";
                    }
                    if (searchFilter.EndDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                    }

                    where += " AND s.programcontrol<>'escrowdeposit'";
                    if (!searchFilter.Settings.MiscCaseUpdatesLedgerBalance)
                    {
                        where += " AND s.programcontrol<>'misc'";
                    }

                    orderby = " Order By c.SaleDate";
                    break;

                // Returns cases without a sale date, ordered by creation date. The status
                // exclusions match the ones above, so cases with no status row are left out here
                // too.
                case SearchTypeEnum.NoSaleDate:

                    where += " where c.SaleDate is null";
                    where += " AND s.programcontrol<>'escrowdeposit'";
                    where += " AND s.programcontrol<>'misc'";

                    orderby = " Order By c.CreateDate";
                    break;
                // Both date bounds are always applied here, with no MinValue check. When both an
                // auction and a sheriff are given, the party join is emitted ahead of the where
                // keyword, so only cases with a party tied to that sheriff remain; a positive
                // StatusID narrows the results further.
                case SearchTypeEnum.Auction:
                    //for this search, its saledate always, status sometimes
                    if (searchFilter.AuctionID > 0 && searchFilter.SheriffID > 0)
                    {
                        where += "   inner join Party      p  on c.Id = p.CaseId and p.SheriffId =" + searchFilter.SheriffID;
                    }

                    where = where + " where c.SaleDate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00' AND c.SaleDate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                    orderby = " Order By c.SaleDate";

                    if (searchFilter.StatusID > 0)
                    {
                        where += " AND c.StatusId = " + searchFilter.StatusID;
                    }
                    break;


                // Unlike the Auction search, the status test always applies and the SaleDate
                // bounds are optional.
                case SearchTypeEnum.PostSale:
                    where = " where c.StatusId = " + searchFilter.StatusID;
                    if (searchFilter.StartDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00'";
                    }
                    if (searchFilter.EndDate != System.DateTime.MinValue)
                    {
                        where = where + " AND c.SaleDate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                    }


                    orderby = " Order By isnull(c.Id,0)";

                    break;

                // The task search rebuilds the Tasks column as an open subquery so that each
                // condition can be added both to it and to the outer where. Keeping the two in
                // step means the column lists only the tasks that made the case match. The
                // not-completed test from the default column is dropped here, and completion is
                // governed by CompletedType instead.
                case SearchTypeEnum.Tasks:

                    //overwrite the tasks output because this is task search and we are outputting the tasks--
                    tasks = "  ,ISNULL(STUFF((\r\n" +
                            "                                  select '~~' +  t.Description + ' ' + isnull(t.memo,'') + ' ' + replace(CONVERT(varchar, isnull(t.TaskDate,''), 101),'01/01/1900','')\r\n" +
                            "                                  from         [Task]     t\r\n" +
                            "                                  where t.CaseId = c.Id ";

                    //tasks always filter---------------
                    where += " inner join Task  t (nolock) on c.id = t.caseid";

                    // A TaskTypeID of -8675309 skips the type filter; 'where 1=1' still opens a
                    // where clause so every later condition can begin with ' AND '.
                    if (searchFilter.TaskTypeID == -8675309)
                    {
                        where += " where 1=1 ";
                    }
                    else
                    {
                        where = where + " where t.tasktypeid = " + searchFilter.TaskTypeID;
                        tasks = tasks + " and t.tasktypeid = " + searchFilter.TaskTypeID + " ";
                    }

                    // The date bounds here apply to TaskDate, not SaleDate, in both the outer
                    // filter and the Tasks column.
                    if (searchFilter.StartDate != System.DateTime.MinValue)
                    {
                        where = where + " AND t.taskdate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00'";
                        tasks = tasks + " AND t.taskdate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00' ";
                    }
                    if (searchFilter.EndDate != System.DateTime.MinValue)
                    {
                        where = where + " AND t.taskdate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                        tasks = tasks + " AND t.taskdate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59' ";
                    }

                    // ExcludeCompleted treats a null completed flag as not completed,
                    // OnlyCompleted requires completed=1, and any other value adds no condition.
                    switch (searchFilter.CompletedType)
                    {
                        case SearchCompletedType.ExcludeCompleted:
                            where += " AND isnull(t.completed,0)=0 ";
                            tasks += " AND isnull(t.completed,0)=0 ";
                            break;
                        case SearchCompletedType.OnlyCompleted:
                            where += " AND t.completed=1 ";
                            tasks += " AND t.completed=1 ";
                            break;
                        default:    //include all
                            break;
                    }

                    // Closes the subquery opened above. This must come after every condition is
                    // appended, or those conditions would fall outside the aggregate.
                    tasks += " FOR XML PATH('')\r\n" +
                            "                                  ),1,1,''),'') as Tasks ";


                    orderby = " Order By isnull(c.Id,0)";

                    break;

                // The note search mirrors the task search: the Notes column is reopened, filtered
                // by the same note type and NoteDate bounds as the outer where, and then closed.
                case SearchTypeEnum.NoteSearch:
                    conds = "  ,ISNULL(STUFF((\r\n" +
                           "                                  select '~~' + n.Description + ' ' + isnull(n.memo,'')\r\n" +
                           "                                  from Note n\r\n" +
                           "                                  where n.CaseId = c.Id\r\n" +
                           "                                  ";

                    //cond always filter---------------
                    where += " inner join Note n (nolock) on c.id = n.caseid";

                    // Follows the same rule as the task search: -8675309 skips the note-type
                    // filter but still opens a where clause.
                    if (searchFilter.NoteTypeID == -8675309)
                    {
                        where += " where 1=1 ";
                    }
                    else
                    {
                        where = where + " where n.notetypeid = " + searchFilter.NoteTypeID;
                        conds = conds + " and n.notetypeid = " + searchFilter.NoteTypeID + " ";
                    }

                    if (searchFilter.StartDate != System.DateTime.MinValue)
                    {
                        where = where + " AND n.notedate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00'";
                        conds = conds + " AND n.notedate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00' ";
                    }
                    if (searchFilter.EndDate != System.DateTime.MinValue)
                    {
                        where = where + " AND n.notedate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                        conds = conds + " AND n.notedate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59' ";
                    }

                    // Closes the Notes subquery, and it has to follow the conditions appended
                    // above.
                    conds += "   \r\n" +
                           "                                  FOR XML PATH('')\r\n" +
                           "                                  ), 1, 1, ''),'') as Notes ";


                    orderby = " Order By isnull(c.Id,0)";

                    break;

                // The claim search reopens the Claims column and filters it in step with the outer
                // where by claim status and ReceivedDate. DISTINCT was added earlier because the
                // Claim join repeats cases.
                case SearchTypeEnum.ClaimSearch:
                    claims = "  ,ISNULL(STUFF((\r\n" +
                           "                                  select '~~' + p.partyname + ' $' +  convert(varchar(30), cl.amount, 1 ) + ' ' + cs.Description\r\n" +
                           "                                  from Claim cl (nolock)\r\n" +
                           "                                    left outer join party p (nolock) on p.id=cl.partyid\r\n" +
                           "\t\t\t\t\t\t\t\t\tleft outer join ClaimStatus cs (nolock) on cs.id=cl.claimstatusid\r\n" +
                           "                                  where cl.CaseId = c.Id                                   \r\n" +
                           "                                 \r\n" +
                           "                                  ";

                    //claims always filter---------------
                    where += " inner join Claim cl (nolock) on c.id = cl.caseid";

                    // -8675309 skips the claim-status filter, again leaving 'where 1=1' for the
                    // later ' AND ' conditions.
                    if (searchFilter.ClaimStatusID == -8675309)
                    {
                        where += " where 1=1 ";
                    }
                    else
                    {
                        where = where + " where cl.claimstatusid = " + searchFilter.ClaimStatusID;
                        claims = claims + " and cl.claimstatusid = " + searchFilter.ClaimStatusID + " ";
                    }

                    if (searchFilter.StartDate != System.DateTime.MinValue)
                    {
                        where = where + " AND cl.ReceivedDate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00'";
                        claims = claims + " AND cl.ReceivedDate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00' ";
                    }
                    if (searchFilter.EndDate != System.DateTime.MinValue)
                    {
                        where = where + " AND cl.ReceivedDate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                        claims = claims + " AND cl.ReceivedDate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59' ";
                    }

                    // Closes the Claims subquery after all its conditions are in place.
                    claims += "   \r\n" +
                           "                                  FOR XML PATH('')\r\n" +
                           "                                  ), 1, 1, ''),'') as Claims ";


                    orderby = " Order By isnull(c.Id,0)";

                    break;

                // Filters on CreateDate rather than SaleDate and always applies both bounds, while
                // ordering by SaleDate.
                case SearchTypeEnum.MOBPropertyAddress:
                    where = " where c.createdate >= '" + searchFilter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00' AND c.createdate <= '" + searchFilter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
                    orderby = " Order By c.SaleDate";

                    break;


                // Any other search type gets no filter, so every case is eligible up to the Top
                // limit.
                default:    //return everything
                    orderby = " Order By isnull(c.Id,0)";
                    break;
            }



            // Web searches drop cases whose status has HideFromWeb set. The fragment starts with '
            // where ' when none exists yet, as for the applicant, owner and party searches or the
            // default case, and with ' AND ' otherwise. A case with no status row has a null
            // HideFromWeb, which isnull turns into 0, so that case stays.
            if (searchFilter.WebSearch)
            {
                // The check is a text search for 'where' in the fragment after CompareValue, not a
                // parse of the SQL.
                if (!StringExtensions.CompareValue(where).Contains("where"))
                {
                    where += " where ";
                }
                else
                {
                    where += " AND ";
                }
                where += " isnull(s.HideFromWeb,0)=0 ";
            }

            //---build the query---
            query = query + conds + tasks + claims + fromJoins + where + "\n" + orderby;


            //execute the query-----------------
            IEnumerable<SearchResult> spResults = _dbContext.DataBase.SqlQuery<SearchResult>(query);
            // Columns map to SearchResult properties by name, and ToList runs the statement now.
            return spResults.ToList();
        }

        /// <summary>
        /// Lists tasks one row per task, each joined to its case and that case's status, with the
        /// same money and party columns as the case search. The where clause always opens with a
        /// where keyword, so the date, completion and status conditions can all be appended with '
        /// AND '.
        /// </summary>
        public List<TaskSearchResult> GetTaskSearchResults(TaskSearchFilter filter)
        {
            string where = "";
            // As in GetSearchResults, -8675309 skips the task-type filter and leaves 'where 1=1'.
            if (filter.TaskTypeID == -8675309)
            {
                where += " where 1=1 ";
            }
            else
            {
                where = where + " where t.tasktypeid = " + filter.TaskTypeID;
            }


            // The optional bounds apply to TaskDate and cover the whole end day.
            if (filter.StartDate != System.DateTime.MinValue)
            {
                where = where + " AND t.taskdate >= '" + filter.StartDate.ToString("MM/dd/yyyy") + " 00:00:00'";
            }
            if (filter.EndDate != System.DateTime.MinValue)
            {
                where = where + " AND t.taskdate <= '" + filter.EndDate.ToString("MM/dd/yyyy") + " 23:59:59'";
            }

            // ExcludeCompleted counts a null completed flag as not completed, and any other value
            // adds no condition.
            switch (filter.CompletedType)
            {
                case SearchCompletedType.ExcludeCompleted:
                    where += " AND isnull(t.completed,0)=0 ";
                    break;
                case SearchCompletedType.OnlyCompleted:
                    where += " AND t.completed=1 ";
                    break;
                default:    //include all
                    break;
            }


            // The status filter applies only to a positive StatusID, and c refers to the case
            // joined in the query below.
            if (filter.StatusID > 0)
            {
                where = where + " AND c.StatusId = " + filter.StatusID;
            }

            // The inner join on case drops tasks that have no matching case, while the left join
            // keeps tasks whose case has no status row. convert(date, ...) strips the time, so
            // tasks on the same calendar day sort by sequence, then description, sale date and
            // case number.
            string query = @"

            select   convert(date,c.SaleDate) as SaleDate, convert(date,c.CreateDate) as CreateDate, t.Description ,t.taskTypeID, t.sequence, s.description as Status,
                   convert(date,t.TaskDate) as TaskDate, t.Completed,t.CompletedByDate,t.CompletedByUserId, c.CaseNumber, c.TaxCertificateNumber  as CertificateNumber, c.Id as CaseId,
                           t.id as TaskId,   
                           ISNULL(c.BaseBid,0) as Basebid,
                           ISNULL(c.OpeningBid,0) as OpeningBid,
                           ISNULL(c.BidCredit,0) as BidCredit,
                           ISNULL(c.HighBid,0) as HighBid,
                           ISNULL(c.Surplus,0) as LedgerSurplus,

                           ISNULL(c.SurplusFundsToDisburse,0) as SurplusFundsToDisburse,
                           ISNULL(c.SurplusFees,0) as SurplusFees,
                           ISNULL(c.SurplusRemaining,0) as SurplusRemaining,
                           ISNULL(c.SurplusDisbursed,0) as SurplusDisbursed,
                           
                           ISNULL((select top 1 p.PartyName 
                            from Party p (nolock)
                             inner join PartyType pt (nolock) on p.PartyTypeId=pt.Id and pt.ProgramControl='applicant'
                            where p.CaseId = c.Id),'') as Applicant, 
   
                           ISNULL(STUFF((
                                  select '~~' +  p.PartyName 
                                  from         Party     p (nolock)
                                    inner join PartyType pt on p.PartyTypeId=pt.Id and pt.ProgramControl='owner'
                                  where p.CaseId = c.Id
                                  FOR XML PATH('')
                                  ),1,1,''),'') as PropertyOwners


            from task t
             inner join [case] c on c.id=t.CaseId
             left outer join [status] s on s.id=c.statusid
            " + where + @"

            order by 
              convert(date,t.TaskDate),t.sequence, t.Description,c.SaleDate, c.casenumber

                        ";



            //execute the query-----------------
            IEnumerable<TaskSearchResult> spResults = _dbContext.DataBase.SqlQuery<TaskSearchResult>(query);
            // ToList executes the statement, and rows map to TaskSearchResult by column name.
            return spResults.ToList();
        }

    }
}
