using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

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

        public static void Upload(FTPSettings settings, string localFile, string remotePath)
        {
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
            var names = ReadText(Request(settings, folder, WebRequestMethods.Ftp.ListDirectory))
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => Path.GetFileName(n.Trim()))
                .Where(n => n.IndexOf(fileNameContains, StringComparison.OrdinalIgnoreCase) >= 0);
            return names.Select(n => new FTPFile { FileName = n, Data = ReadText(Request(settings, folder + n, WebRequestMethods.Ftp.DownloadFile)) })
                .Where(f => string.IsNullOrEmpty(endMarker) || f.Data.Contains(endMarker))
                .ToList();
        }

        public static void Delete(FTPSettings settings, string remotePath)
        {
            Request(settings, remotePath, WebRequestMethods.Ftp.DeleteFile).GetResponse().Close();
        }
    }
}
