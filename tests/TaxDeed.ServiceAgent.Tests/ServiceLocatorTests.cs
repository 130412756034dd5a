/*
 * Checks service wiring: each service that ServiceLocator exposes must resolve to a type of its
 * own name, and its object graph must hold a LockingEntities built from the active connection
 * profile. Other tests check that connection strings escape special characters and round-trip
 * through the SQL and EntityClient builders. A last test checks that UnityIOCContainer.Register
 * applies both constructor and property injection members.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.Model;
using TaxDeed.ServiceAgent;
using TaxDeed.ServiceAgent.IOC;
using Unity.Injection;
using Xunit;

namespace TaxDeed.ServiceAgent.Tests
{
    public class ServiceLocatorTests
    {
        /// <summary>
        /// One test case per public static ServiceLocator property whose type is an interface with
        /// a name ending in "Service"; the case carries the property name.
        /// </summary>
        public static IEnumerable<object[]> Services()
        {
            return typeof(ServiceLocator).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType.IsInterface && p.PropertyType.Name.EndsWith("Service"))
                .Select(p => new object[] { p.Name });
        }

        [Theory]
        [MemberData(nameof(Services))]
        public void Every_service_resolves_on_the_shipped_profile_with_its_repositories(string name)
        {
            // The lookup caches the services fill on Init stand as if loaded, so Init runs no query.
            FeeCalculation.Fees = new List<Fee> { new Fee() };
            FeeCalculation.PaymentTypes = new List<PaymentType> { new PaymentType() };
            FeeCalculation.Settings = new List<Setting> { new Setting() };
            CheckRequestType.Items = new List<CheckRequestType> { new CheckRequestType() };
            PartyType.Items = new List<PartyType> { new PartyType() };
            ReceiptType.Items = new List<ReceiptType> { new ReceiptType() };
            // The expected store string is built from the active profile's fields, with the
            // decrypted password.
            var profile = ConnectionSingleton.Instance.ActiveConnection;
            var expected = ConnectionGenerator.GenerateSQLServerConnectionString(profile.ConnectionServer, profile.ConnectionDatabase,
                profile.ConnectionUserID, profile.ConnectionPasswordDecrypted, profile.ConnectionIntegratedSecurity);

            // Reading the static property resolves the service; its concrete type must carry the
            // property's name.
            var service = typeof(ServiceLocator).GetProperty(name).GetValue(null);

            Assert.Equal(name, service.GetType().Name);
            var contexts = Reachable(service, 3).OfType<LockingEntities>().ToList();
            Assert.NotEmpty(contexts);
            // The context holds the store connection that the EntityClient string of the profile names.
            Assert.All(contexts, c => Assert.Equal(expected, c.Database.Connection.ConnectionString));
        }

        /// <summary>
        /// Walks instance fields, public and private, down to depth levels, yielding each non-null
        /// field value and then what lies under it. Strings and value types are not entered. At
        /// depth 3 it reaches objects up to a field of a field of a field from the service, and the
        /// same object may be yielded more than once.
        /// </summary>
        private static IEnumerable<object> Reachable(object item, int depth)
        {
            if (item == null || depth == 0 || item is string || item.GetType().IsValueType) return Enumerable.Empty<object>();
            var fields = item.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Select(f => f.GetValue(item)).Where(v => v != null);
            return fields.Concat(fields.SelectMany(v => Reachable(v, depth - 1)));
        }

        [Fact]
        public void Connection_strings_are_built_from_the_profile_with_special_characters_escaped()
        {
            // The server holds a semicolon, and the password holds quotes, a semicolon and an
            // equals sign; parsing the result back must return each value unchanged.
            var sql = ConnectionGenerator.GenerateSQLServerConnectionString("db;host", "Tax Deed", "ann", "p'w;d=\"x\"", false);
            var entity = new EntityConnectionStringBuilder(ConnectionGenerator.GenerateConnectionString("db;host", "Tax Deed", "ann", "p'w;d=\"x\"", false));

            var parsed = new SqlConnectionStringBuilder(sql);
            Assert.Equal(new[] { "db;host", "Tax Deed", "ann", "p'w;d=\"x\"" }, new[] { parsed.DataSource, parsed.InitialCatalog, parsed.UserID, parsed.Password });
            Assert.True(parsed.MultipleActiveResultSets);
            Assert.Equal("System.Data.SqlClient", entity.Provider);
            // The EntityClient string wraps the very same SQL Server string, with SqlClient as
            // provider and the model's metadata resources.
            Assert.Equal(sql, entity.ProviderConnectionString);
            Assert.Contains("res://*/Model.Model1.csdl", entity.Metadata);
        }

        public class InjectedTarget
        {
            public InjectedTarget(string name) { Name = name; }
            public string Name { get; private set; }
            public int Count { get; set; }
        }

        [Fact]
        public void Register_applies_every_injection_member()
        {
            var ioc = new UnityIOCContainer();
            // Registered under the name "k", so it must be resolved by that name; "clerk" goes to
            // the constructor and 3 goes to Count.
            ioc.Register<InjectedTarget, InjectedTarget>("k", new InjectionConstructor("clerk"), new InjectionProperty("Count", 3));

            var target = ioc.Resolve<InjectedTarget>("k");

            Assert.Equal("clerk", target.Name);
            Assert.Equal(3, target.Count);
        }
    }
}
