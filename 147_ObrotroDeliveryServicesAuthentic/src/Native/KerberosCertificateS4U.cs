using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using static Obrotro.DeliveryServices.Authentication.Kerberos.Native.Authenticator;
using Obrotro.DeliveryServices.Security.Native;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Native
{
    /// <summary>
    /// Builds one unmanaged block holding a KERB_CERTIFICATE_S4U_LOGON header followed by the data
    /// its pointers refer to, so the whole logon request can be passed as a single buffer of
    /// BufferSize bytes.
    /// </summary>
    public class KerberosCertificateS4U : IDisposable
    {
        #region Constructors
        
        /// <summary>
        /// Certificate-only form: the principal and domain names are left empty.
        /// </summary>
        public KerberosCertificateS4U(X509Certificate2 certificate)
        {
            // Allocates Handle, so the caller must dispose this object to release the block.
            GetKerberosCertificateS4U(certificate);
        }

        /// <summary>
        /// An empty or null domainHint or accountName leaves that name empty in the header and
        /// takes no space in the buffer.
        /// </summary>
        public KerberosCertificateS4U(X509Certificate2 certificate, string domainHint, string accountName = null)
        {
            GetKerberosCertificateS4U(certificate, domainHint, accountName);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Layout is header then raw certificate bytes. For a 1,200-byte certificate the buffer is
        /// Size + 1,200 bytes and the certificate starts at offset Size.
        /// </summary>
        private void GetKerberosCertificateS4U(X509Certificate2 certificate)
        {
            var certificateData = certificate.RawData;
            // The certificate pointer below is computed from this allocation, so the size must
            // include the full certificate length.
            BufferSize = (uint)(KERB_CERTIFICATE_S4U_LOGON.Size + certificateData.Length);
            Handle = SafeHGlobalHandle.AllocHGlobal(BufferSize);
            var kerbCertificateS4U = new KERB_CERTIFICATE_S4U_LOGON
            {
                MessageType = KERB_LOGON_SUBMIT_TYPE.KerbCertificateS4ULogon,
                Flags = 10u,
                UserPrincipalName = new LSA_UNICODE_STRING(),
                DomainName = new LSA_UNICODE_STRING(),
                CertificateLength = (uint)certificateData.Length,
                Certificate = new IntPtr(Handle.DangerousGetHandle().ToInt64() + KERB_CERTIFICATE_S4U_LOGON.Size)
            };
            // The header is written before the data copy. Both writes go to separate regions of
            // the same block, so neither overwrites the other.
            Marshal.StructureToPtr(kerbCertificateS4U, Handle.DangerousGetHandle(), false);
            Marshal.Copy(certificateData, 0, kerbCertificateS4U.Certificate, certificateData.Length);
        }

        /// <summary>
        /// Layout is header, domain, account name, certificate, each placed directly after the
        /// previous one. The offsets in the initializer and BufferSize must follow this same order.
        /// </summary>
        private void GetKerberosCertificateS4U(X509Certificate2 certificate, string domain, string accountName = null)
        {
            var certificateData = certificate.RawData;
            var domainUnicodeString = GetUnicodeBytes(domain);
            var accountNameUnicodeString = GetUnicodeBytes(accountName);
            // With domain "AB" (6 bytes including terminator), account "x" (4 bytes) and a
            // 1,000-byte certificate, the buffer is Size + 1,010 bytes. The certificate then
            // starts at offset Size + 10.
            BufferSize = (uint)(KERB_CERTIFICATE_S4U_LOGON.Size + domainUnicodeString.Length + accountNameUnicodeString.Length + certificateData.Length);
            Handle = SafeHGlobalHandle.AllocHGlobal(BufferSize);
            var kerbCertificateS4U = new KERB_CERTIFICATE_S4U_LOGON
            {
                MessageType = KERB_LOGON_SUBMIT_TYPE.KerbCertificateS4ULogon,
                Flags = 11u,
                UserPrincipalName = string.IsNullOrEmpty(accountName) ? new LSA_UNICODE_STRING() :
                    new LSA_UNICODE_STRING()
                    {
                        Length = (ushort)(accountName.Length * 2),
                        MaximumLength = (ushort)accountNameUnicodeString.Length,
                        Buffer = new IntPtr(Handle.DangerousGetHandle().ToInt64() + KERB_CERTIFICATE_S4U_LOGON.Size + domainUnicodeString.Length)
                    },
                DomainName = string.IsNullOrEmpty(domain) ? new LSA_UNICODE_STRING() :
                    new LSA_UNICODE_STRING()
                    {
                        Length = (ushort)(domain.Length * 2),
                        MaximumLength = (ushort)domainUnicodeString.Length,
                        Buffer = new IntPtr(Handle.DangerousGetHandle().ToInt64() + KERB_CERTIFICATE_S4U_LOGON.Size)
                    },
                CertificateLength = (uint)certificateData.Length,
                Certificate = new IntPtr(Handle.DangerousGetHandle().ToInt64() + KERB_CERTIFICATE_S4U_LOGON.Size + domainUnicodeString.Length + accountNameUnicodeString.Length)
            };
            Marshal.StructureToPtr(kerbCertificateS4U, Handle.DangerousGetHandle(), false);
            Marshal.Copy(certificateData, 0, kerbCertificateS4U.Certificate, certificateData.Length);
            // An empty byte array means the name was null or empty and its header entry has a zero
            // Buffer, so no copy is made.
            if (domainUnicodeString.Length != 0)
            {
                Marshal.Copy(domainUnicodeString, 0, kerbCertificateS4U.DomainName.Buffer, domainUnicodeString.Length);
            }
            if (accountNameUnicodeString.Length != 0)
            {
                Marshal.Copy(accountNameUnicodeString, 0, kerbCertificateS4U.UserPrincipalName.Buffer, accountNameUnicodeString.Length);
            }
        }

        /// <summary>
        /// Returns UTF-16LE bytes with no byte-order mark, followed by a two-byte null terminator.
        /// Null or empty input returns an empty array, so the caller reserves no space for it.
        /// </summary>
        private static byte[] GetUnicodeBytes(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return new byte[0];
            }
            // The terminator is counted in MaximumLength but not in Length, which is the character
            // count times two.
            return new UnicodeEncoding(false, false).GetBytes(s).Concat(new byte[2]).ToArray();
        }

        #endregion

        #region Properties and Disposal

        public SafeHGlobalHandle Handle { get; private set; }

        public uint BufferSize { get; private set; }

        /// <summary>
        /// Closing the handle frees the unmanaged block, and every pointer stored in the header
        /// becomes invalid with it.
        /// </summary>
        public void Dispose()
        {
            if (Handle != null)
            {
                Handle.Close();
            }
        }

        #endregion

        #region KERB_CERTIFICATE_S4U_LOGON definitions

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct KERB_CERTIFICATE_S4U_LOGON
        {
            public KERB_LOGON_SUBMIT_TYPE MessageType;
            public uint Flags;
            public LSA_UNICODE_STRING UserPrincipalName;
            public LSA_UNICODE_STRING DomainName;
            public uint CertificateLength;
            public IntPtr Certificate;

            /// <summary>
            /// Computed once from the marshalled layout, which includes padding and pointer width.
            /// It therefore differs between 32-bit and 64-bit processes.
            /// </summary>
            public static readonly int Size;

            static KERB_CERTIFICATE_S4U_LOGON()
            {
                Size = Marshal.SizeOf(typeof(KERB_CERTIFICATE_S4U_LOGON));
            }
        }

        #endregion
    }
}
