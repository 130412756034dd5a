/*
 * TaxDeedConnection holds the settings for one database connection, together with display and
 * login details, and saves and loads them as XML through the shared Serializer. The connection
 * password comes either from the plain ConnectionPassword or from an encrypted copy, depending on
 * UseEncryptedPassword. EncryptPasswordIfNeeded creates that encrypted copy and writes a text file
 * telling the user how to edit the connection file by hand. GetConnectionStringFull builds a SQL
 * Server connection string from these fields, and Equals compares connections only by
 * ConnectionKey.
 */
using System;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.IO;
using System.Web;
using System.Diagnostics;
using System.Security.Principal;

namespace TaxDeed.Domain.Entities
{
    [Serializable]
    public class TaxDeedConnection
    {
        #region Password encryption
        public bool UseEncryptedPassword { get; set; }
        public String ConnectionPasswordEncrypted { get; set; }
        /// <summary>
        /// Falls back to the plain ConnectionPassword when encryption is off or no encrypted value
        /// is stored. Otherwise it decrypts the stored text.
        /// </summary>
        public String ConnectionPasswordDecrypted
        {
            get
            {
                if (!UseEncryptedPassword || ConnectionPasswordEncrypted.IsEmpty())
                    return ConnectionPassword;

                return WebMonitorCrypto.DecryptPlainString(ConnectionPasswordEncrypted);
            }
        }
        /// <summary>
        /// True only when encryption is requested but no encrypted value is present yet.
        /// </summary>
        public bool NeedToSaveEncryptedConnection
        {
            get
            {
                return UseEncryptedPassword && ConnectionPasswordEncrypted.IsEmpty();
            }
        }
        /// <summary>
        /// Does nothing unless NeedToSaveEncryptedConnection is true. It stores the encrypted
        /// password on this instance but does not save the connection file. The generated
        /// instructions leave that edit to the user.
        /// </summary>
        public void EncryptPasswordIfNeeded()
        {
            if (!NeedToSaveEncryptedConnection) return;

            ConnectionPasswordEncrypted = WebMonitorCrypto.EncryptPlainString(ConnectionPassword);
            String body = "Remove the existing xml tag in the connection file:\r\n";
            body += "<ConnectionPassword>...</ConnectionPassword>\r\n\r\nReplace it with the following xml tag:\r\n";
            body += String.Format("<ConnectionPasswordEncrypted>{0}</ConnectionPasswordEncrypted>", ConnectionPasswordEncrypted);
            body += "\r\n\r\nKeep this xml tag in the connection file:\r\n<UseEncryptedPassword>true</UseEncryptedPassword>";
            // Appending ".txt" gives a different path from the one GetTempFileName created, so a
            // leftover file at that path is deleted first. The extension lets Process.Start open
            // the file as text.
            var tempfile = Path.GetTempFileName() + ".txt";
            if (File.Exists(tempfile)) File.Delete(tempfile);
            File.WriteAllText(tempfile, body);
            Process.Start(tempfile);
        }
        #endregion

        #region Core Connection Properties & Presenation Related
        public String BottomBarColor { get; set; }
        public String BottomBarTextColor { get; set; }
        public String BottomBarText { get; set; }
        public string MinWinVersion { get; set; }
        public string FriendlyConnectionName { get; set; }
        public string imageservice_endpoint_address { get; set; }
        public string TablesToAuditCheck { get; set; }
        public Int64 UserID { get; set; }
        public String UserName { get; set; }
        public String ConnectionKey { get; set; }
        public String ConnectionServer { get; set; }
        public String ConnectionDatabase { get; set; }
        public String ConnectionUserID { get; set; }
        public String ConnectionPassword { get; set; }
        public Boolean ConnectionIntegratedSecurity { get; set; }
        /// <summary>
        /// These two are static, so they are shared by all connections rather than stored per
        /// instance.
        /// </summary>
        public static Boolean ReadOnlyUser { get; set; }
        public static Boolean SkipAudit { get; set; }
        #endregion

        #region Auxiliar Properties

        public Boolean DefaultConnection { get; set; }
        public long DefaultLoginUserID { get; set; }
        public string DefaultUserName { get; set; }
        public string DefaultLocation { get; set; }
        public Boolean UseWindowsAuthentication { get; set; }
        public string Password { get; set; }
        public bool LoginAttempResult { get; set; }
        public string LoginFailureReason { get; set; }

        #endregion

        #region Core Methods
        /// <summary>
        /// Anywhere a connection is displayed through ToString, its friendly name is shown.
        /// </summary>
        public override string ToString()
        {
            return FriendlyConnectionName;
        }
        /// <summary>
        /// Uses SQL login when Password is non-blank, otherwise integrated security. Password must
        /// not be null, since Trim is called on it. The check reads Password, but the decrypted
        /// connection password is what goes into the string.
        /// </summary>
        public String GetConnectionStringFull()
        {
            String ret = String.Empty;
            // For example, server "srv" and database "db" give "Data Source=srv;Initial
            // Catalog=db;". That prefix is then followed by either "User Id=...;Password=...;" or
            // "Integrated Security=true;".
            string connection = String.Format("Data Source={0};Initial Catalog={1};", ConnectionServer, ConnectionDatabase);

            if (Password.Trim().Length > 0)
                ret = connection + "User Id=__userid__;Password=__password__;".Replace("__userid__", ConnectionUserID).Replace("__password__", ConnectionPasswordDecrypted);
            else
                ret = connection + "Integrated Security=true;";

            return ret;
        }
        public String ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }
        /// <summary>
        /// Serializing and writing to a temp file first keeps a failed serialization or write from
        /// touching the existing target file.
        /// </summary>
        public void SaveToXML(string file)
        {
            var ret_xml = ToXML();
            var tempfile = Path.GetTempFileName();
            File.WriteAllText(tempfile, ret_xml);

            // File.Copy overwrites an existing target file. The temp file is then deleted.
            File.Copy(tempfile, file, true);
            File.Delete(tempfile);
        }
        /// <summary>
        /// LoadXML and LoadXMLFromFile rebuild a connection from the XML that ToXML produces.
        /// </summary>
        public static TaxDeedConnection LoadXML(string xml)
        {
            return Serializer.DeserializeResponse<TaxDeedConnection>(xml);
        }
        public static TaxDeedConnection LoadXMLFromFile(string file)
        {
            var xml = File.ReadAllText(file);
            return Serializer.DeserializeResponse<TaxDeedConnection>(xml);
        }
        /// <summary>
        /// Two connections with the same ConnectionKey are equal even if every other field differs.
        /// Any object that is not a TaxDeedConnection, including null, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is TaxDeedConnection)
            {
                TaxDeedConnection other = (TaxDeedConnection)obj;
                return other.ConnectionKey == this.ConnectionKey;
            }
            else
                return false;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Writes the same XML that SaveToXML would produce to a new temp .txt file and passes it
        /// to Process.Start for viewing. The file is not deleted afterwards.
        /// </summary>
        public void ShowConnectionInfo()
        {
            var ret_xml = ToXML();
            var tempfile = Path.GetTempFileName() + ".txt";
            File.WriteAllText(tempfile, ret_xml);
            Process.Start(tempfile);
        }
        #endregion

       
    }
}
