using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.FTP
{
    /// <summary>
    /// Runs the enclosed file work (a UNC share) as another Windows account until disposed. Off Windows
    /// there are no Windows accounts and the work runs as the current user.
    /// </summary>
    public class Impersonator : IDisposable
    {
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string user, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        private const int LogonNewCredentials = 9, ProviderWinNT50 = 3;
        private readonly WindowsImpersonationContext _context;
        private readonly IntPtr _token;

        public Impersonator(string user, string domain, string password)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            if (!LogonUser(user, domain, password, LogonNewCredentials, ProviderWinNT50, out _token))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            _context = WindowsIdentity.Impersonate(_token);
        }

        public void Dispose()
        {
            if (_context == null) return;
            _context.Undo();
            CloseHandle(_token);
        }
    }
}
