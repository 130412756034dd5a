/*
 * Keeps one shared instance that holds the loaded connection list and the connection in use. The
 * list is built and loaded on first read. Unless it was assigned earlier, the active connection is
 * taken from the list's default on first read. Whenever it is chosen or assigned, its audit table
 * setting is copied into LockingEntities.
 */
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.Model;

namespace TaxDeed.ServiceAgent
{
    public class ConnectionSingleton
    {
        private static readonly ConnectionSingleton instance = new ConnectionSingleton();
        public static ConnectionSingleton Instance
        {
            get
            {
                return instance;
            }
        }

        private TaxDeedConnections _taxDeedConnections;
        public TaxDeedConnections Connections
        {
            get
            {
                if (_taxDeedConnections == null)
                {
                    _taxDeedConnections = new TaxDeedConnections();
                    // This runs only while the field is null, so later reads return the same
                    // loaded object.
                    _taxDeedConnections.ReLoadConnections();
                }
                return _taxDeedConnections;
            }
        }

        private TaxDeedConnection _activeConnection;
        public TaxDeedConnection ActiveConnection
        {
            get
            {
                // Reading Connections here triggers the load, so the field used on the next line
                // is set; with no connections the result stays null.
                if (_activeConnection == null && Connections != null && Connections.Connections.Count() > 0)
                {
                    _activeConnection = _taxDeedConnections.GetDefaultConnection();
                    _activeConnection.UserID = _activeConnection.DefaultLoginUserID;
                    _activeConnection.UserName = _activeConnection.DefaultUserName;
                    _activeConnection.Password = "";
                    UpdateAuditTracking();
                }
                return _activeConnection;
            }

            set
            {
                _activeConnection = value;
                UpdateAuditTracking();
            }
        }

        /// <summary>
        /// Reads the active connection field, so one must be set first.
        /// </summary>
        public void UpdateAuditTracking()
        {
            LockingEntities.TablesToAudit = _activeConnection.TablesToAuditCheck;
        }
    }
}
