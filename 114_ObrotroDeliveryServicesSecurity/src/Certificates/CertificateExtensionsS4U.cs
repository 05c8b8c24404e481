/*
 * Gets a Windows identity for the user mapped to an X.509 certificate by asking the Local Security
 * Authority for a Kerberos certificate service-for-user logon. GetWindowsIdentity wraps the
 * certificate in a KerberosCertificateS4U buffer and passes it to LogonUser. LogonUser connects to
 * the LSA, resolves the Kerberos package ID, builds a token source and submits the buffer as a
 * network logon. The token handle it returns becomes a WindowsIdentity and is then closed, while
 * the LSA connection and the profile buffer are closed inside LogonUser. The LSA calls report
 * NTSTATUS codes, where a negative int means failure; these are converted to Win32 error codes and
 * thrown as Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Obrotro.DeliveryServices.Security.Native;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Certificates
{
    public static class CertificateExtensionsS4U
    {
        /// <summary>
        /// Counted ANSI string for the LSA calls: Length counts the characters without the
        /// terminator and MaxLength adds one for it, so "Kerberos" gives 8 and 9.
        /// </summary>
        private struct LSA_STRING
        {
            public UInt16 Length;
            public UInt16 MaxLength;
            [MarshalAs(UnmanagedType.LPStr)]
            public string Buffer;
            public LSA_STRING(string buffer)
            {
                Length = (UInt16)buffer.Length;
                MaxLength = (UInt16)(buffer.Length + 1);
                Buffer = buffer;
            }
        }

        private struct LUID
        {
            public UInt32 LowPart;
            public UInt32 HighPart;
        }

        /// <summary>
        /// Source stamped on the new logon token: an eight-character name plus the locally unique
        /// identifier that GetTokenSource fills in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct TOKEN_SOURCE
        {
            public const int TOKEN_SOURCE_LENGTH = 8;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TOKEN_SOURCE_LENGTH)]
            public char[] Name;
            public LUID SourceIdentifier;
        }

        private enum SecurityLogonType
        {
            Interactive = 2, // The security principal is logging on as an interactive user.
            Network = 3, // The security principal is logging using a network.
            Batch = 4, // The logon is for a batch process.
            Service = 5, // The logon is for a service account.
            Proxy = 6, // Undocumented Win7: Indicates a proxy logon //http://msdn.microsoft.com/en-us/library/windows/desktop/aa378184.aspx
            Unlock = 7 // The logon is an attempt to unlock a workstation.
        }

        /// <summary>
        /// Receives the quota limits that LsaLogonUser reports; every field is pointer-sized, so
        /// the struct's size follows the process bitness.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct QUOTA_LIMITS
        {
            public IntPtr PagedPoolLimit;
            public IntPtr NonPagedPoolLimit;
            public IntPtr MinimumWorkingSetSize;
            public IntPtr MaximumWorkingSetSize;
            public IntPtr PagefileLimit;
            public IntPtr TimeLimit;
        }

        #region PInvokes
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool AllocateLocallyUniqueId(out LUID Luid);

        [DllImport("secur32.dll", CharSet = CharSet.Auto, SetLastError = false)]
        private static extern int LsaRegisterLogonProcess([In] ref LSA_STRING logonProcessName, out SafeLsaLogonProcessHandle lsaHandle, out IntPtr securityMode);

        [DllImport("secur32.dll", CharSet = CharSet.Auto, SetLastError = false)]
        private static extern int LsaConnectUntrusted(out SafeLsaLogonProcessHandle lsaHandle);

        [DllImport("secur32.dll", CharSet = CharSet.Auto, SetLastError = false)]
        private static extern int LsaLookupAuthenticationPackage([In] SafeLsaLogonProcessHandle lsaHandle, [In] ref LSA_STRING packageName, out UInt32 authenticationPackage);

        [DllImport("secur32.dll", EntryPoint = "LsaLogonUser")]
        private static extern int LsaLogonUser(
            [In] SafeLsaLogonProcessHandle LsaHandle,
            [In] ref LSA_STRING OriginName,
            [In] SecurityLogonType LogonType,
            [In] uint AuthenticationPackage,
            [In] IntPtr AuthenticationInformation,
            [In] uint AuthenticationInformationLength,
            [In] IntPtr LocalGroups,
            [In] ref TOKEN_SOURCE SourceContext,
            out SafeLsaReturnBufferHandle ProfileBuffer,
            out UInt32 ProfileBufferLength,
            out LUID LogonId,
            out SafeCloseHandle Token,
            out QUOTA_LIMITS Quotas,
            out int SubStatus);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int LsaNtStatusToWinError([In] int status);

        /// <summary>
        /// NTSTATUS values are unsigned 32-bit codes; the unchecked casts turn them into the
        /// negative ints the P/Invoke declarations return, so they compare directly with status.
        /// </summary>
        private const int STATUS_PORT_CONNECTION_REFUSED = unchecked((int)0xC0000041);
        private const int STATUS_ACCOUNT_RESTRICTION = unchecked((int)0xC000006E);
        #endregion

        /// <summary>
        /// requestImpersonation and domainHint go to KerberosCertificateS4U, which sets the logon
        /// flags and the optional domain from them; the returned WindowsIdentity is IDisposable and
        /// the caller must dispose it.
        /// </summary>
        public static WindowsIdentity GetWindowsIdentity(this X509Certificate2 certificate, bool requestImpersonation = false, string domainHint = null)
        {
            SafeCloseHandle token = null;
            try
            {
                // Marks the following try block as a constrained execution region, so the finally
                // that closes the token is prepared ahead of time.
                RuntimeHelpers.PrepareConstrainedRegions();
                // The unmanaged logon buffer is needed only during the LsaLogonUser call, so the
                // using frees it as soon as the identity has been built or an exception leaves the
                // block.
                using (var kerbCertificateS4U = new KerberosCertificateS4U(certificate, requestImpersonation, domainHint))
                {
                    token = LogonUser(kerbCertificateS4U);
                    // The identity is built from the raw handle before the finally block closes
                    // this method's SafeCloseHandle.
                    return new WindowsIdentity(token.DangerousGetHandle());
                }
            }
            finally
            {
                if (token != null)
                {
                    token.Close();
                }
            }

        }

        /// <summary>
        /// Runs the LSA steps in order: connect, look up Kerberos, build a token source, then call
        /// LsaLogonUser. The caller takes the returned token and must close it; the LSA handle and
        /// the profile buffer are released in the finally on every path.
        /// </summary>
        private static SafeCloseHandle LogonUser(KerberosCertificateS4U kerbCertificateS4U)
        {
            SafeLsaLogonProcessHandle lsaHandle = null;
            SafeLsaReturnBufferHandle profileBuffer = null;
            try
            {
                // The same fixed name serves as the logon process name when registering and as the
                // origin name passed to LsaLogonUser.
                var lsaString = new LSA_STRING("ObrotroDeliveryServices");
                lsaHandle = LsaConnect(lsaString);

                uint authPackage = LookupKerberosPackage(lsaHandle);

                TOKEN_SOURCE tokenSource = GetTokenSource();
                QUOTA_LIMITS quotas = new QUOTA_LIMITS();
                LUID logonId = new LUID();
                int subStatus;
                uint profileBufferLength;
                SafeCloseHandle token;

                LSA_STRING name = lsaString;
                // Network logon that passes the S4U buffer's address and total byte size as the
                // authentication information, and IntPtr.Zero for no extra local groups.
                int status = LsaLogonUser(
                    lsaHandle,
                    ref name,
                    SecurityLogonType.Network,
                    authPackage,
                    kerbCertificateS4U.Handle.DangerousGetHandle(),
                    kerbCertificateS4U.BufferSize,
                    IntPtr.Zero,
                    ref tokenSource,
                    out profileBuffer,
                    out profileBufferLength,
                    out logonId,
                    out token,
                    out quotas,
                    out subStatus);
                // An account-restriction status carries its more specific reason in subStatus;
                // when that reason is itself a failure code it replaces status, so the thrown
                // error names the exact cause.
                if ((status == STATUS_ACCOUNT_RESTRICTION) && (subStatus < 0))
                {
                    status = subStatus;
                }
                if (status < 0) // non-negative numbers indicate success
                {
                    throw new Win32Exception(LsaNtStatusToWinError(status), Resources.LsaLogonUserFailed);
                }
                // Even when status reports success, a negative subStatus still counts as a failed
                // logon.
                if (subStatus < 0)
                {
                    throw new Win32Exception(LsaNtStatusToWinError(subStatus), Resources.LsaLogonUserFailed);
                }

                return token;
            }
            finally
            {
                if (profileBuffer != null)
                {
                    profileBuffer.Close();
                }

                if (lsaHandle != null)
                {
                    lsaHandle.Close();
                }
            }
        }

        /// <summary>
        /// Tries a trusted registration with LsaRegisterLogonProcess first and falls back to
        /// LsaConnectUntrusted only when that is refused with STATUS_PORT_CONNECTION_REFUSED; any
        /// other failure from the first call is thrown.
        /// </summary>
        private static SafeLsaLogonProcessHandle LsaConnect(LSA_STRING logonProcessName)
        {
            SafeLsaLogonProcessHandle lsaHandle = null;
            IntPtr securityMode;
            int status = LsaRegisterLogonProcess(ref logonProcessName, out lsaHandle, out securityMode);
            if (STATUS_PORT_CONNECTION_REFUSED == status)
            {
                status = LsaConnectUntrusted(out lsaHandle);
            }

            if (status < 0) // non-negative numbers indicate success
            {
                throw new Win32Exception(LsaNtStatusToWinError(status), Resources.RegisterLSAProcFailed);
            }

            return lsaHandle;
        }

        /// <summary>
        /// Looks up the numeric ID the LSA uses for the Kerberos package on this connection, which
        /// LsaLogonUser needs to route the S4U buffer; on failure it throws a Win32Exception with
        /// only the system message.
        /// </summary>
        private static uint LookupKerberosPackage(SafeLsaLogonProcessHandle lsaHandle)
        {
            LSA_STRING kerberosString = new LSA_STRING("Kerberos");

            uint authPackage;
            int status = LsaLookupAuthenticationPackage(lsaHandle, ref kerberosString, out authPackage);
            if (status < 0) // non-negative numbers indicate success
            {
                throw new Win32Exception(LsaNtStatusToWinError(status));
            }

            return authPackage;
        }

        /// <summary>
        /// Allocates a fresh locally unique identifier for each logon and sets three characters of
        /// the name; the other five slots of the eight-character array stay '\0'.
        /// </summary>
        private static TOKEN_SOURCE GetTokenSource()
        {
            TOKEN_SOURCE tokenSource = new TOKEN_SOURCE();
            if (!AllocateLocallyUniqueId(out tokenSource.SourceIdentifier))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), Resources.UniqueIdentifierFailed);
            }
            tokenSource.Name = new char[TOKEN_SOURCE.TOKEN_SOURCE_LENGTH];
            tokenSource.Name[0] = 'C';
            tokenSource.Name[1] = 'D';
            tokenSource.Name[2] = 'S';
            return tokenSource;
        }
    }
}
