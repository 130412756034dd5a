/*
 * Works as a launcher for a separate process named TaxDeed.WPF. If a copy of that process is
 * running from this updater's own folder, it tells the user and tries to bring that window
 * forward. Otherwise it compares a timestamp read from a local version file with one read from the
 * repository copy, and shows MainWindow to fetch the latest version when the repository is newer
 * or either file can't be read. It then starts the application named in the config and exits.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

namespace Updater
{
    static class Program
    {
        [DllImport("User32.dll")]
        private static extern Boolean SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {

            if(AppStillRunning())
            {
                MessageBox.Show("CyveNo is already running, cannot start again.", "CyveNo Already Running", MessageBoxButtons.OK, MessageBoxIcon.Information);

                // This repeats the lookup done in AppStillRunning, so the result can be null if
                // the process exited in between.
                Process existing = Process.GetProcessesByName("TaxDeed.WPF").FirstOrDefault(p => IsLocalInstance(p));
                if(existing != null)
                {
                    // The empty catch keeps a failed focus attempt from stopping the updater.
                    try
                    {
                        IntPtr handle = existing.MainWindowHandle;
                        SetForegroundWindow(handle);
                        ShowWindowAsync(handle, 1);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                if(NeedsUpdate())
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    MainWindow launcher = new MainWindow();
                    launcher.Show();
                    // Messages are pumped before and after the pause so the form paints before the
                    // synchronous GetLatestVersion call occupies this thread.
                    Application.DoEvents();
                    Thread.Sleep(500);
                    Application.DoEvents();
                    launcher.GetLatestVersion();

                    Application.DoEvents();
                    Thread.Sleep(500);
                    Application.DoEvents();
                }

                // This runs whether or not an update happened.
                StartApp();
            }
        }
        private static bool NeedsUpdate()
        {
            Configuration configFile = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
            string networkRepository = string.Empty;
            // The value is joined directly to the file name further down, so it must end with a
            // path separator.
            networkRepository = configFile.AppSettings.Settings["FileRepository"].Value;

            string localDate = string.Empty;
            DateTime localDateTime;
            string networkDate = string.Empty;
            DateTime networkDateTime;

            //read local date/time
            try
            {
                string verFile = Application.StartupPath + "\\" + configFile.AppSettings.Settings["ApplicationVersionFile"].Value;
                using (FileStream fs = new FileStream(verFile, FileMode.Open, FileAccess.Read))
                using (StreamReader sr = new StreamReader(fs))
                {
                    sr.BaseStream.Seek(0, SeekOrigin.Begin);
                    localDate = sr.ReadToEnd().Trim();
                    sr.Close();
                    // The TryParse result is ignored, so text that fails to parse leaves the value
                    // at DateTime.MinValue.
                    DateTime.TryParse(localDate, out localDateTime);
                }
            }
            catch
            {
                // A missing or unreadable local version file forces an update.
                return true;
            }

            //read network date/time
            try
            {
                string verFile = networkRepository + configFile.AppSettings.Settings["ApplicationVersionFile"].Value;
                using (FileStream fs = new FileStream(verFile, FileMode.Open, FileAccess.Read))
                using (StreamReader sr = new StreamReader(fs))
                {
                    sr.BaseStream.Seek(0, SeekOrigin.Begin);
                    networkDate = sr.ReadToEnd().Trim();
                    sr.Close();
                    DateTime.TryParse(networkDate, out networkDateTime);
                }
            }
            catch
            {
                return true;
            }


            // If the local file holds unparseable text, MinValue is less than any network date and
            // an update runs. If the network file is unparseable, local < MinValue is false and
            // the update is skipped.
            return (localDateTime < networkDateTime);
        }

        private static bool AppStillRunning()
        {
            return !(Process.GetProcessesByName("TaxDeed.WPF").FirstOrDefault(p => IsLocalInstance(p)) == null);
        }

        private static bool IsLocalInstance(Process p)
        {
            try
            {
                // MainModule can throw for processes this one can't inspect, and those are treated
                // as not local.
                return p.MainModule.FileName.StartsWith(Application.StartupPath, StringComparison.InvariantCultureIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
        
        private static void StartApp()
        {
            try
            {
                Configuration configFile = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
                // The executable path is resolved relative to the updater's own folder.
                Process.Start(Application.StartupPath + "\\" + configFile.AppSettings.Settings["AppToStart"].Value);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Error Launching Application", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // This is reached after a launch and after a launch error alike.
            Application.Exit();
        }
    }
}
