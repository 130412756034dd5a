/*
 * Checks FTPWrap's upload, download and delete against a real server process on the loopback
 * interface, each test with its own temporary site. The constructor lays out the site. Start
 * launches python3 on a free port and returns once the server accepts connections. Dispose kills
 * the process and removes the folder. Both tests end in UploadDownloadAndDelete, which runs the
 * three calls in order and then checks the files the server left on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FTP;
using Xunit;

namespace TaxDeed.Infrastructure.CrossCutting.Tests
{
    /// <summary>
    /// FTPWrap against an auction site on this machine: an FTP server (Debian's python3-pyftpdlib) or an
    /// SFTP server (python3-asyncssh), started on a free loopback port and serving a temporary folder.
    /// </summary>
    public class FTPWrapTests : IDisposable
    {
        /// <summary>
        /// Text of a finished auction file; the download is expected to return exactly this for
        /// auction1.xml.
        /// </summary>
        private const string Finished = "<taxdeedauction><case/></taxdeedauction>";
        /// <summary>The key Setting.OnlineAuctionSourceFTPSSHKey gives when none is set, so the providers always pass a key.</summary>
        private const string DefaultSSHKey = "ssh-rsa 2048 98:3c:bd:7d:ac:ae:3a:16:14:3b:3d:ce:7c:0b:05:fe";
        /// <summary>
        /// Runs as a separate process and makes new host keys at each start. It accepts one user
        /// name and password and confines clients to the folder passed as its second argument. It
        /// prints the RSA key's fingerprint, minus its four-character prefix, in the same layout as
        /// DefaultSSHKey, then serves until killed.
        /// </summary>
        private const string SftpServer = @"import asyncio, sys, asyncssh
port, root = int(sys.argv[1]), sys.argv[2]
keys = [asyncssh.generate_private_key('ssh-ed25519'), asyncssh.generate_private_key('ssh-rsa', 2048)]
class Server(asyncssh.SSHServer):
    def begin_auth(self, username): return True
    def password_auth_supported(self): return True
    def validate_password(self, username, password): return (username, password) == ('auction', 'secret')
async def main():
    await asyncssh.listen('127.0.0.1', port, server_host_keys=keys, server_factory=Server, sftp_factory=lambda chan: asyncssh.SFTPServer(chan, chroot=root))
    print('ssh-rsa 2048 ' + keys[1].get_fingerprint('md5')[4:], flush=True)
    await asyncio.Future()
asyncio.run(main())
";
        /// <summary>
        /// A new folder per instance; xUnit builds one instance per test, so tests share no files.
        /// </summary>
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ftpwrap-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly string _site;
        /// <summary>
        /// Filled from the server's standard error on another thread, hence the locks around it.
        /// </summary>
        private readonly StringBuilder _serverErrors = new StringBuilder();
        private Process _server;

        public FTPWrapTests()
        {
            _site = Directory.CreateDirectory(Path.Combine(_root, "site")).FullName;
            Directory.CreateDirectory(Path.Combine(_site, "in"));
            Directory.CreateDirectory(Path.Combine(_site, "out"));
            File.WriteAllText(Path.Combine(_site, "out", "auction1.xml"), Finished);
            // Has no closing tag, the end marker Download is given, so the test expects it neither
            // returned nor deleted.
            File.WriteAllText(Path.Combine(_site, "out", "auction2.xml"), "<taxdeedauction><case/>");
            // Complete, but without the "auction" name prefix, so it is expected to stay as well.
            File.WriteAllText(Path.Combine(_site, "out", "payment1.xml"), Finished);
        }

        public void Dispose()
        {
            if (_server != null && !_server.HasExited)
                _server.Kill();
            _server?.WaitForExit();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void AnFtpUrlIsReachedOverFtpWhateverTheSSHKey()
        {
            int port = Start("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d " + _site + " -u auction -P secret");

            // DefaultSSHKey matches no server here, yet the FTP calls are expected to succeed.
            UploadDownloadAndDelete(FTPSettings.Create("ftp://127.0.0.1:" + port, "auction", "secret", DefaultSSHKey, false, true));
        }

        [Fact]
        public void AnyOtherUrlIsReachedOverSftpAndOnlyAServerWithTheSSHKeyIsTrusted()
        {
            string script = Path.Combine(_root, "sftp.py");
            File.WriteAllText(script, SftpServer);
            int port = Start(script + " {0} " + _site);
            // Blocks until the script is listening and has printed its fingerprint, the one key
            // this server is accepted with.
            string hostKey = _server.StandardOutput.ReadLine();

            // With a key the server does not present, the delete must throw, and the file still
            // being there shows nothing was removed first.
            Assert.ThrowsAny<Exception>(() => FTPWrap.Delete(FTPSettings.Create("sftp://127.0.0.1:" + port, "auction", "secret", DefaultSSHKey, false, false), "/out/auction1.xml"));
            Assert.True(File.Exists(Path.Combine(_site, "out", "auction1.xml")));
            // The URL carries no scheme, and the SFTP server is still reached.
            UploadDownloadAndDelete(FTPSettings.Create("127.0.0.1:" + port, "auction", "secret", hostKey, false, false));
        }

        private void UploadDownloadAndDelete(FTPSettings settings)
        {
            string local = Path.Combine(_root, "cases.xml");
            File.WriteAllText(local, "<cases/>");

            FTPWrap.Upload(settings, local, "/in/cases.xml");
            var files = FTPWrap.Download(settings, "/out/", "auction", "</taxdeedauction>");
            FTPWrap.Delete(settings, "/out/" + files.Single().FileName);

            Assert.Equal("<cases/>", File.ReadAllText(Path.Combine(_site, "in", "cases.xml")));
            Assert.Equal("auction1.xml", files.Single().FileName);
            Assert.Equal(Finished, files.Single().Data);
            // Sorted because Directory.GetFiles gives no fixed order; only the downloaded
            // auction1.xml is gone.
            Assert.Equal(new[] { "auction2.xml", "payment1.xml" }, Directory.GetFiles(Path.Combine(_site, "out")).Select(Path.GetFileName).OrderBy(n => n));
        }

        /// <summary>Starts Debian's python3 with the arguments ({0} the port) and waits until the server listens.</summary>
        private int Start(string arguments)
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so python3 can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            _server = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format(arguments, port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            _server.ErrorDataReceived += (sender, e) => { lock (_serverErrors) _serverErrors.AppendLine(e.Data); };
            _server.BeginErrorReadLine();
            // Polls every 100 ms until a connection succeeds. A refused connection is retried only
            // while the server is alive and less than 30 seconds have passed; otherwise the
            // server's standard error is reported.
            for (var wait = Stopwatch.StartNew(); ; Thread.Sleep(100))
            {
                try
                {
                    using (var client = new TcpClient())
                        client.Connect(IPAddress.Loopback, port);
                    return port;
                }
                catch (SocketException) when (!_server.HasExited && wait.Elapsed < TimeSpan.FromSeconds(30))
                {
                }
                catch (SocketException)
                {
                    lock (_serverErrors)
                        throw new InvalidOperationException("The test server did not start: " + _serverErrors);
                }
            }
        }
    }
}
