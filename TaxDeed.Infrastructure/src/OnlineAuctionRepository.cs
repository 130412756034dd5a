/*
 * Runs raw SQL through the context's DataBase for online auction work: it picks cases flagged to
 * send, checks whether an escrow deposit is recorded for a bidder, and reads alert rows from the
 * loginfo table. Each method builds its query and maps the rows to scalars or to LogInfo objects.
 * Nothing is tracked or changed, so no save follows. GetAlerts and GetLastAlertId use the same
 * filters, so a caller can read the messages after a known id and then move its marker to the last
 * id those messages came from.
 */
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System;
using System.Data.SqlTypes;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;

namespace TaxDeed.Infrastructure.Repositories
{
  public class OnlineAuctionRepository : IOnlineAuctionRepository
  {
    private IDBContext _dbContext;

    private long _loggedinUserId ;

    public OnlineAuctionRepository(IDBContext dbContext)
    {
        _dbContext = dbContext;
    }


   /// <summary>
   /// Returns the context itself as the unit of work.
   /// </summary>
   public IUnitofWork UnitofWork
    {
      get { return _dbContext; }
    }

   public void Init(long loggedinUserId)
   {
       _loggedinUserId = loggedinUserId;
   }


   public List<long> GetCasesToSubmit()
   {
       string sql=@"select settingvalue from setting where settingkey='OnlineAuctionSendStartDate'" ;

       var dateList=_dbContext.DataBase.SqlQuery<string>(sql);
       List<string> dateValues=dateList.ToList();

       DateTime startDate= DateTime.MinValue ;

       // Only the first row of the setting is used. With no row, sDate stays empty and parsing
       // fails.
       string sDate="";
       if(dateValues.Count>0)
        sDate=dateValues[0] ;

        // TryParse sets startDate to DateTime.MinValue on failure, so an unparsable setting drops
        // the sale date limit just as a missing one does.
        DateTime.TryParse(sDate,out startDate);

        string sqlCases="";

      // Both queries skip cases whose status has OnlineAuctionCode 'hidden'. The left join with
      // isnull keeps cases that have no status row.
      if(startDate==DateTime.MinValue)
        sqlCases=@"

                        select c.ID  

                        from [case] c
                         left outer join [status] s  on s.id=c.StatusId

                        where c.OnlineAuctionNeedToSend=1
                          and isnull(s.OnlineAuctionCode,'')<>'hidden'

                        ";
      else
          sqlCases=@"

                        select c.ID  

                        from [case] c
                         left outer join [status] s  on s.id=c.StatusId

                        where c.OnlineAuctionNeedToSend=1
                          and isnull(s.OnlineAuctionCode,'')<>'hidden'
                          AND saledate>={0}";

       // Only the date part is passed. A setting with a time of 10:30 still includes sales from
       // that day's midnight on, and SqlQuery sends the value as a parameter.
       var caseIds=_dbContext.DataBase.SqlQuery<long>(sqlCases, startDate.Date);
       return caseIds.ToList();
   }


   public List<long> GetCaseToReceive()
   {
       string sql=@"select ID from [case] where 1=0" ;
       var caseIds=_dbContext.DataBase.SqlQuery<long>(sql);
       return caseIds.ToList();
   }

   public bool DepositExists(string bidderNumber,string depositReferenceNumber)
   {
       // Counts receipt payments on receipts that belong to the party with this online auction
       // number, have the receipt type whose ProgramControl is escrowdeposit, and carry the given
       // payment reference number.
       string sql=@"

                            select 
                                   count(r.id )
                            from 
                                          Receipt        r 
                               inner join ReceiptPayment p  on r.Id=p.ReceiptId

                            where 
                                   r.PartyLookupId=(select id from PartyLookup where OnLineAuctionNumber={0})
                              AND  r.ReceiptTypeId = (select id from ReceiptType where ProgramControl='escrowdeposit')
                              AND  p.ReferenceNumber={1}
                         " ;

       var depositCounts=_dbContext.DataBase.SqlQuery<int>(sql, bidderNumber, depositReferenceNumber);

      // An empty result and a zero count both give false. Any positive count gives true.
      if(depositCounts==null || depositCounts.Count()==0) return false;
       
      return depositCounts.ElementAt(0)>0;

   }

   public string GetAlerts(long id)
   {
       string message="";
       // Selects alert rows with an id above the given one and created within the last month, read
       // with nolock and ordered by id. Two rows 'A' and 'B' give "A\r\nB\r\n", and no rows give
       // an empty string.
       string loginInfoQuery=string.Format("select * from loginfo  with (nolock) where  id > {0} AND logcategory='alert' and CreateDate>DATEADD(Month, -1, getdate()) order by id",id);
       var loginfoList=_dbContext.DataBase.SqlQuery<LogInfo>(loginInfoQuery);
  
     if(loginfoList!=null && loginfoList.Count()>0)
     {
       foreach(LogInfo l in loginfoList.ToList())
         message+=l.LogMessage+"\r\n";
     }

     return message;
   }

    public long GetLastAlertId(long id)
    {
       // max(Id) is NULL when nothing matches, and GetValueOrDefault turns that into 0.
       string loginInfoQuery=string.Format("select max(Id) from loginfo with (nolock) where id > {0} AND logcategory='alert' and CreateDate>DATEADD(Month, -1, getdate())",id);
       return GetNullLongValue(loginInfoQuery).GetValueOrDefault();
    }

    public long GetMaxLoginfoId()
    {
       // Gives the highest loginfo id of any category and age, or 0 for an empty table. It works
       // as a starting id for GetAlerts.
       string loginInfoQuery="select max(Id) from loginfo with (nolock)";
       return GetNullLongValue(loginInfoQuery).GetValueOrDefault();
    }

   public long GetLongValue(string sql)
    {
        var q=_dbContext.DataBase.SqlQuery<long>(sql);

        // FirstOrDefault gives 0 when the query returns no rows.
        return q.FirstOrDefault();
    }

    public Int64? GetNullLongValue(string sql)
    {
        // Mapping to Int64? lets a NULL from an aggregate come back as null. No rows also gives
        // null.
        var q=_dbContext.DataBase.SqlQuery<Int64?>(sql);

        return q.FirstOrDefault();
    }

    public bool LogInfoMessageExists(string message)
    {
        // Matches the whole message exactly among alert rows of any age, with no one-month window
        // as GetAlerts has. The message goes in as a parameter.
        string loginInfoQuery="select * from loginfo  with (nolock) where logcategory='alert' and logmessage={0}";
        var loginfoList=_dbContext.DataBase.SqlQuery<LogInfo>(loginInfoQuery, message);
  
        if(loginfoList!=null && loginfoList.Count()>0)
        {
          return true;
        }

        return false;
   }

  }
}
