/*
 * Copies the folder named by the FileRepository app setting into the application's startup folder,
 * recursing into subfolders and showing progress on the form. GetLatestVersion starts the copy.
 * GetFiles walks each directory and adds its file count to the progress bar maximum, which the
 * Load handler resets to zero. All work runs on the UI thread, so the DoEvents calls keep the form
 * repainting.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace Updater
{
    public partial class MainWindow : Form
    {
        public MainWindow()
        {
            InitializeComponent();
        }
        private void GetFiles(string networkPath, string localPath)
        {
            try
            {
                DirectoryInfo dirSource = new DirectoryInfo(networkPath);
                pbCopyStatus.Minimum = 0;

                // The maximum grows as each directory is visited, counting only that directory's
                // direct files: a root with 3 files and one subfolder with 2 gives 3, then 5.
                if (pbCopyStatus.Maximum > 0)
                    pbCopyStatus.Maximum = pbCopyStatus.Maximum + dirSource.GetFiles().Length;
                else
                    pbCopyStatus.Maximum = dirSource.GetFiles().Length;

                FileSystemInfo[] arrFileInfo;
                arrFileInfo = dirSource.GetFileSystemInfos();
                foreach (FileSystemInfo fi in arrFileInfo)
                {
                    try
                    {
                        if ((fi.Attributes & FileAttributes.Directory) == 0) //copy file
                        {
                            string destination = localPath + "\\" + Path.GetFileName(fi.FullName);
                            try
                            {
                                File.Copy(fi.FullName, destination, true);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Unable to copy " + Path.GetFileName(fi.FullName) + ": " + ex.Message, "Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                // The rethrow is caught by the per-entry catch below, so after the
                                // message the loop moves on to the next entry.
                                throw;
                            }
                            Application.DoEvents();
                            this.lblCopyPrefix.Text = Path.GetFileName(fi.FullName);
                            Application.DoEvents();
                            this.pbCopyStatus.Increment(1);
                            Application.DoEvents();
                        }
                        else //folder
                        {
                            string localSubfolder = (localPath.EndsWith("\\") ? localPath : localPath + "\\");
                            localSubfolder += Path.GetFileName(fi.FullName);

                            Directory.CreateDirectory(localSubfolder);
                            // The recursive call handles its own read errors in its outer catch,
                            // so one unreadable subfolder does not stop its siblings.
                            GetFiles(fi.FullName, localSubfolder);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to read " + networkPath + ": " + ex.Message, "Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        public void GetLatestVersion()
        {
            Application.UseWaitCursor = true;
            string repositoryPath = string.Empty;
            repositoryPath = ConfigurationManager.AppSettings["FileRepository"];
            // GetFiles catches its own exceptions, so the wait cursor is reset even when copying
            // fails.
            GetFiles(repositoryPath, Application.StartupPath);
            Application.UseWaitCursor = false;
        }
        private void LauncherForm_Load(object sender, EventArgs e)
        {
            // Zero makes the first GetFiles call set the maximum to the root's file count.
            this.pbCopyStatus.Maximum = 0;
            Application.DoEvents();
        }
    }
}
