using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// A downloaded certificate revocation list, held as a CryptoAPI CRL context so that it can be
    /// cached in the CRL store that revocation checking reads (CryptoAPI, like the check itself).
    /// </summary>
    internal sealed class Crl : IDisposable
    {
        private const string id_ce_cRLDistributionPoints = "2.5.29.31";
        private const uint X509_ASN_ENCODING = 0x00000001;
        private const uint PKCS_7_ASN_ENCODING = 0x00010000;
        private const uint CERT_STORE_ADD_NEWER = 6;
        private const int CRYPT_E_EXISTS = unchecked((int)0x80092005);

        [DllImport("Crypt32.DLL", SetLastError = true)]
        private static extern IntPtr CertCreateCRLContext(uint dwCertEncodingType, byte[] pbCrlEncoded, uint cbCrlEncoded);

        [DllImport("Crypt32.DLL", SetLastError = true)]
        private static extern bool CertFreeCRLContext(IntPtr pCrlContext);

        [DllImport("Crypt32.DLL", SetLastError = true)]
        private static extern bool CertAddCRLContextToStore(IntPtr hCertStore, IntPtr pCrlContext, uint dwAddDisposition, IntPtr ppStoreContext);

        private IntPtr context;

        /// <summary>
        /// Parses a DER encoded CRL.
        /// </summary>
        public Crl(byte[] encoded)
        {
            context = CertCreateCRLContext(X509_ASN_ENCODING | PKCS_7_ASN_ENCODING, encoded, (uint)encoded.Length);
            if (context == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Adds the CRL to the store unless the store already holds the same or a newer one.
        /// </summary>
        public void AddToStore(X509Store store)
        {
            if (!CertAddCRLContextToStore(store.StoreHandle, context, CERT_STORE_ADD_NEWER, IntPtr.Zero))
            {
                int error = Marshal.GetLastWin32Error();
                if (error != CRYPT_E_EXISTS)
                {
                    throw new Win32Exception(error);
                }
            }
        }

        public void Dispose()
        {
            if (context != IntPtr.Zero)
            {
                CertFreeCRLContext(context);
                context = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The URIs in the full names of the certificate's CRL distribution points.
        /// </summary>
        public static IEnumerable<Uri> GetCrlDistributionPoints(X509Certificate2 certificate)
        {
            List<Uri> uris = new List<Uri>();
            X509Extension extension = certificate.Extensions[id_ce_cRLDistributionPoints];
            if (extension != null)
            {
                CollectUris(extension.RawData, uris);
            }
            return uris;
        }

        private static void CollectUris(byte[] der, List<Uri> uris)
        {
            DERIterator iterator = new DERIterator(der);
            for (DERInfo info = iterator.iterate(); info != null; info = iterator.iterate())
            {
                Uri uri;
                if (info.Class == DERInfo.Classes.Universal && info.Tag == DERInfo.Tags.Sequence)
                {
                    CollectUris(info.Contents, uris); // the points, a point
                }
                else if (info.RawTag == 0xA0)
                {
                    CollectUris(info.Contents, uris); // distributionPoint, fullName
                }
                else if (info.RawTag == 0x86 && Uri.TryCreate(Encoding.ASCII.GetString(info.Contents), UriKind.Absolute, out uri))
                {
                    uris.Add(uri); // uniformResourceIdentifier
                }
            }
        }
    }
}
