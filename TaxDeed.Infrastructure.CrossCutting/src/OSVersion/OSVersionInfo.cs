/*
 * Gathers workstation and process facts as display strings or SoftwareArchitecture values. Most
 * string answers go through Safe, which turns a null or any exception into "Unknown", and sizes go
 * through Megabytes. OS name and memory come from a new VisualBasic ComputerInfo on each read, and
 * drive figures come from the drive holding the program's folder. The rest comes from Environment,
 * the current process, loaded assemblies, the primary screen and WMI.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.OSVersion
{
    public enum SoftwareArchitecture { Unknown = 0, Bit32 = 1, Bit64 = 2 }

    /// <summary>
    /// Facts about the workstation and the running program, for the workstation record and the log.
    /// Each answer falls back to "Unknown" where the machine cannot tell.
    /// </summary>
    public static class OSVersionInfo
    {
        private static string Safe(Func<string> get)
        {
            try { return get() ?? "Unknown"; }
            catch (Exception) { return "Unknown"; }
        }

        /// <summary>
        /// 1048576 is 1024 x 1024, so 8589934592 bytes gives "8192 MB". Math.Round rounds halves to
        /// the even number.
        /// </summary>
        private static string Megabytes(double bytes) { return Math.Round(bytes / 1048576.0) + " MB"; }

        private static Microsoft.VisualBasic.Devices.ComputerInfo Computer { get { return new Microsoft.VisualBasic.Devices.ComputerInfo(); } }

        public static string Name { get { return Safe(() => Computer.OSFullName); } }
        public static string Edition { get { return Safe(() => Environment.OSVersion.Platform.ToString()); } }
        public static string ServicePack { get { return Environment.OSVersion.ServicePack; } }
        public static string VersionString { get { return Environment.OSVersion.Version.ToString(); } }
        /// <summary>
        /// Reports the operating system's bitness, the same value as OSBits, not the processor's
        /// own.
        /// </summary>
        public static SoftwareArchitecture ProcessorBits { get { return OSBits; } }
        public static SoftwareArchitecture OSBits { get { return Environment.Is64BitOperatingSystem ? SoftwareArchitecture.Bit64 : SoftwareArchitecture.Bit32; } }
        /// <summary>
        /// Gives Bit32 for a 32-bit process even on a 64-bit OS.
        /// </summary>
        public static SoftwareArchitecture ProgramBits { get { return Environment.Is64BitProcess ? SoftwareArchitecture.Bit64 : SoftwareArchitecture.Bit32; } }

        public static string ComputerName() { return Environment.MachineName; }
        public static string DomainName() { return Environment.UserDomainName; }
        public static string NetworkLogin() { return Environment.UserName; }

        public static string GetScreenSize()
        {
            // Width x height of the primary screen in pixels, for example "1920x1080".
            return Safe(() => { var b = System.Windows.Forms.Screen.PrimaryScreen.Bounds; return b.Width + "x" + b.Height; });
        }

        public static string TotalMemory() { return Safe(() => Megabytes(Computer.TotalPhysicalMemory)); }
        public static string AvailMemory() { return Safe(() => Megabytes(Computer.AvailablePhysicalMemory)); }
        /// <summary>
        /// Measures the drive that holds the program's base folder; for example, "C:\Apps\" gives
        /// the drive "C:\".
        /// </summary>
        public static string TotalDriveSpace() { return Safe(() => Megabytes(new DriveInfo(Path.GetPathRoot(RunFromPath())).TotalSize)); }
        public static string AvailableDriveSpace() { return Safe(() => Megabytes(new DriveInfo(Path.GetPathRoot(RunFromPath())).AvailableFreeSpace)); }
        public static string ProgramMemoryUsage() { return Safe(() => Megabytes(Process.GetCurrentProcess().WorkingSet64)); }
        public static string RunFromPath() { return AppDomain.CurrentDomain.BaseDirectory; }
        public static string GetNetFrameWorkVersion() { return Environment.Version.ToString(); }

        /// <summary>Version of the report engine loaded into the program, if any.</summary>
        public static string CrystalVersion()
        {
            // Takes the first loaded assembly whose name begins with "CrystalDecisions". If none
            // is loaded the result is null, which Safe shows as "Unknown".
            return Safe(() => AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("CrystalDecisions")).Select(a => a.GetName().Version.ToString()).FirstOrDefault());
        }

        /// <summary>
        /// An unset PROCESSOR_IDENTIFIER shows as "Unknown" before the core count.
        /// </summary>
        public static string CPU() { return Safe(() => (Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "Unknown") + ", " + Environment.ProcessorCount + " cores"); }

        public static string GraphicsCard()
        {
            // Asks WMI for every video controller and joins their names with ", ".
            return Safe(() => string.Join(", ", new System.Management.ManagementObjectSearcher("SELECT Name FROM Win32_VideoController").Get().Cast<System.Management.ManagementObject>().Select(o => o["Name"])));
        }
    }
}
