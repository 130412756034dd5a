/*
 * Checks the Entity Framework mapping of LockingEntities by turning queries into SQL text, with no
 * server at all. Most tests only call ToString on a query, which translates it without connecting.
 * RepositoryQueryBuildsTheSqlItSends runs a real repository call and relies on SqlCapture, an
 * interceptor that fakes the connection's state and answers each reader command itself. NewContext
 * and SqlCapture are also used by DBChangesTests.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.Model;
using TaxDeed.Infrastructure.Repositories;
using TaxDeed.ServiceAgent.IOC;
using Xunit;

namespace TaxDeed.Infrastructure.Tests
{
    // No SQL Server runs here: the context is built for a server that does not exist, and only
    // the SQL that Entity Framework makes from the model is looked at.
    [Collection("LockingEntities")]
    public class ModelTests
    {
        /// <summary>
        /// The context names a server that does not exist; nothing connects until a query executes,
        /// and in these tests an executed query is answered by SqlCapture.
        /// </summary>
        internal static LockingEntities NewContext()
        {
            return new LockingEntities(ConnectionGenerator.GenerateConnectionString("no-such-server", "TaxDeed", "user", "pass", false));
        }

        [Fact]
        public void EveryDbSetTranslatesToSqlOnItsSingularTable()
        {
            using (var ctx = NewContext())
            {
                // Finds each DbSet<T> property by reflection; the fixed count of 64 makes an added
                // or removed set fail this test.
                var sets = typeof(LockingEntities).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)).ToList();
                Assert.Equal(64, sets.Count);
                foreach (var set in sets)
                {
                    var sql = set.GetValue(ctx).ToString();
                    // Each set must read from a dbo table named exactly as its entity type, so
                    // DbSet<Setting> reads [dbo].[Setting], not a plural table.
                    Assert.Contains("FROM [dbo].[" + set.PropertyType.GetGenericArguments()[0].Name + "] AS [Extent1]", sql);
                }
            }
        }

        /// <summary>
        /// Each row gives the set's property name, the table it must read and one column it must
        /// select under its own name, e.g. Settings reads Setting and selects SettingKey.
        /// </summary>
        [Theory]
        [InlineData("Settings", "Setting", "SettingKey")]
        [InlineData("VersionInfoes", "VersionInfo", "DBVersion")]
        [InlineData("MailNumbers", "MailNumber", "AuctonDateId")]
        [InlineData("Cases", "Case", "CaseNumber")]
        [InlineData("ClaimStatus", "ClaimStatus", "Description")]
        [InlineData("ActionDetails", "ActionDetail", "ActionId")]
        public void ColumnsAreNamedAsTheGivenSql(string set, string table, string column)
        {
            using (var ctx = NewContext())
            {
                var sql = typeof(LockingEntities).GetProperty(set).GetValue(ctx).ToString();
                Assert.Contains("FROM [dbo].[" + table + "]", sql);
                Assert.Contains("[Extent1].[" + column + "] AS [" + column + "]", sql);
            }
        }

        [Fact]
        public void CaseWithItsChildrenJoinsOnTheForeignKeyColumns()
        {
            using (var ctx = NewContext())
            {
                // Including Parties down to PartyAddresses makes Entity Framework join the three
                // tables; the constant filter appears in the WHERE clause as a literal.
                var sql = ctx.Cases.Include(c => c.Parties.Select(p => p.PartyAddresses)).Where(c => c.CaseNumber == "2024-1").ToString();
                Assert.Contains("WHERE '2024-1' = [Extent1].[CaseNumber]", sql);
                Assert.Contains("LEFT OUTER JOIN [dbo].[PartyAddress] AS [Extent3] ON [Extent2].[Id] = [Extent3].[PartyId]", sql);
                // The party-and-address join is nested as Join1 and attached to the case through
                // its CaseId column.
                Assert.Contains("ON [Extent1].[Id] = [Join1].[CaseId]", sql);
            }
        }

        [Fact]
        public void RepositoryQueryBuildsTheSqlItSends()
        {
            var sent = new SqlCapture();
            // DbInterception is global, so finally removes the capture; left registered, it would
            // answer the commands of every later context in the process.
            DbInterception.Add(sent);
            try
            {
                using (var ctx = NewContext())
                {
                    // Answer is unset, so the query gets an empty reader and ById(7) finds
                    // nothing.
                    Assert.Null(new SettingRepository(ctx).ById(7));
                }
            }
            finally
            {
                DbInterception.Remove(sent);
            }
            var sql = Assert.Single(sent.Commands);
            Assert.Contains("FROM [dbo].[Setting] AS [Extent1]", sql);
            Assert.Contains("WHERE [Extent1].[Id] = @p__linq__0", sql);
        }

        // Records each command and answers it itself (a query with Answer as its one row, or none),
        // so nothing reaches a server.
        internal class SqlCapture : IDbConnectionInterceptor, IDbCommandInterceptor
        {
            /// <summary>
            /// Text of each reader command, in the order Entity Framework sent them.
            /// </summary>
            public readonly List<string> Commands = new List<string>();
            public readonly List<string> NonQueries = new List<string>();
            /// <summary>
            /// The single value each reader command returns in a one-column row; null gives an
            /// empty result.
            /// </summary>
            public string Answer;
            private bool _open;

            // The connection never opens; Entity Framework is told it did, through the state and
            // the StateChange event it listens to.
            private void SetState(DbConnection connection, bool open)
            {
                _open = open;
                // The event carries the old and new state: opening reports Closed to Open, closing
                // reports Open to Closed.
                var change = new System.Data.StateChangeEventArgs(open ? System.Data.ConnectionState.Closed : System.Data.ConnectionState.Open, open ? System.Data.ConnectionState.Open : System.Data.ConnectionState.Closed);
                // OnStateChange is protected on DbConnection, so it is invoked by reflection to
                // raise StateChange as a real open or close would.
                typeof(DbConnection).GetMethod("OnStateChange", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(connection, new object[] { change });
            }

            /// <summary>
            /// Suppressing the open keeps the connection from reaching the absent server; SetState
            /// then reports it open so Entity Framework goes on to run commands.
            /// </summary>
            public void Opening(DbConnection connection, DbConnectionInterceptionContext context) { context.SuppressExecution(); SetState(connection, true); }
            public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> context)
            {
                Commands.Add(command.CommandText);
                var table = new System.Data.DataTable();
                table.Columns.Add("value", typeof(string));
                if (Answer != null) table.Rows.Add(Answer);
                // Setting Result before execution makes Entity Framework skip the real command and
                // read this table instead.
                context.Result = table.CreateDataReader();
            }
            public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> context) { }
            public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> context) { NonQueries.Add(command.CommandText); context.Result = 1; }
            public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> context) { }
            public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> context) { }
            public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> context) { }
            public void BeganTransaction(DbConnection connection, BeginTransactionInterceptionContext context) { }
            public void BeginningTransaction(DbConnection connection, BeginTransactionInterceptionContext context) { }
            public void Closed(DbConnection connection, DbConnectionInterceptionContext context) { }
            public void Closing(DbConnection connection, DbConnectionInterceptionContext context) { context.SuppressExecution(); SetState(connection, false); }
            public void ConnectionStringGetting(DbConnection connection, DbConnectionInterceptionContext<string> context) { }
            public void ConnectionStringGot(DbConnection connection, DbConnectionInterceptionContext<string> context) { }
            public void ConnectionStringSet(DbConnection connection, DbConnectionPropertyInterceptionContext<string> context) { }
            public void ConnectionStringSetting(DbConnection connection, DbConnectionPropertyInterceptionContext<string> context) { }
            public void ConnectionTimeoutGetting(DbConnection connection, DbConnectionInterceptionContext<int> context) { }
            public void ConnectionTimeoutGot(DbConnection connection, DbConnectionInterceptionContext<int> context) { }
            public void DatabaseGetting(DbConnection connection, DbConnectionInterceptionContext<string> context) { }
            public void DatabaseGot(DbConnection connection, DbConnectionInterceptionContext<string> context) { }
            public void DataSourceGetting(DbConnection connection, DbConnectionInterceptionContext<string> context) { }
            public void DataSourceGot(DbConnection connection, DbConnectionInterceptionContext<string> context) { }
            public void Disposed(DbConnection connection, DbConnectionInterceptionContext context) { }
            public void Disposing(DbConnection connection, DbConnectionInterceptionContext context) { }
            public void EnlistedTransaction(DbConnection connection, EnlistTransactionInterceptionContext context) { }
            /// <summary>
            /// Suppressed so that the ambient TransactionScope in DBChangesTests runs with no
            /// connection enlisted.
            /// </summary>
            public void EnlistingTransaction(DbConnection connection, EnlistTransactionInterceptionContext context) { context.SuppressExecution(); }
            public void Opened(DbConnection connection, DbConnectionInterceptionContext context) { }
            public void ServerVersionGetting(DbConnection connection, DbConnectionInterceptionContext<string> context) { }
            public void ServerVersionGot(DbConnection connection, DbConnectionInterceptionContext<string> context) { }
            public void StateGetting(DbConnection connection, DbConnectionInterceptionContext<System.Data.ConnectionState> context) { }
            /// <summary>
            /// Replaces the state the connection itself would report, which stays closed.
            /// </summary>
            public void StateGot(DbConnection connection, DbConnectionInterceptionContext<System.Data.ConnectionState> context) { context.Result = _open ? System.Data.ConnectionState.Open : System.Data.ConnectionState.Closed; }
        }
    }
}
