/*
 * Holds a list of connection entries and finds one by its default flag, by key or by friendly
 * name. ReLoadConnections drives loading: it calls CheckPath on the executing assembly's folder
 * and, if that leaves the list empty, calls it again on HttpRuntime.BinDirectory. CheckPath reads
 * either a Connections subfolder or a bare connections file under the given path. The XML methods
 * turn the whole object to and from text through Serializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.Entities
{
    public class TaxDeedConnections
    {
        #region Private Properties
                private List<TaxDeedConnection> _connections;
        public List<TaxDeedConnection> Connections
        {
            get
            {
                return _connections;
            }
            set
            {
                _connections = value;
            }
        }
        /// <summary>
        /// Returns the first entry flagged DefaultConnection. If no entry is flagged, the first
        /// entry in the list is used instead, and an empty list gives null.
        /// </summary>
        public TaxDeedConnection GetDefaultConnection()
        {
            foreach (var x in Connections)
            {
                if (x.DefaultConnection)
                {
                    return x;
                }
            }
            if (Connections.Count > 0)
            {
                return Connections[0];
            }
            return null;
        }
        public TaxDeedConnection GetByKey(string key)
        {
            foreach (var x in Connections)
            {
                // Both sides are trimmed and lower-cased, with null read as empty. So " Main "
                // matches a key of "main", and a null or blank key matches the first entry whose
                // key is null or blank.
                if ((x.ConnectionKey ?? "").Trim().ToLower() == (key ?? "").Trim().ToLower())
                {
                    return x;
                }
            }
            return null;
        }
        /// <summary>
        /// Uses the same matching rules as GetByKey, applied to FriendlyConnectionName.
        /// </summary>
        public TaxDeedConnection GetByFriendlyName(string key)
        {
            foreach (var x in Connections)
            {
                if ((x.FriendlyConnectionName ?? "").Trim().ToLower() == (key ?? "").Trim().ToLower())
                {
                    return x;
                }
            }
            return null;
        }
        /// <summary>
        /// Takes one of three routes under appPath. Connections\connections.xml replaces the list.
        /// Failing that, every .xml file in Connections is appended. Without a Connections folder,
        /// a file named just "connections" with no extension replaces the list.
        /// </summary>
        public void CheckPath(string appPath)
        {
            string conn = "";
            // The trailing backslash lets the later string joins form paths, e.g. C:\App becomes
            // C:\App\Connections\connections.xml.
            if (!appPath.EndsWith("\\"))
            {
                appPath += "\\";
            }
            if (System.IO.Directory.Exists(appPath + "Connections"))
            {
                appPath += "Connections\\";
                conn = appPath + "connections.xml";
                if (System.IO.File.Exists(conn))
                {
                    TaxDeedConnections ret = TaxDeedConnections.LoadXMLFromFile(conn);
                    _connections = ret.Connections;
                }
                else
                {
                    //read all from dir
                    var allConns = System.IO.Directory.GetFiles(appPath, "*.xml");
                    //populate 
                    TaxDeedConnection newConn = null;
                    TaxDeedConnections newConns = null;
                    // Entries found here are appended to _connections without clearing it first,
                    // so entries already in the list stay there.
                    foreach (var x in allConns)
                    {
                        // A file that does not come back as a single connection is then tried as a
                        // whole collection, and each of its entries is appended.
                        newConn = TaxDeedConnection.LoadXMLFromFile(x);
                        if (newConn != null)
                        {
                            _connections.Add(newConn);
                        }
                        else
                        {
                            newConns = TaxDeedConnections.LoadXMLFromFile(x);
                            if (newConns != null)
                            {
                                foreach (var y in newConns.Connections)
                                {
                                    _connections.Add(y);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                conn = appPath + "connections";
                if (System.IO.File.Exists(conn))
                {
                    TaxDeedConnections ret = TaxDeedConnections.LoadXMLFromFile(conn);
                    _connections = ret.Connections;
                }
            }
        }
        /// <summary>
        /// Returns nothing; its results land in _connections. The bin directory is tried only when
        /// the assembly folder produced no entries.
        /// </summary>
        public void ReLoadConnections()
        {
            string fullPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            CheckPath(fullPath);
            if (_connections.Count == 0)
            {
                fullPath = System.Web.HttpRuntime.BinDirectory;
                if (fullPath != null && fullPath != "")
                {
                    if (!fullPath.EndsWith("\\"))
                    {
                        fullPath += "\\";
                    }
                    CheckPath(fullPath);
                }
            }
        }
        #endregion
        /// <summary>
        /// Starts with an empty list, so lookups and CheckPath's appends work before anything has
        /// been loaded.
        /// </summary>
        public TaxDeedConnections()
        {
            _connections = new List<TaxDeedConnection>();
        }
        #region XML
        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());

        }
        /// <summary>
        /// Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string xmlFile = ToXML();
            // The text goes to a temp file first, so the target is touched only by the overwriting
            // copy, after the whole text has been written.
            string tmp = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(tmp, xmlFile);
            System.IO.File.Copy(tmp, file, true);
            System.IO.File.Delete(tmp);

        }
        public static TaxDeedConnections LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<TaxDeedConnections>(xml);
        }
        /// <summary>
        /// Reads the whole file, then deserializes it; a missing file throws from File.ReadAllText.
        /// </summary>
        public static TaxDeedConnections LoadXMLFromFile(string file)
        {
            string s = System.IO.File.ReadAllText(file);
            return Serializer.DeserializeResponse<TaxDeedConnections>(s);
        }
        #endregion
    }
}
