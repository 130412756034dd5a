/*
 * Builds connection strings from server, database, credentials and options. The
 * GenerateSQLServerConnectionString overloads fill a SqlConnectionStringBuilder and return a plain
 * SQL Server string. The GenerateConnectionString overloads place that string as the provider part
 * of an Entity Framework EntityClient string, with fixed model metadata and the
 * System.Data.SqlClient provider. The five-argument forms fix MultipleActiveResultSets to true and
 * the application name to a constant, while the seven-argument forms take both from the caller.
 * ConfigureContainer uses the five-argument entity form.
 */
namespace TaxDeed.ServiceAgent.IOC
{

    using System.Data.Entity.Core.EntityClient;
    using System.Data.SqlClient;

    public class ConnectionGenerator
    {

        // Generate the connection string provided the connection as needed
        public static string GenerateSQLServerConnectionString(string server, string database, string user, string pass, bool inegratedsecurity)
        {
            // The builder quotes values as needed, so a password containing a semicolon does not
            // break the resulting string. Assigning null to its string properties throws
            // ArgumentNullException.
            var SQLConnBuilder = new SqlConnectionStringBuilder();
            SQLConnBuilder.DataSource = server;
            SQLConnBuilder.InitialCatalog = database;
            SQLConnBuilder.IntegratedSecurity = inegratedsecurity;
            SQLConnBuilder.UserID = user;
            SQLConnBuilder.Password = pass;
            // MultipleActiveResultSets lets one connection keep several readers open at the same
            // time.
            SQLConnBuilder.MultipleActiveResultSets = true;
            SQLConnBuilder.ApplicationName = "TaxDeed Framework";
            return SQLConnBuilder.ConnectionString;
        }
        public static string GenerateSQLServerConnectionString(string server, string database, string user, string pass, bool inegratedsecurity, bool multiresultsets, string appname)
        {
            var SQLConnBuilder = new SqlConnectionStringBuilder();
            SQLConnBuilder.DataSource = server;
            SQLConnBuilder.InitialCatalog = database;
            SQLConnBuilder.IntegratedSecurity = inegratedsecurity;
            SQLConnBuilder.UserID = user;
            SQLConnBuilder.Password = pass;
            SQLConnBuilder.MultipleActiveResultSets = multiresultsets;
            SQLConnBuilder.ApplicationName = appname;
            return SQLConnBuilder.ConnectionString;
        }

        public static string GenerateConnectionString(string server, string database, string user, string pass, bool inegratedsecurity)
        {
            var connstr = new EntityConnectionStringBuilder();
            connstr.Metadata = @"res://*/Model.Model1.csdl|res://*/Model.Model1.ssdl|res://*/Model.Model1.msl";
            connstr.Provider = @"System.Data.SqlClient";
            // The nested SQL Server string is stored as one value, and the entity builder quotes
            // it so its own semicolons stay inside.
            connstr.ProviderConnectionString = GenerateSQLServerConnectionString(server, database, user, pass, inegratedsecurity);

            return connstr.ConnectionString;
        }

        public static string GenerateConnectionString(string server, string database, string user, string pass, bool inegratedsecurity, bool multiresultsets, string appname)
        {
            var connstr = new EntityConnectionStringBuilder();
            connstr.Metadata = @"res://*/Model.Model1.csdl|res://*/Model.Model1.ssdl|res://*/Model.Model1.msl";
            connstr.Provider = @"System.Data.SqlClient";
            connstr.ProviderConnectionString = GenerateSQLServerConnectionString(server, database, user, pass, inegratedsecurity, multiresultsets, appname);

            return connstr.ConnectionString;
        }
    }
}
