/*
 * Appends timestamped lines to a per-day text log file, but only when the app settings turn
 * logging on. IsLoggingOn reads the logging flag and the log path from configuration once and
 * caches them in static fields. LogPath uses that cached path, so it sees a configured path only
 * after IsLoggingOn has run; LogInfo makes sure of this by calling IsLoggingOn first. Each line
 * starts with the current time and the program's memory usage.
 */
using System;
using System.Configuration;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities.OSVersion;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Logging
{
    public static class TraceLogging
    {
        private static bool _loggingOn = false;
        private static bool _settingLoaded = false;
        private static String _path = "";
        
        public static bool IsLoggingOn()
        {
            // The settings are read only once, so later changes to them are not picked up.
            if (_settingLoaded == false)  // only load once
            {
                string logging = ConfigurationManager.AppSettings["logging"];
                // A missing key, or any value other than "true" in any letter case, leaves logging
                // off.
                if (logging == null || logging.ToLower() != "true")
                {
                    _loggingOn = false;
                }
                else
                {
                    _loggingOn = true;
                }

                string path = ConfigurationManager.AppSettings["logpath"];
          
                _path = (path ?? "").Trim();
 
                _settingLoaded = true;
            }

            return _loggingOn;
        }

        public static string LogPath()
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // A configured logpath is used in place of the local application data default.
            if ( (_path ??"" ).Trim()   != "")
            {
                return _path;
            }

            if (folderPath.Length > 0)
            {
                if (folderPath.Substring(0, 1) != @"\")
                {
                    folderPath += "\\";
                }
            }

            folderPath += @"TaxDeed\AppLogs\";

            return folderPath;

        }

        public static void LogInfo(string info)
        {
            try
            {
                if (IsLoggingOn() == false)
                {
                    return;
                }

                string folderName = LogPath();

                if (Directory.Exists(folderName) == false)
                {
                    Directory.CreateDirectory(folderName);
                }

                // Makes one file per day, named "applog " plus the yyyy-MM-dd date and ".txt". The
                // backslash is added here even when the folder already ends in one.
                string appLogfile = folderName + @"\applog " + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";

                string programMemory = OSVersionInfo.ProgramMemoryUsage();

                info = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff") + "  " + programMemory + "  " + info;

                StreamWriter sw;

                if (File.Exists(appLogfile))
                {
                    sw = File.AppendText(appLogfile);
                }
                else
                {
                    sw = File.CreateText(appLogfile);
                }

                sw.WriteLine(info);
                sw.Close();
                sw.Dispose();
                sw = null;

            }
            catch (Exception)     
            {
  
            }

        }
    }
}
