/*
 * Registers, for each configured database connection, one data context and the full set of
 * repositories and services, all under that connection's key. Configure reloads the connection
 * list. For each connection it builds an Entity Framework connection string and registers
 * LockingEntities as IDBContext with that string as its constructor argument. ConfigureItems then
 * registers the hand-written mappings for the same key and hands the key to ConfigureGenerated.
 * Each key gets 1 context, 28 hand-written and 128 generated registrations, so two connections
 * give 2 × 157 = 314. If no connections are loaded, nothing is registered.
 */
namespace TaxDeed.ServiceAgent.IOC
{

    using TaxDeed.Application.CRUD;
    using TaxDeed.Application.Custom;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Domain.Repositories;
    using TaxDeed.Infrastructure.DBContext;
    using TaxDeed.Infrastructure.Model;
    using TaxDeed.Infrastructure.Repositories;
    using TaxDeed.Infrastructure.Repositories.Redaction;

    public class ConfigureContainer
    {
        /// <summary>
        /// Called from IoCFactory's private constructor with a UnityIOCContainer. Every
        /// registration here is keyed, and SimpleIoCContaier throws NotSupportedException on keyed
        /// Register, so this method needs a container that supports keys.
        /// </summary>
        public static void Configure(IIOCContainer ioc)
        {
            // Use in-house connection Model
            TaxDeedConnections _TDC = new TaxDeedConnections();
            // The connection list is read only after this reload, so the loop below sees whatever
            // the reload produced.
            _TDC.ReLoadConnections();


            /////////////////////////////////////////////////////////////////////////////
            // Add All Connections to IOC
            foreach (TaxDeedConnection TDC in _TDC.Connections)
            {
                // The five-argument overload is used, so the resulting SQL Server part always has
                // MultipleActiveResultSets on and the fixed application name. The password comes
                // from the decrypted property.
                string ConnectionString = ConnectionGenerator.GenerateConnectionString(TDC.ConnectionServer, TDC.ConnectionDatabase, TDC.ConnectionUserID, TDC.ConnectionPasswordDecrypted, TDC.ConnectionIntegratedSecurity);

                // The array holds the values for the constructor parameters: the container is told
                // to build LockingEntities through a constructor that takes this one string.
                object[] Injector = { ConnectionString };
                // A key plus one further argument binds to the Register(key, params injectors)
                // overload, with the InjectionConstructor as the only injector. The context is
                // therefore registered under the same name as every mapping below.
                ioc.Register<IDBContext, LockingEntities>(TDC.ConnectionKey, new Unity.Injection.InjectionConstructor(Injector));

                // This runs after the context registration for the same key, and it runs once per
                // connection. Each connection key therefore carries its own copy of every mapping.
                ConfigureItems(ioc, TDC.ConnectionKey);
            }
        }

        // Setup Every Item
        private static void ConfigureItems(IIOCContainer ioc, string key)
        {

            /////////////////////////////////////////////////////////////////////////////
            // Put your non generated repositories/services registrations here!
            ioc.Register<IAccountingRepository, AccountingRepository>(key);
            // With a single string argument, each call binds to the keyed Register overload, not
            // to the params-injector one. No constructor values are fixed, so the container
            // chooses the constructor arguments itself.
            ioc.Register<IDBChangesRepository, DBChangesRepository>(key);
            ioc.Register<IERecordManagementRepository, ERecordManagementRepository>(key);
            ioc.Register<IImageManagementRepository, ImageManagementRepository>(key);
            ioc.Register<IOnlineAuctionRepository, OnlineAuctionRepository>(key);
            ioc.Register<IPartyManagementRepository, PartyManagementRepository>(key);
            ioc.Register<IRecentCaseRepository, RecentCaseRepository>(key);
            ioc.Register<IRedactionManagementRepository, RedactionManagementRepository>(key);
            ioc.Register<IReportRunnerRepository, ReportRunnerRepository>(key);
            ioc.Register<ISearchRepository, SearchRepository>(key);
            ioc.Register<ITaxCollectorSystemRepository, TaxCollectorSystemRepository>(key);

            // The services follow the repositories, but the container creates objects only at
            // resolve time. The order of registration within a key does not affect resolution,
            // provided everything is registered before the first Resolve.
            ioc.Register<IAccountingService, AccountingService>(key);
            ioc.Register<IAuctionDateManagementService, AuctionDateManagementService>(key);
            ioc.Register<ICaseManagementService, CaseManagementService>(key);
            ioc.Register<IERecordManagementService, ERecordManagementService>(key);
            ioc.Register<IFeeCalculationService, FeeCalculationService>(key);
            ioc.Register<IImageManagementService, ImageManagementService>(key);
            ioc.Register<ILogonService, LogonService>(key);
            ioc.Register<IPartyManagementService, PartyManagementService>(key);
            ioc.Register<IPermissionService, PermissionService>(key);
            ioc.Register<IOnlineAuctionService, OnlineAuctionService>(key);
            ioc.Register<IRecentCaseService, RecentCaseService>(key);
            ioc.Register<IRedactionManagementService, RedactionManagementService>(key);
            ioc.Register<IReportRunnerService, ReportRunnerService>(key);
            ioc.Register<ISearchService, SearchService>(key);
            ioc.Register<ITestService, TestService>(key);
            ioc.Register<ITaxCollectorSystemService, TaxCollectorSystemService>(key);
            ioc.Register<IUserPreferenceManagementService, UserPreferenceManagementService>(key);

            // Call generated configuration
            ConfigureGenerated.Configure(ioc, key);
        }
    }
}
