/*
 * Builds a throwaway install folder and repository under a per-instance temp root, then runs
 * Updater.exe against them. It checks two things: whether the repository was copied over, and
 * whether the program named by AppToStart was launched. Run does all the setup, so each test calls
 * it once and then inspects the install folder. xUnit creates a new instance for each test case,
 * so each case gets its own root, and Dispose deletes that root afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Updater.Tests
{
    // Runs the built Updater.exe as the README starts it: MONO_IOMAP=all xvfb-run -a mono Updater.exe.
    // It brings its own display through xvfb-run, so CI needs nothing more than mono and xvfb.
    public class UpdaterTests : IDisposable
    {
        public void Dispose() => Directory.Delete(root, true);

        readonly string root = Path.Combine(Path.GetTempPath(), "updater-test-" + Guid.NewGuid().ToString("N"));
        string Install => Path.Combine(root, "install");
        string Repository => Path.Combine(root, "repository");
        string Started => Path.Combine(root, "client-started");

        // Lays out an install folder with Updater.exe and its config, and a repository with a file in a
        // subfolder and the client named by AppToStart; a null version leaves that version file out.
        void Run(string localVersion, string repositoryVersion)
        {
            Directory.CreateDirectory(Path.Combine(Repository, "Reports"));
            Directory.CreateDirectory(Install);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string f in Directory.GetFiles(bin, "*.*"))
                if (f.EndsWith("Updater.exe") || Path.GetFileName(f).StartsWith("System.")) File.Copy(f, Path.Combine(Install, Path.GetFileName(f)));
            File.WriteAllText(Path.Combine(Install, "Updater.exe.config"), "<configuration><appSettings>" +
                "<add key=\"FileRepository\" value=\"" + Repository + "/\" /><add key=\"ApplicationVersionFile\" value=\"Version.txt\" />" +
                "<add key=\"AppToStart\" value=\"client.sh\" /></appSettings></configuration>");
            if (localVersion != null) File.WriteAllText(Path.Combine(Install, "Version.txt"), localVersion);
            if (repositoryVersion != null) File.WriteAllText(Path.Combine(Repository, "Version.txt"), repositoryVersion);
            File.WriteAllText(Path.Combine(Repository, "Reports", "Receipt.rpt"), "report");
            // The client script only touches the Started file, which is the test's sole evidence
            // that AppToStart was launched.
            File.WriteAllText(Path.Combine(Install, "client.sh"), "#!/bin/sh\ntouch " + Started + "\n");
            // The repository holds the same script, so it still exists and runs when the update
            // copies the repository over the install folder.
            File.Copy(Path.Combine(Install, "client.sh"), Path.Combine(Repository, "client.sh"));
            // File.WriteAllText gives no execute bit, so both copies are marked executable before
            // the Updater may run either one.
            Process.Start("chmod", "+x " + Install + "/client.sh " + Repository + "/client.sh").WaitForExit();

            var psi = new ProcessStartInfo("xvfb-run", "-a mono Updater.exe") { WorkingDirectory = Install, UseShellExecute = false };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi)) Assert.True(p.WaitForExit(60000), "Updater did not finish");
            // The client can still be starting after the Updater exits, so this polls for up to 50
            // × 100 ms = 5 seconds.
            for (int i = 0; i < 50 && !File.Exists(Started); i++) Thread.Sleep(100);
            Assert.True(File.Exists(Started), "the program named by AppToStart was not started");
        }

        /// <summary>
        /// Receipt.rpt exists only in the repository's Reports subfolder, so finding it shows the
        /// copy happened and included subfolders.
        /// </summary>
        bool Copied => File.Exists(Path.Combine(Install, "Reports", "Receipt.rpt"));

        [Fact]
        public void Newer_repository_is_copied_with_its_subfolders_then_the_client_starts()
        {
            Run("2026-01-01 08:00", "2026-02-01 08:00");
            Assert.True(Copied);
            // After a copy the install holds the repository's version, so the next run would
            // compare equal and not copy again.
            Assert.Equal("2026-02-01 08:00", File.ReadAllText(Path.Combine(Install, "Version.txt")));
        }

        /// <summary>
        /// A newer or equal local version means no copy. A missing version file on either side
        /// (null) means a copy.
        /// </summary>
        [Theory]
        [InlineData("2026-03-01", "2026-02-01", false)]
        [InlineData("2026-02-01", "2026-02-01", false)]
        [InlineData(null, "2026-02-01", true)]
        [InlineData("2026-03-01", null, true)]
        public void Copies_only_when_the_repository_is_newer_or_a_version_file_cannot_be_read(string local, string repository, bool copies)
        {
            Run(local, repository);
            Assert.Equal(copies, Copied);
        }
    }
}
