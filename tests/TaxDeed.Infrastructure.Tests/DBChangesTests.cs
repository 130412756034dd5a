/*
 * Runs migration and audit checks on a context whose database calls are answered by
 * ModelTests.SqlCapture, so no server is needed. The shared LockingEntities collection keeps these
 * tests from running alongside ModelTests, since interceptors and TaxDeedConnection.SkipAudit are
 * global.
 */
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.Repositories;
using Xunit;

namespace TaxDeed.Infrastructure.Tests
{
    [Collection("LockingEntities")]
    public class DBChangesTests
    {
        [Theory]
        [InlineData("636", new[] { "637", "638" })]
        [InlineData("638", new string[0])]
        public void MakeDBChangesRunsTheStepsAfterTheStoredVersion(string stored, string[] stepsRun)
        {
            // The version query gets this one value back as the stored database version.
            var db = new ModelTests.SqlCapture { Answer = stored };
            DbInterception.Add(db);
            try
            {
                // Inside a transaction scope the context enlists (suppressed here) instead of
                // beginning a transaction on the connection that never opened.
                using (new TransactionScope())
                using (var ctx = ModelTests.NewContext())
                {
                    // Brings the schema up to 638: from 636 steps 637 and 638 run, from 638 none
                    // do.
                    Assert.True(new DBChangesRepository(ctx).MakeDBChanges(638));
                }
            }
            finally
            {
                DbInterception.Remove(db);
            }
            Assert.Equal(new[] { "select top 1 dbversion from VersionInfo" }, db.Commands);
            Assert.Equal(stepsRun.Select(v => "update VersionInfo set dbVersion='" + v + "'"), db.NonQueries.Where(s => s.StartsWith("update VersionInfo")));
            // Two non-queries per step, one of them the version update: four commands for 636,
            // none for 638.
            Assert.Equal(stepsRun.Length * 2, db.NonQueries.Count);
            if (stepsRun.Length > 0)
                Assert.Contains("'TaxCertificateNumberFormat'", db.NonQueries[0]);
        }

        [Theory]
        [InlineData("Case", false, true)]
        [InlineData(" AUDIT ", false, false)]
        [InlineData("LogInfo", false, false)]
        [InlineData("Case", true, false)]
        public void NeedToAuditTableSkipsTheAuditAndLogTables(string table, bool skipAudit, bool audited)
        {
            // SkipAudit is static, so finally puts it back to false even when the assertion fails;
            // left on, later tests would see tables as not audited.
            TaxDeedConnection.SkipAudit = skipAudit;
            try
            {
                using (var ctx = ModelTests.NewContext())
                    Assert.Equal(audited, ctx.NeedToAuditTable(table));
            }
            finally
            {
                TaxDeedConnection.SkipAudit = false;
            }
        }
    }
}
