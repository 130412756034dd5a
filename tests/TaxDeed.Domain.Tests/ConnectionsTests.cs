/*
 * Checks that TaxDeedConnections loads connection profiles from a Connections folder, whether they
 * are stored in a single file or in one file per profile. It also checks that the default profile
 * is found and that passwords decrypt, and it removes the folder afterwards.
 */
using System.IO;
using TaxDeed.Domain.Entities;
using Xunit;

namespace TaxDeed.Domain.Tests
{
    public class ConnectionsTests
    {
        /// <summary>
        /// Builds the XML for one profile. bool.ToString gives "True", so the value is lowercased
        /// to the form XML booleans use.
        /// </summary>
        static string Profile(string key, bool isDefault, string encryptedPassword) =>
            "<TaxDeedConnection><FriendlyConnectionName>" + key + " county</FriendlyConnectionName><ConnectionKey>" + key + "</ConnectionKey>" +
            "<ConnectionServer>db1</ConnectionServer><ConnectionDatabase>TaxDeed</ConnectionDatabase><ConnectionUserID>td</ConnectionUserID>" +
            "<UseEncryptedPassword>true</UseEncryptedPassword><ConnectionPasswordEncrypted>" + encryptedPassword + "</ConnectionPasswordEncrypted>" +
            "<DefaultConnection>" + isDefault.ToString().ToLower() + "</DefaultConnection></TaxDeedConnection>";

        // The profiles sit in a Connections folder beside the assembly, either in one connections.xml
        // or one file per profile; the flagged profile is the default and its password is decrypted.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ProfilesLoadFromTheConnectionsFolder(bool oneFile)
        {
            // The folder is emptied first so that leftover files from another run cannot add extra
            // profiles to the count.
            string dir = Path.Combine(Path.GetDirectoryName(typeof(TaxDeedConnections).Assembly.Location), "Connections");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            // Passwords are stored encrypted with WebMonitorCrypto and are expected to come back
            // decrypted.
            string test = Profile("TEST", false, WebMonitorCrypto.EncryptPlainString("t1"));
            string live = Profile("LIVE", true, WebMonitorCrypto.EncryptPlainString("s3cret"));
            if (oneFile)
                File.WriteAllText(Path.Combine(dir, "connections.xml"), "<TaxDeedConnections><Connections>" + test + live + "</Connections></TaxDeedConnections>");
            else
            {
                File.WriteAllText(Path.Combine(dir, "test.xml"), test);
                File.WriteAllText(Path.Combine(dir, "live.xml"), live);
            }

            var connections = new TaxDeedConnections();
            connections.ReLoadConnections();

            // Both layouts are expected to yield the same two profiles.
            Assert.Equal(2, connections.Connections.Count);
            Assert.Equal("LIVE", connections.GetDefaultConnection().ConnectionKey);
            Assert.Equal("s3cret", connections.GetDefaultConnection().ConnectionPasswordDecrypted);
            // " test " finds TEST, so keys are matched after trimming and without regard to case.
            // An unknown key gives null.
            Assert.Equal("t1", connections.GetByKey(" test ").ConnectionPasswordDecrypted);
            Assert.Null(connections.GetByKey("other"));
            Directory.Delete(dir, true);
        }
    }
}
