/*
 * Puts the local machine's identity into a telemetry header: its host name, the name the resolver
 * returns for "localhost", and the security identifiers found for the host name and for the host
 * name followed by "$". Utility wraps the advapi32 calls that turn an account name into a SID
 * string. The provider calls it twice and adds a key only for each lookup that succeeds.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Telemetry.HeaderGeneration
{
    internal class Utility
    {
        const int NO_ERROR = 0;
        const int ERROR_INSUFFICIENT_BUFFER = 122;
        // ReSharper disable once InconsistentNaming
        const int ERROR_INVALID_FLAGS = 1004;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool LookupAccountName(
            string lpSystemName, string lpAccountName,
            [MarshalAs(UnmanagedType.LPArray)] byte[] Sid,
            ref uint cbSid,
            StringBuilder ReferencedDomainName,
            ref uint cchReferencedDomainName,
            out SID_NAME_USE peUse);

        [DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool ConvertSidToStringSid(
            [MarshalAs(UnmanagedType.LPArray)] byte[] pSID,
            out IntPtr ptrSid);

        [DllImport("kernel32.dll")]
        static extern IntPtr LocalFree(IntPtr hMem);

        enum SID_NAME_USE
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer
        }

        /// <summary>
        /// Uses the two-call pattern. The first LookupAccountName call passes no SID buffer and a
        /// size of zero, so Windows writes the sizes it needs into cbSid and
        /// cchReferencedDomainName. The second call fills buffers of those sizes. Any other error
        /// ends with false and an empty string.
        /// </summary>
        public static bool TryGetSid(String accountName, out string sidString)
        {
            var Sid = default(Byte[]);
            var cbSid = 0u;
            var referencedDomainName = new StringBuilder();
            var cchReferencedDomainName = (UInt32)referencedDomainName.Capacity;
            SID_NAME_USE sidUse;

            int err = NO_ERROR;
            if (!LookupAccountName(null, accountName, Sid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out sidUse))
            {
                err = Marshal.GetLastWin32Error();
                // Only these two error codes lead to the sized retry. With any other code err
                // stays non-zero and the method falls through to the failure path.
                if (err == ERROR_INSUFFICIENT_BUFFER || err == ERROR_INVALID_FLAGS)
                {
                    Sid = new Byte[cbSid];
                    referencedDomainName.EnsureCapacity((int)cchReferencedDomainName);
                    err = NO_ERROR;
                    if (!LookupAccountName(null, accountName, Sid, ref cbSid, referencedDomainName, ref cchReferencedDomainName, out sidUse))
                        err = Marshal.GetLastWin32Error();
                }
            }
            if (err == NO_ERROR)
            {
                IntPtr sidPtr;
                if (!ConvertSidToStringSid(Sid, out sidPtr))
                {
                    err = Marshal.GetLastWin32Error();
                }
                else
                {
                    sidString = Marshal.PtrToStringAuto(sidPtr);
                    // ConvertSidToStringSid allocates the string with LocalAlloc, so it is
                    // released here once it has been copied into a managed string.
                    LocalFree(sidPtr);
                    return true;
                }
            }
            sidString = String.Empty;
            return false;
        }
    }

    [Export(typeof(IHeaderProvider))]
    public class EnvironmentHeaderProvider : IHeaderProvider
    {
        public bool GetIsRolePresent()
        {
            return true;
        }

        public void PopulateHeader(Header header, PackageContext context)
        {
            header.Add("Environment.MachineName", Dns.GetHostName());
            header.Add("Environment.Fqdn", Dns.GetHostEntry("localhost").HostName);

            string localSid;
            if (Utility.TryGetSid(Dns.GetHostName(), out localSid))
            {
                header.Add("Environment.LocalSid", localSid);
            }
            // A name ending in "$" is the form Windows gives a computer's own account in a domain,
            // so this lookup yields the machine account's SID under a separate key.
            if (Utility.TryGetSid(Dns.GetHostName() + "$", out localSid))
            {
                header.Add("Environment.DomainSid", localSid);
            }
        }
    }
}
