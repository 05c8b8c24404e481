/*
 * Packs an X.509 certificate, and optionally a domain name, into one unmanaged block for a
 * Kerberos certificate S4U logon. The block opens with a KERB_CERTIFICATE_S4U_LOGON header,
 * followed by the certificate bytes and then any UTF-16 domain bytes. The header's pointers aim
 * inside the same block, so the whole request travels as Handle plus BufferSize. The constructor
 * builds the block right away and Dispose releases it, so the object must stay undisposed until
 * the logon call has returned.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using Obrotro.DeliveryServices.Security.Properties;
using Obrotro.DeliveryServices.Security.Native;

namespace Obrotro.DeliveryServices.Security.Certificates
{
    public class KerberosCertificateS4U : IDisposable
    {
        #region Native Interop

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct KERB_CERTIFICATE_S4U_LOGON
        {
            public KERB_LOGON_SUBMIT_TYPE MessageType;
            public uint Flags;
            public LSA_UNICODE_STRING UserPrincipalName;
            public LSA_UNICODE_STRING DomainName;
            public uint CertificateLength;
            public IntPtr Certificate;
            /// <summary>
            /// Marshaled size of the header, padding included, computed once; it is also the offset
            /// where the certificate bytes begin.
            /// </summary>
            public static readonly int Size;

            static KERB_CERTIFICATE_S4U_LOGON()
            {
                KERB_CERTIFICATE_S4U_LOGON.Size = Marshal.SizeOf(typeof(KERB_CERTIFICATE_S4U_LOGON));
            }
        }

        private enum KERB_LOGON_SUBMIT_TYPE
        {
            KerbInteractiveLogon = 2,
            KerbSmartCardLogon = 6,
            KerbWorkstationUnlockLogon = 7,
            KerbSmartCardUnlockLogon = 8,
            KerbProxyLogon = 9,
            KerbTicketLogon = 10,
            KerbTicketUnlockLogon = 11,
            KerbS4ULogon = 12,
            KerbCertificateLogon = 13,
            KerbCertificateS4ULogon = 14,
            KerbCertificateUnlockLogon = 15,
        }

        /// <summary>
        /// Flags written into the header: without requestImpersonation both bits are sent (0x2 |
        /// 0x8 = 0xA); with it, only CheckLogonHours (0x2) is sent.
        /// </summary>
        [Flags]
        private enum KERB_CERTIFICATE_LOGON_FLAGS : uint
        {
            CheckLogonHours = 0x2,
            Identify = 0x8,
        }

        /// <summary>
        /// Counted UTF-16 string: Length and MaximumLength are byte counts, and Buffer need not be
        /// null-terminated.
        /// </summary>
        private struct LSA_UNICODE_STRING
        {
            public UInt16 Length;
            public UInt16 MaximumLength;
            public IntPtr Buffer; //PWSTR -> wchar_t* -> "Unicode (2-byte) character string" -> http://msdn.microsoft.com/en-us/library/dd357553.aspx
        }
        #endregion

        /// <summary>
        /// Owns the unmanaged block; its address is what LsaLogonUser receives as the
        /// authentication information.
        /// </summary>
        public SafeHGlobalHandle Handle { get; private set; }

        public uint BufferSize { get; private set; }

        public KerberosCertificateS4U(X509Certificate2 certificate, bool requestImpersonation, string domain)
        {
            GetKerberosCertificateS4U(certificate, requestImpersonation, domain);
        }

        // EVERYWHERE SHORT-CIRCUITS TO THIS VERSION WHENEVER domain IS NULL!!
        private void GetKerberosCertificateS4U(X509Certificate2 certificate, bool requestImpersonation)
        {
            // Layout without a domain: a 1,000-byte certificate gives a BufferSize of Size + 1000,
            // with the certificate starting at base + Size. Both names stay empty, with zero
            // length and a zero buffer.
            byte[] rawCertificate = certificate.RawData;

            BufferSize = (uint)(KERB_CERTIFICATE_S4U_LOGON.Size + rawCertificate.Length);
            Handle = SafeHGlobalHandle.AllocHGlobal(BufferSize);

            KERB_CERTIFICATE_S4U_LOGON kerbCertBuffer = new KERB_CERTIFICATE_S4U_LOGON
            {
                MessageType = KERB_LOGON_SUBMIT_TYPE.KerbCertificateS4ULogon,
                Flags = requestImpersonation ?
                    (uint)KERB_CERTIFICATE_LOGON_FLAGS.CheckLogonHours :
                    (uint)(KERB_CERTIFICATE_LOGON_FLAGS.CheckLogonHours | KERB_CERTIFICATE_LOGON_FLAGS.Identify),
                UserPrincipalName = new LSA_UNICODE_STRING(),
                DomainName = new LSA_UNICODE_STRING(),
                CertificateLength = (uint)rawCertificate.Length,
                Certificate = new IntPtr(Handle.DangerousGetHandle().ToInt64() + KERB_CERTIFICATE_S4U_LOGON.Size)
            };

            // Copies the header to the start of the block; false is passed because the freshly
            // allocated memory holds no earlier structure to free.
            Marshal.StructureToPtr(kerbCertBuffer, Handle.DangerousGetHandle(), false);
            Marshal.Copy(rawCertificate, 0, kerbCertBuffer.Certificate, rawCertificate.Length);
        }

        private void GetKerberosCertificateS4U(X509Certificate2 certificate, bool requestImpersonation, string domain)
        {
            //Ignore domain, it should be covered in subject alternative names in template
            if (string.IsNullOrEmpty(domain))
            {
                // A null or empty domain takes the header-plus-certificate layout, with no domain
                // bytes at all.
                GetKerberosCertificateS4U(certificate, requestImpersonation);
                return;
            }

            byte[] rawCertificate = certificate.RawData;
            // Little-endian UTF-16 without a byte order mark, so "EXAMPLE" becomes 14 bytes, and
            // domain.Length*2 below equals rawDomain.Length.
            byte[] rawDomain = (new UnicodeEncoding(false, false)).GetBytes(domain);

            // Layout example: the header of Size bytes, then a 1,000-byte certificate, then 14
            // domain bytes at base + Size + 1000, for a BufferSize of Size + 1014.
            BufferSize = (uint)(KERB_CERTIFICATE_S4U_LOGON.Size + rawCertificate.Length + rawDomain.Length);
            Handle = SafeHGlobalHandle.AllocHGlobal(BufferSize);

            KERB_CERTIFICATE_S4U_LOGON kerbCertBuffer = new KERB_CERTIFICATE_S4U_LOGON
            {
                MessageType = KERB_LOGON_SUBMIT_TYPE.KerbCertificateS4ULogon,
                Flags = requestImpersonation ? 
                    (uint)KERB_CERTIFICATE_LOGON_FLAGS.CheckLogonHours : 
                    (uint)(KERB_CERTIFICATE_LOGON_FLAGS.CheckLogonHours | KERB_CERTIFICATE_LOGON_FLAGS.Identify),
                UserPrincipalName= new LSA_UNICODE_STRING(),
                DomainName = new LSA_UNICODE_STRING
                {
                    Length = (ushort)(domain.Length*2),
                    MaximumLength = (ushort)rawDomain.Length,
                    Buffer = new IntPtr(Handle.DangerousGetHandle().ToInt64() + KERB_CERTIFICATE_S4U_LOGON.Size + rawCertificate.Length)
                },
                CertificateLength = (uint)rawCertificate.Length,
                Certificate = new IntPtr(Handle.DangerousGetHandle().ToInt64() + KERB_CERTIFICATE_S4U_LOGON.Size)
            };

            Marshal.StructureToPtr(kerbCertBuffer, Handle.DangerousGetHandle(), false);
            Marshal.Copy(rawCertificate, 0, kerbCertBuffer.Certificate, rawCertificate.Length);
            Marshal.Copy(rawDomain, 0, kerbCertBuffer.DomainName.Buffer, rawDomain.Length);
        }

        #region IDisposable Members

        /// <summary>
        /// Handle stays null if allocation failed in the constructor, hence the check before
        /// closing.
        /// </summary>
        public void Dispose()
        {
            if (Handle != null)
            {
                Handle.Close();
            }
        }

        #endregion
    }
}
