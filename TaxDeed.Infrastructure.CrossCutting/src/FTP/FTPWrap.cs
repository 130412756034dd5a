using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Renci.SshNet;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.FTP
{
    /// <summary>Where and how to reach the online auction's FTP site.</summary>
    public class FTPSettings
    {
        public string Url { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string SSHKey { get; set; }
        public bool UseSSL { get; set; }
        public bool UsePassive { get; set; }

        public static FTPSettings Create(string url, string user, string password, string sshKey, bool useSSL, bool usePassive)
        {
            return new FTPSettings { Url = url, User = user, Password = password, SSHKey = sshKey, UseSSL = useSSL, UsePassive = usePassive };
        }
    }

    /// <summary>A file read from the site: its name and its text.</summary>
    public class FTPFile
    {
        public string FileName { get; set; }
        public string Data { get; set; }
    }

    public static class FTPWrap
    {
        private static FtpWebRequest Request(FTPSettings settings, string path, string method)
        {
            var request = (FtpWebRequest)WebRequest.Create(settings.Url.TrimEnd('/') + "/" + path.TrimStart('/'));
            request.Method = method;
            request.Credentials = new NetworkCredential(settings.User, settings.Password);
            request.EnableSsl = settings.UseSSL;
            request.UsePassive = settings.UsePassive;
            return request;
        }

        private static string ReadText(FtpWebRequest request)
        {
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Connects over SFTP to the Url's host (port 22 unless the Url names one) with the user and password,
        /// trusting only the server whose host key has SSHKey's fingerprint, given as "ssh-rsa 2048 xx:xx:..."
        /// (MD5) or with the SHA-256 fingerprint in base64; only host keys of SSHKey's type are asked for.
        /// </summary>
        private static SftpClient Sftp(FTPSettings settings)
        {
            var uri = SftpUri(settings);
            var client = new SftpClient(uri.Host, uri.IsDefaultPort ? 22 : uri.Port, settings.User, settings.Password);
            string[] key = settings.SSHKey.Trim().Split(' ');
            foreach (var algorithm in client.ConnectionInfo.HostKeyAlgorithms.Keys.ToList())
                if (key.Length > 1 && algorithm != key[0] && !(key[0] == "ssh-rsa" && algorithm.StartsWith("rsa-sha2-")))
                    client.ConnectionInfo.HostKeyAlgorithms.Remove(algorithm);
            client.HostKeyReceived += (sender, e) => e.CanTrust = key.Last() == e.FingerPrintMD5 || key.Last().TrimEnd('=') == e.FingerPrintSHA256;
            client.Connect();
            return client;
        }

        /// <summary>An ftp:// Url is reached over FTP, any other Url (sftp:// or a bare host) over SFTP.</summary>
        private static bool IsSftp(FTPSettings settings)
        {
            return SftpUri(settings).Scheme != Uri.UriSchemeFtp;
        }

        private static Uri SftpUri(FTPSettings settings)
        {
            return new Uri(settings.Url.Contains("://") ? settings.Url : "sftp://" + settings.Url);
        }

        /// <summary>The path below the Url's own path, relative to the user's home folder as FTP's paths are to the login folder.</summary>
        private static string SftpPath(FTPSettings settings, string path)
        {
            return (SftpUri(settings).AbsolutePath.Trim('/') + "/" + path.TrimStart('/')).TrimStart('/');
        }

        /// <summary>Reads the named files whose name contains fileNameContains and whose text holds endMarker.</summary>
        private static List<FTPFile> Read(IEnumerable<string> names, string fileNameContains, string endMarker, Func<string, string> read)
        {
            return names.Where(n => n.IndexOf(fileNameContains, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(n => new FTPFile { FileName = n, Data = read(n) })
                .Where(f => string.IsNullOrEmpty(endMarker) || f.Data.Contains(endMarker))
                .ToList();
        }

        public static void Upload(FTPSettings settings, string localFile, string remotePath)
        {
            if (IsSftp(settings))
            {
                using (var client = Sftp(settings))
                using (var file = File.OpenRead(localFile))
                    client.UploadFile(file, SftpPath(settings, remotePath));
                return;
            }
            var request = Request(settings, remotePath, WebRequestMethods.Ftp.UploadFile);
            byte[] data = File.ReadAllBytes(localFile);
            using (var stream = request.GetRequestStream())
                stream.Write(data, 0, data.Length);
            request.GetResponse().Close();
        }

        /// <summary>
        /// Reads every file of the folder whose name contains fileNameContains; a file whose text lacks
        /// endMarker is still being written by the site and is left for a later call.
        /// </summary>
        public static List<FTPFile> Download(FTPSettings settings, string remoteFolder, string fileNameContains, string endMarker)
        {
            string folder = remoteFolder.TrimEnd('/') + "/";
            if (IsSftp(settings))
                using (var client = Sftp(settings))
                    return Read(client.ListDirectory(SftpPath(settings, folder)).Where(f => f.IsRegularFile).Select(f => f.Name),
                        fileNameContains, endMarker, n => client.ReadAllText(SftpPath(settings, folder + n)));
            var names = ReadText(Request(settings, folder, WebRequestMethods.Ftp.ListDirectory))
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => Path.GetFileName(n.Trim()));
            return Read(names, fileNameContains, endMarker, n => ReadText(Request(settings, folder + n, WebRequestMethods.Ftp.DownloadFile)));
        }

        public static void Delete(FTPSettings settings, string remotePath)
        {
            if (IsSftp(settings))
            {
                using (var client = Sftp(settings))
                    client.DeleteFile(SftpPath(settings, remotePath));
                return;
            }
            Request(settings, remotePath, WebRequestMethods.Ftp.DeleteFile).GetResponse().Close();
        }
    }
}
