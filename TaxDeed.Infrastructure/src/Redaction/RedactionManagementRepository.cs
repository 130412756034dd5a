/*
 * Finds at most one document for the redaction workflow: either the next one to send for redaction
 * or the next one waiting to be checked after redaction. Each public method passes fixed arguments
 * to GetDocumentForRedaction. That method runs raw SQL built by GetDocumentForRedactionSql to get
 * one id, then loads the entity through the context's Documents set. An id of 0 means no match and
 * gives null.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;
using System.Text;

namespace TaxDeed.Infrastructure.Repositories.Redaction
{
    public class RedactionManagementRepository : IRedactionManagementRepository
    {
        private IDBContext _dbContext;
        private long _loggedinUserId;

        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        public RedactionManagementRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }

        private string GetDocumentForRedactionSql(int redactStatus)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT TOP 1 d.Id");
            sql.AppendLine("FROM Document d WITH(NOLOCK)");
            sql.AppendLine("INNER JOIN DocumentType dt WITH(NOLOCK) ON dt.Id = d.DocumentTypeId");
            sql.AppendLine("WHERE");

            // The waiting branch is filtered only by status and RedactId > @ToSkip. Because rows
            // are ordered by RedactId, passing the RedactId of the last document handled makes the
            // next call return the one after it.
            if (redactStatus == Document.WAITINGTOBECHECKEDIFREDACTED)
            {
                sql.AppendLine("d.RedactStatus = 1 AND d.RedactId > @ToSkip");
            }
            else
            {
                // A document qualifies here only if it has a 'normal' image, was modified between
                // @StartDate and the cutoff (@Today plus @Delay minutes), its type has Redaction =
                // 1, its newest normal image is no later than the cutoff, and its RedactStatus is
                // NULL, 0 or 4.
                sql.AppendLine("(EXISTS(SELECT * FROM DocumentImage di WITH(NOLOCK) WHERE di.DocumentId = d.Id AND di.ImageType = 'normal')");
                sql.AppendLine("AND d.ModifyDate >= @StartDate AND d.ModifyDate <= DATEADD(mi, @Delay, @Today))");
                sql.AppendLine("AND (dt.Redaction = 1 AND (SELECT MAX(di.ModifyDate) FROM DocumentImage di WITH(NOLOCK) WHERE di.DocumentId = d.Id AND di.ImageType = 'normal') <= DATEADD(mi, @Delay, @Today) )");
                sql.AppendLine("AND (d.RedactStatus IS NULL OR d.RedactStatus = 0 OR d.RedactStatus = 4)");
            }

            // With TOP 1, this ordering picks the lowest RedactId and breaks ties by the oldest
            // CreateDate.
            sql.AppendLine("ORDER BY d.RedactId, d.CreateDate");
            return sql.ToString();
        }

        private long GetDocumentIdForRedaction(DateTime startDate, DateTime today, long toSkip, int delay, int redactStatus)
        {
            var sql = GetDocumentForRedactionSql(redactStatus);
            // FirstOrDefault on a long yields 0 when no row matches, which GetDocumentForRedaction
            // treats as "nothing to do".
            return _dbContext.DataBase.SqlQuery<long>(sql, new SqlParameter("@startdate", startDate), new SqlParameter("@today", today), new SqlParameter("@toskip", toSkip), new SqlParameter("@delay", delay), new SqlParameter("@redactstatus", redactStatus)).FirstOrDefault();
        }

        private Document GetDocumentForRedaction(DateTime startDate, DateTime today, long toSkip, int delay, int redactStatus)
        {
            var documentId = GetDocumentIdForRedaction(startDate, today, toSkip, delay, redactStatus);
            if (documentId > 0)
            {
                return _dbContext.Documents.Find(documentId);
            }
            return null;
        }

        public Document GetDocumentToSendToRedact(DateTime startDate, DateTime today, long toSkip, int delay)
        {
            // The delay is negated so DATEADD moves the cutoff back. For example, delay 30 with
            // today 10:00 gives 09:30, so documents or images touched after 09:30 wait for a later
            // call.
            return GetDocumentForRedaction(startDate, today, toSkip, -delay, Document.NORMALWILLNEEDREDACTION);
        }

        public Document GetDocumentToReceiveFromRedact(DateTime startDate, DateTime today, long toSkip)
        {
            // Only toSkip affects this branch's SQL; the dates and the zero delay are bound as
            // parameters but are not referenced.
            return GetDocumentForRedaction(startDate, today, toSkip, 0, Document.WAITINGTOBECHECKEDIFREDACTED);
        }

    }
}
