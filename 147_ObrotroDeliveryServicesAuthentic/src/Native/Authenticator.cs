/*
 * Logs a user on to Windows through the LSA using Kerberos S4U, for either a UPN or a certificate.
 * Each public Authenticate overload builds a native S4U logon buffer and passes its pointer and
 * size to LogonUser. LogonUser connects to the LSA, looks up the Kerberos package, creates a token
 * source and calls LsaLogonUser as a network logon. On success the returned token becomes a
 * WindowsIdentity that produces the result; on failure the NTSTATUS and sub-status are mapped to
 * an AuthenticationStatus. The class is static and keeps no state between calls, so each call
 * acquires and releases its own native handles.
 */
namespace Obrotro.DeliveryServices.Authentication.Kerberos.Native
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;

    using Obrotro.DeliveryServices.Authentication.Kerberos.Diagnostics;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Native;

    /// <summary>
    /// Implements authentication wrappers using S4U2Self extension.
    /// </summary>
    public static class Authenticator
    {
        #region LSA Enums

        /// <summary>
        /// Each member has an explicit value because it must equal the native logon-submit code;
        /// the declaration order carries no meaning, which is why 7 is listed before 6.
        /// </summary>
        public enum KERB_LOGON_SUBMIT_TYPE
        {
            KerbInteractiveLogon = 2, // LSA_AP_LOGON_USER
            KerbWorkstationUnlockLogon = 7, // LSA_AP_LOGON_USER_EX
            KerbSmartCardLogon = 6, // LSA_AP_LOGON_USER
            KerbSmartCardUnlockLogon = 8, // LSA_AP_LOGON_USER_EX
            KerbProxyLogon = 9, // undocumented
            KerbTicketLogon = 10, // undocumented
            KerbTicketUnlockLogon = 11, // undocumented
            KerbS4ULogon = 12, // native S4U
            KerbCertificateLogon = 13, // native CERT
            KerbCertificateS4ULogon = 14, // native CERT
            KerbCertificateUnlockLogon = 15, // native CERT
        }

        #endregion

        #region Constants

        /// <summary>
        /// NTSTATUS codes with the high severity bits set exceed int.MaxValue, so unchecked casts
        /// turn them into negative ints. The rc &lt; 0 failure tests and the case labels in
        /// GetFailureAuthenticationResult depend on this.
        /// </summary>
        private const int STATUS_PORT_CONNECTION_REFUSED = unchecked((int)0xC0000041);
        /// <summary>
        /// Zero is success; LsaLogonUser's return value is compared against it directly.
        /// </summary>
        private const int STATUS_SUCCESS = 0;
        /// <summary>
        /// When LsaLogonUser returns this code, the real reason is in the sub-status;
        /// GetFailureAuthenticationResult then switches on the next four constants.
        /// </summary>
        private const int STATUS_ACCOUNT_RESTRICTION = unchecked((int)0xC000006E);
        private const int STATUS_INVALID_LOGON_HOURS = unchecked((int)0xC000006F);
        private const int STATUS_INVALID_WORKSTATION = unchecked((int)0xC0000070);
        private const int STATUS_PASSWORD_EXPIRED = unchecked((int)0xC0000071);
        private const int STATUS_ACCOUNT_DISABLED = unchecked((int)0xC0000072);
        private const int STATUS_ACCOUNT_EXPIRED = unchecked((int)0xC0000193);
        private const int STATUS_NO_TRUST_SAM_ACCOUNT = unchecked((int)0xC000018B);
        private const int STATUS_INVALID_PARAMETER = unchecked((int)0xC000000D);
        private const int STATUS_LOGON_FAILURE = unchecked((int)0xC000006D);
        private const int STATUS_ACCOUNT_LOCKED_OUT = unchecked((int)0xC0000234);

        #endregion

        #region LSA structs

        /// <summary>
        /// Mirrors the native counted Unicode string: two 16-bit counts followed by a buffer
        /// pointer. With no layout attribute, C# lays out the struct sequentially.
        /// </summary>
        public struct LSA_UNICODE_STRING
        {
            public UInt16 Length;
            public UInt16 MaximumLength;
            public IntPtr Buffer;
        }

        /// <summary>
        /// Counted string handed to LsaRegisterLogonProcess, LsaLookupAuthenticationPackage and
        /// LsaLogonUser. The LPStr marshalling sends the text as a narrow, null-terminated string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct LSA_STRING
        {
            public ushort Length;
            public ushort MaxLength;

            [MarshalAs(UnmanagedType.LPStr)]
            public string Buffer;

            /// <summary>
            /// The counts come from the managed string's character count, which matches the byte
            /// count for the ASCII names used here. For example, "Kerberos" gives Length 8 and
            /// MaxLength 9, and "ObrotroDeliveryServices" gives Length 23 and MaxLength 24; the
            /// extra one leaves room for the terminator.
            /// </summary>
            public LSA_STRING([System.ComponentModel.Localizable(false)] string buffer)
            {
                this.Length = (ushort)buffer.Length;
                this.MaxLength = (ushort)(buffer.Length + 1);
                this.Buffer = buffer;
            }
        }

        /// <summary>
        /// Receives LsaLogonUser's quota output, which nothing reads afterwards. The fields are
        /// IntPtr so the struct's size follows the process bitness.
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

        #endregion

        #region TOKEN structs

        /// <summary>
        /// Identifies where the logon token came from. It is passed by ref to LsaLogonUser.
        /// </summary>
        private struct TOKEN_SOURCE
        {
            public const int TOKEN_SOURCE_LENGTH = 8;

            /// <summary>
            /// ByValArray with SizeConst 8 marshals the name inline as a fixed eight-element array,
            /// so GetTokenSource must always supply an array of exactly TOKEN_SOURCE_LENGTH
            /// entries.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Char[] Name;

            public LUID SourceIdentifier;
        }

        /// <summary>
        /// A 64-bit locally unique id split into two 32-bit halves. It is filled by
        /// AllocateLocallyUniqueId, and LsaLogonUser also returns one as the logon id.
        /// </summary>
        private struct LUID
        {
            public UInt32 LowPart;
            public UInt32 HighPart;
        }

        #endregion

        /// <summary>
        /// Only the first value is explicit, so the rest count up from it: Network is 3, Batch 4,
        /// Service 5, Proxy 6 and Unlock 7. LogonUser always passes Network.
        /// </summary>
        private enum SecurityLogonType
        {
            Interactive = 2,
            Network,
            Batch,
            Service,
            Proxy,
            Unlock,
        };

        #region DLL Imports

        /// <summary>
        /// SetLastError makes the failure code readable through Marshal.GetLastWin32Error in
        /// GetTokenSource.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool AllocateLocallyUniqueId(out LUID Luid);

        /// <summary>
        /// Returns an NTSTATUS. The security mode output is received but not used by the caller.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        private static extern int LsaRegisterLogonProcess(
            [In] ref LSA_STRING logonProcessName,
            out SafeLsaLogonProcessHandle lsaHandle,
            out IntPtr securityMode);

        /// <summary>
        /// Fallback connection used by LsaConnect only when registration is refused.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        private static extern int LsaConnectUntrusted(
            out SafeLsaLogonProcessHandle lsaHandle);

        /// <summary>
        /// Resolves a package name to the numeric id that LsaLogonUser expects.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Auto)]
        private static extern int LsaLookupAuthenticationPackage(
            [In] SafeLsaLogonProcessHandle lsaHandle,
            [In] ref LSA_STRING packageName,
            out uint authenticationPackage);

        /// <summary>
        /// The profile buffer and token come back in safe-handle wrappers, which the caller closes
        /// in its finally block. SubStatus holds the detailed reason behind an account-restriction
        /// failure.
        /// </summary>
        [DllImport("secur32.dll")]
        private static extern int LsaLogonUser(
            [In] SafeLsaLogonProcessHandle LsaHandle,
            [In] ref LSA_STRING OriginName,
            [In] SecurityLogonType LogonType,
            [In] UInt32 AuthenticationPackage,
            [In] IntPtr AuthenticationInformation,
            [In] UInt32 AuthenticationInformationLength,
            [In] IntPtr LocalGroups,
            [In] ref TOKEN_SOURCE SourceContext,
            out SafeLsaReturnBufferHandle ProfileBuffer,
            out UInt32 ProfileBufferLength,
            out LUID LogonId,
            out SafeCloseHandle Token,
            out QUOTA_LIMITS Quotas,
            out int SubStatus);

        /// <summary>
        /// Converts an NTSTATUS to a Win32 error code so a Win32Exception can carry it.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int LsaNtStatusToWinError([In] int status);

        #endregion

        #region Public methods

        /// <summary>
        /// Authenticate a user defined by the UPN via Kerberos S4U2SELF extension
        /// </summary>
        /// <param name="userPrincipalName">User principal name (UPN).</param>
        /// <param name="clientRealm">The realm of the client machine</param>
        /// <returns>The result of the authentication</returns>
        public static AuthenticationResult Authenticate(
            string userPrincipalName,
            string clientRealm = null)
        {
            // This check runs before parsing. An empty value after parsing is caught separately
            // below.
            if (string.IsNullOrEmpty(userPrincipalName))
            {
                throw new ArgumentNullException("userPrincipalName");
            }

            // Sanitized and extract UPN.
            try
            {
                // The parsed UserPrincipalName replaces the caller's input, and only that parsed
                // value reaches Kerberos. Any parse exception is rethrown as
                // ArgumentOutOfRangeException with the original exception as its inner exception.
                userPrincipalName = UserInfo.Parse(userPrincipalName).UserPrincipalName;
            }
            catch (Exception e)
            {
                throw new ArgumentOutOfRangeException(userPrincipalName, e);
            }

            // Parsing can succeed yet yield no UPN; that case is rejected here before any native
            // work starts.
            if (string.IsNullOrEmpty(userPrincipalName))
            {
                throw new ArgumentOutOfRangeException(userPrincipalName);
            }

            // Initialize KERB_S4U_LOGON authentication structure.
            try
            {
                // Marks the try block that follows as a constrained execution region, so the
                // runtime prepares its catch and finally code in advance.
                RuntimeHelpers.PrepareConstrainedRegions();
                // LogonUser receives only a raw pointer into this object's buffer, so the object
                // must stay alive until LogonUser returns. The using block disposes it only after
                // that point.
                using (KerberosS4U kerberosS4U = new KerberosS4U(userPrincipalName, clientRealm))
                {
                    // Perform authentication
                    return LogonUser(kerberosS4U.Handle.DangerousGetHandle(), kerberosS4U.BufferSize);
                }
            }
            catch (Exception e)
            {
                // Only the realm is written to the trace, not the UPN. The bare throw rethrows
                // with the original stack trace intact.
                KerberosTracer.Tracer.WriteError("Kerberos.Authenticate failed for UPN with client realm: {0} with error: {1}", clientRealm ?? "<null>", e);
                throw;
            }
        }

        /// <summary>
        /// Authenticate a user defined by a certificate via Kerberos S4U2SELF extension
        /// </summary>
        /// <param name="certificate">X509 certificate for the user.</param>
        /// <param name="domainHint">Domain name hint, such as company.com.  This
        /// is used to locate the domain on which the certificate is issued</param>
        /// <param name="accountName">The sAMAccountName of a trust account to use for authentication</param>
        /// <returns>The result of the authentication</returns>
        public static AuthenticationResult Authenticate(
            X509Certificate2 certificate,
            string domainHint = null,
            string accountName = null)
        {
            // Initialize KERB_S4U_LOGON authentication structure.
            try
            {
                // Unlike the UPN overload, this one does no argument checks of its own. The
                // certificate, hint and account name go straight to KerberosCertificateS4U.
                RuntimeHelpers.PrepareConstrainedRegions();
                using (KerberosCertificateS4U certificateS4U = new KerberosCertificateS4U(certificate, domainHint, accountName))
                {
                    // Perform authentication
                    return LogonUser(certificateS4U.Handle.DangerousGetHandle(), certificateS4U.BufferSize);
                }
            }
            catch (Exception e)
            {
                // As with the UPN overload, the trace records only the domain hint, and the
                // exception is rethrown unchanged.
                KerberosTracer.Tracer.WriteError("Kerberos.Authenticate failed for certificate with domain hint: {0} with error: {1}", domainHint ?? "<null>", e);
                throw;
            }
        }

        /// <summary>
        /// Runs the shared native sequence for both overloads: connect to the LSA, find the
        /// Kerberos package, create a token source, call LsaLogonUser, then map the status. The S4U
        /// buffer pointed to by the first argument is owned by the caller, and its size is passed
        /// through unchanged.
        /// </summary>
        private static AuthenticationResult LogonUser(IntPtr s4uAuthenticationInformation, uint s4uAuthenticationInformationSize)
        {
            // The three handles start as null so the finally block can tell which of them were
            // acquired before a step threw.
            SafeLsaLogonProcessHandle lsaHandle = null;
            SafeLsaReturnBufferHandle buffer = null;
            SafeCloseHandle tokenHandle = null;

            try
            {
                // Initialize LSA.
                LSA_STRING name = new LSA_STRING("ObrotroDeliveryServices");
                // The same name serves as both the logon-process name and, below, the origin name
                // for LsaLogonUser.
                lsaHandle = LsaConnect(name);

                // Look-up the authentication package.
                uint package = LookupKerberosPackage(lsaHandle);

                // Initialize token source
                TOKEN_SOURCE tokenSource = GetTokenSource();

                // Performing LsaLogonUser
                QUOTA_LIMITS quotas = default(QUOTA_LIMITS);
                // LsaLogonUser overwrites these outputs; the logon id and quotas are not read
                // afterwards.
                LUID logonId = default(LUID);
                int subStatus;
                uint bufferLength;
                // A local copy is needed because the parameter is passed by ref.
                LSA_STRING originName = name;
                // The return value is an NTSTATUS. A non-zero value leads to
                // GetFailureAuthenticationResult together with subStatus.
                int loginStatus = 
                    LsaLogonUser(
                        lsaHandle,
                        ref originName,
                        SecurityLogonType.Network,
                        package,
                        s4uAuthenticationInformation,
                        s4uAuthenticationInformationSize,
                        IntPtr.Zero,
                        ref tokenSource,
                        out buffer,
                        out bufferLength,
                        out logonId,
                        out tokenHandle,
                        out quotas,
                        out subStatus);

                // On success the identity is built from the token before the finally block closes
                // tokenHandle.
                if (loginStatus == STATUS_SUCCESS)
                {
                    return new WindowsIdentity(tokenHandle.DangerousGetHandle()).GetSuccessAuthenticationResult();
                }

                // Failure
                return GetFailureAuthenticationResult(loginStatus, subStatus);
            }
            finally
            {
                // Each handle may still be null if an earlier step threw, for example when
                // LsaConnect raised a Win32Exception before the logon call.
                if (buffer != null)
                {
                    buffer.Close();
                }

                if (lsaHandle != null)
                {
                    lsaHandle.Close();
                }

                if (tokenHandle != null)
                {
                    tokenHandle.Close();
                }
            }
        }

        /// <summary>
        /// Maps an LsaLogonUser failure to an AuthenticationStatus and a stored error code. Any
        /// code not listed keeps Failed, and WindowsErrorCode holds the raw NTSTATUS, not a
        /// converted Win32 code.
        /// </summary>
        private static AuthenticationResult GetFailureAuthenticationResult(int lsaLogonUserReturnCode, int subStatus)
        {
            AuthenticationStatus currentStatus = AuthenticationStatus.Failed;
            int windowsErrorCode = lsaLogonUserReturnCode;

            switch (lsaLogonUserReturnCode)
            {
                // A plain logon failure stays as the generic Failed.
                case STATUS_LOGON_FAILURE:
                    KerberosTracer.Tracer.WriteInformation("Kerberos authentication: {0}. Authentication Status: {1:X4} Sub-status: {2:X4} [The attempted logon is invalid. This is either due to a bad username or authentication information.]", currentStatus, lsaLogonUserReturnCode, subStatus);
                    currentStatus = AuthenticationStatus.Failed;
                    break;
                // Logged at error level rather than information level; the status is still
                // reported as Failed.
                case STATUS_INVALID_PARAMETER:
                    KerberosTracer.Tracer.WriteError("Kerberos authentication: {0}. Authentication Status: {1:X4} Sub-status: {2:X4} [Invalid Parameter.]\r\nA programming error has occurred.", currentStatus, lsaLogonUserReturnCode, subStatus);
                    currentStatus = AuthenticationStatus.Failed;
                    break;
                // Here the stored error code becomes the sub-status. For example,
                // STATUS_ACCOUNT_RESTRICTION with sub-status STATUS_ACCOUNT_DISABLED yields
                // FailedAccountDisabled, and WindowsErrorCode then holds the
                // STATUS_ACCOUNT_DISABLED value.
                case STATUS_ACCOUNT_RESTRICTION:
                    windowsErrorCode = subStatus;
                    switch (subStatus)
                    {
                        case STATUS_INVALID_LOGON_HOURS:
                            KerberosTracer.Tracer.WriteInformation("Kerberos authentication: {0}. Authentication Status: {1:X4} Sub-status: {2:X4} [Outside logon hours]", currentStatus, lsaLogonUserReturnCode, subStatus);
                            currentStatus = AuthenticationStatus.FailedOutsideLoginHours;
                            break;
                        case STATUS_INVALID_WORKSTATION:
                            KerberosTracer.Tracer.WriteInformation("Kerberos authentication: {0}. Authentication Status: {1:X4} Sub-status: {2:X4} [Invalid workstation]", currentStatus, lsaLogonUserReturnCode, subStatus);
                            currentStatus = AuthenticationStatus.FailedWrongWorkstation;
                            break;
                        case STATUS_PASSWORD_EXPIRED:
                            KerberosTracer.Tracer.WriteInformation("Kerberos authentication: {0}. Authentication Status: {1:X4} Sub-status: {2:X4} [Password expired]", currentStatus, lsaLogonUserReturnCode, subStatus);
                            currentStatus = AuthenticationStatus.FailedSecretExpired;
                            break;
                        case STATUS_ACCOUNT_DISABLED:
                            KerberosTracer.Tracer.WriteInformation("Kerberos authentication: {0}. Authentication Status: {1:X4} Sub-status: {2:X4} [Account disabled]", currentStatus, lsaLogonUserReturnCode, subStatus);
                            currentStatus = AuthenticationStatus.FailedAccountDisabled;
                            break;
                        // An unrecognised sub-status keeps Failed but still stores the sub-status
                        // as the error code.
                        default:
                            KerberosTracer.Tracer.WriteInformation("Kerberos authentication: {0}. Authentication Status: {1:X4} Sub-status: {2:X4} [Unknown account restriction]", currentStatus, lsaLogonUserReturnCode, subStatus);
                            break;
                    }

                    break;
                case STATUS_ACCOUNT_EXPIRED:
                    KerberosTracer.Tracer.WriteInformation("Kerberos authentication: {0}. Authentication Status: {1:X4} Sub-status: {2:X4} [Account Expired]", currentStatus, lsaLogonUserReturnCode, subStatus);
                    currentStatus = AuthenticationStatus.FailedAccountExpired;
                    break;
                // Reported as FailedMissingDomain and logged at error level, with the log text
                // pointing to the domainHint configuration.
                case STATUS_NO_TRUST_SAM_ACCOUNT:
                    KerberosTracer.Tracer.WriteError("Kerberos authentication: {0}. Authentication Status: {1:X4} Sub-status: {2:X4} [The SAM database on the Windows Server does not have a computer account for this workstation trust relationship.]\r\nThe root cause of this is that a domainHint has been incorrectly specified in the Domain Services configuration file", currentStatus, lsaLogonUserReturnCode, subStatus);
                    currentStatus = AuthenticationStatus.FailedMissingDomain;
                    break;
                case STATUS_ACCOUNT_LOCKED_OUT:
                    KerberosTracer.Tracer.WriteInformation("Kerberos authentication: {0}. Authentication Status: {1:X4} Sub-status: {2:X4} [Account Locked out]", currentStatus, lsaLogonUserReturnCode, subStatus);
                    currentStatus = AuthenticationStatus.FailedAccountLockedOut;
                    break;
                // Any other code keeps Failed, with WindowsErrorCode set to the LsaLogonUser
                // status.
                default:
                    KerberosTracer.Tracer.WriteInformation("Kerberos authentication: {0}. Authentication Status: 0x{1:X4} Sub-status: {2:X4} [Unexpected error]", currentStatus, lsaLogonUserReturnCode, subStatus);
                    break;
            }

            // The result sets only the status and the error code; no identity data is attached on
            // failure.
            return new AuthenticationResult
                            {
                                AuthenticationStatus = currentStatus,
                                WindowsErrorCode = windowsErrorCode
                            };
        }

        #endregion

        #region LSA Helpers

        /// <summary>
        /// Tries a registered logon-process connection first and falls back to an untrusted
        /// connection when registration is refused. Any remaining negative NTSTATUS is thrown as a
        /// Win32Exception.
        /// </summary>
        private static SafeLsaLogonProcessHandle LsaConnect(LSA_STRING logonProcessName)
        {
            SafeLsaLogonProcessHandle lsaHandle = null;
            IntPtr securityMode = IntPtr.Zero;

            // The out parameters are always assigned. When the fallback branch runs, it replaces
            // the handle from this call.
            int rc = LsaRegisterLogonProcess(ref logonProcessName, out lsaHandle, out securityMode);

            // There are circumstances where we don't have access to the LSA subsystem registration even though
            // we have the rights to do kerberos authentication, in these cases the existing registration is returned, which
            // is not an error.
            if (STATUS_PORT_CONNECTION_REFUSED == rc)
            {
                // The fallback is taken only for a refused connection. Any other registration
                // failure goes straight to the rc < 0 check.
                rc = LsaConnectUntrusted(out lsaHandle);
            }

            // A negative value is an NTSTATUS whose high severity bit is set, meaning failure.
            // Zero and positive values pass through.
            if (rc < 0)
            {
                throw new Win32Exception(LsaNtStatusToWinError(rc), "Failed to register LSA logon process");
            }

            return lsaHandle;
        }

        private static uint LookupKerberosPackage(SafeLsaLogonProcessHandle lsaHandle)
        {
            // The package name must match the name under which the LSA registered its Kerberos
            // package.
            LSA_STRING kerberosPackage = new LSA_STRING("Kerberos");
            uint package;
            int rc = LsaLookupAuthenticationPackage(lsaHandle, ref kerberosPackage, out package);

            // A failed lookup throws, so LogonUser never calls LsaLogonUser with an unset package
            // id.
            if (rc < 0)
            {
                throw new Win32Exception(LsaNtStatusToWinError(rc));
            }

            return package;
        }

        /// <summary>
        /// Builds the token source: a fresh locally unique id plus a fixed eight-slot name.
        /// </summary>
        private static TOKEN_SOURCE GetTokenSource()
        {
            TOKEN_SOURCE tokenSource = default(TOKEN_SOURCE);

            // The LUID is written straight into the struct field through the out parameter; a
            // false return is turned into a Win32Exception from the last error.
            if (!AllocateLocallyUniqueId(out tokenSource.SourceIdentifier))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to allocate locally unquine identifier");
            }

            // The array length must match the marshalled SizeConst of 8.
            tokenSource.Name = new char[TOKEN_SOURCE.TOKEN_SOURCE_LENGTH];
            // Five characters are set; slots 5 to 7 keep their default value of '\0'.
            tokenSource.Name[0] = 'C';
            tokenSource.Name[1] = 't';
            tokenSource.Name[2] = 'x';
            tokenSource.Name[3] = 'D';
            tokenSource.Name[4] = 'S';

            return tokenSource;
        }

        #endregion
    }
}
