using System;
using System.Runtime.InteropServices;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    /// <summary>
    /// The netapi32 calls that ComputerDomainMembershipScript makes.
    /// </summary>
    internal static class NativeMethods
    {
        internal enum NetJoinStatus
        {
            NetSetupUnknownStatus = 0,
            NetSetupUnjoined,
            NetSetupWorkgroupName,
            NetSetupDomainName
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int NetGetJoinInformation(string server, out IntPtr domain, out NetJoinStatus status);

        [DllImport("netapi32.dll")]
        internal static extern int NetApiBufferFree(IntPtr buffer);
    }
}
