namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Enables a privilege on the current process's token while it lives, and puts the privilege
    /// back as it was when disposed.
    /// </summary>
    public sealed class ProcessPrivilegeEnabler : IDisposable
    {
        private const uint TOKEN_ADJUST_PRIVILEGES = 0x0020;
        private const uint TOKEN_QUERY = 0x0008;
        private const uint SE_PRIVILEGE_ENABLED = 0x00000002;
        private const int ERROR_NOT_ALL_ASSIGNED = 1300;

        private IntPtr token;
        private TOKEN_PRIVILEGES previousState;
        private bool disposed;

        public ProcessPrivilegeEnabler(string privilegeName)
        {
            if (string.IsNullOrEmpty(privilegeName))
            {
                throw new ArgumentNullException("privilegeName");
            }

            if (!OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            try
            {
                var newState = new TOKEN_PRIVILEGES { PrivilegeCount = 1, Attributes = SE_PRIVILEGE_ENABLED };
                if (!LookupPrivilegeValue(null, privilegeName, out newState.Luid))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                uint returnLength;
                previousState = new TOKEN_PRIVILEGES();
                bool adjusted = AdjustTokenPrivileges(token, false, ref newState, (uint)Marshal.SizeOf(typeof(TOKEN_PRIVILEGES)), ref previousState, out returnLength);
                int error = Marshal.GetLastWin32Error();
                if (!adjusted || error == ERROR_NOT_ALL_ASSIGNED)
                {
                    // The token does not hold the privilege at all.
                    throw new Win32Exception(error);
                }

                Trace.WriteLine(string.Format("[ProcessPrivilegeEnabler] {0} enabled", privilegeName));
            }
            catch
            {
                CloseHandle(token);
                token = IntPtr.Zero;
                throw;
            }
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            if (token != IntPtr.Zero)
            {
                // previousState holds only the privileges that were changed, as they were before.
                var none = new TOKEN_PRIVILEGES();
                uint returnLength;
                AdjustTokenPrivileges(token, false, ref previousState, (uint)Marshal.SizeOf(typeof(TOKEN_PRIVILEGES)), ref none, out returnLength);
                CloseHandle(token);
                token = IntPtr.Zero;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct TOKEN_PRIVILEGES
        {
            public uint PrivilegeCount;
            public LUID Luid;
            public uint Attributes;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool LookupPrivilegeValue(string systemName, string name, out LUID luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, [MarshalAs(UnmanagedType.Bool)] bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState, uint bufferLength, ref TOKEN_PRIVILEGES previousState, out uint returnLength);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
