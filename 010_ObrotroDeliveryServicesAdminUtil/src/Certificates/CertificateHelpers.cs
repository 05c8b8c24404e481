/*
 * Static helpers that build ICertificate objects from PFX bytes, export certificates to that
 * format and pull the common name out of a distinguished name. Certificate uses the extension
 * methods for its RawData, IssuedBy and IssuedTo values.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
    public static class CertificateHelpers
    {
        static readonly Type CertificateImplementationClass = typeof(Certificate);
        public const X509ContentType CertificateExportContentType = X509ContentType.Pfx;

        public static ICertificate GetCertificateFromRawData(Byte[] certificateRawData)
        {
            if (certificateRawData == null)
                throw new ArgumentNullException("certificateRawData");

            try
            {
                // Created through reflection on the Certificate type, which needs its
                // parameterless constructor; the instance stays empty until Import fills it.
                var certificate = (ICertificate)Activator.CreateInstance(CertificateImplementationClass);
                certificate.Import(certificateRawData);
                return certificate;
            }
            catch (Exception e)
            {
                Logging.Logger.LogException(e, Resources.ExceptionInCertificateImport_Error_LogMessage);
                // The bare throw keeps the original exception and stack for the caller, including
                // the ArgumentOutOfRangeException raised for an empty array.
                throw;
            }
        }

        public static void TraceCertificateFromRawData(byte[] certificateByte)
        {
            // A null array is skipped silently, while an empty or unreadable one still throws from
            // GetCertificateFromRawData after being logged.
            if(certificateByte != null)
            {
                var cert = GetCertificateFromRawData(certificateByte);
                if(cert != null)
                {
                    Logger.TraceInfo("Certificate Thumbprint: {0}", cert.Thumbprint);
                    Logger.TraceInfo("Certificate Friendly Name: {0}", cert.FriendlyName);
                    Logger.TraceInfo("Certificate Issued By: {0}", cert.IssuedBy);
                    Logger.TraceInfo("Certificate Issued To: {0}", cert.IssuedTo);
                }
            }
        }

        public static byte[] ExportToRawData(this X509Certificate2 certificate)
        {
            return certificate.Export(CertificateExportContentType);
        }

        public static string GetCommonName(this X500DistinguishedName distinguishedName)
        {
            string fullName = distinguishedName.Name;
            if (fullName == null)
                return string.Empty;

            int commonNameIndex = fullName.IndexOf("CN=");

            // Takes everything after the first "CN=" to the end of the string, so "CN=Server01"
            // yields "Server01"; a name without "CN=" comes back whole.
            return (IsFoundCommonName(commonNameIndex)) ? fullName.Substring(commonNameIndex + 3) : fullName;
        }

        static bool IsFoundCommonName(int indexOfCommonName)
        {
            return indexOfCommonName != -1;
        }
    }
}
