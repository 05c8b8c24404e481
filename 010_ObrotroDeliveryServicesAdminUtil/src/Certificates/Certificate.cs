/*
 * Wraps an X509Certificate2 behind ICertificate and turns its fields into display values. Names
 * fall back from the friendly name to the subject common name, and dates come straight from the
 * certificate or as remaining time. A wrapper is built either around an existing certificate, or
 * empty and then filled by Import, which parses PFX bytes such as those RawData produces. Equality
 * and hashing defer to the wrapped certificate.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
    public class Certificate : ICertificate
    {
        /// <summary>
        /// Stays null after the parameterless constructor until Import runs; meanwhile most members
        /// dereference it, so Import must come first.
        /// </summary>
        private X509Certificate2 WrappedCertificate;

        public Certificate()
        {
        }

        public Certificate(X509Certificate2 certificate)
        {
            if (certificate == null) throw new ArgumentNullException("certificate");

            WrappedCertificate = certificate;
        }

        public string FriendlyName
        {
            get
            {
                var name = RawCertificate.FriendlyName;
                // An empty friendly name falls back to the subject common name, so a certificate
                // with subject CN=Server01 and no friendly name shows Server01.
                return !string.IsNullOrEmpty(name) ? name : IssuedTo;
            }
        }

        public string IssuedBy
        {
            get { return RawCertificate.IssuerName.GetCommonName(); }
        }

        public string IssuedTo
        {
            get { return RawCertificate.SubjectName.GetCommonName(); }
        }

        public string Host
        {
            get
            {
                if (RawCertificate != null)
                {
                    return RawCertificate.GetNameInfo(X509NameType.DnsName, false);
                }

                return null;
            }
        }

        public string Thumbprint
        {
            get { return RawCertificate.GetCertHashString(); }
        }

        public bool IsValid
        {
            get { return true; }
        }

        public Nullable<InvalidCertificateReason> InvalidReason
        {
            get { return null; }
        }

        public TimeSpan TimeBeforeExpired
        {
            get 
            {
                var expirationDateUtc = RawCertificate.NotAfter.ToUniversalTime();
                // NotAfter is in local time, so it is converted to UTC before SystemTime.UtcNow is
                // subtracted; the span turns negative once the expiry moment has passed.
                return expirationDateUtc.Subtract(SystemTime.UtcNow);
            }
        }

        public DateTime ExpiryDate
        {
            get { return RawCertificate.NotAfter; }
        }

        public DateTime NotValidBeforeDate
        {
            get { return RawCertificate.NotBefore; }
        }


        public string ExpirationDateString
        {
            get { return RawCertificate.GetExpirationDateString(); }
        }

        public string EffectiveDateString
        {
            get { return RawCertificate.GetEffectiveDateString(); }
        }

        public virtual void DisplayCertificateProperties(IntPtr window)
        {
            try
            {
                // Opens the Windows certificate dialog owned by the given window handle; any
                // failure is traced and swallowed, so the caller's UI keeps running.
                X509Certificate2UI.DisplayCertificate(RawCertificate, window);
            }
            catch (Exception e)
            {
                Logging.Logger.TraceException(e, "Error while trying to display certificate");
            }
        }

        public X509Certificate2 RawCertificate
        {
            get { return WrappedCertificate; }
        }

        public byte[] RawData
        {
            // Exports as PFX through CertificateHelpers.ExportToRawData, which is the format
            // Import reads back with an empty password.
            get { return RawCertificate.ExportToRawData(); ; }
        }

        public void Import(byte[] rawData)
        {
            if (rawData == null || rawData.Length == 0)
                throw new ArgumentOutOfRangeException("rawData");

            var cert = new X509Certificate2();
            // The flags keep any private key in the machine key store, exportable and persisted
            // rather than removed when the object goes away.
            cert.Import(rawData, string.Empty, CertificateImportFlags);

            WrappedCertificate = cert;
        }

        public const X509KeyStorageFlags CertificateImportFlags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet;

        #region Equality

        public bool Equals(Certificate other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Equals(other.RawCertificate, RawCertificate);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Only an object whose runtime type is exactly Certificate gets past this check;
            // derived instances are rejected here.
            if (obj.GetType() != typeof (Certificate))
            {
                return false;
            }

            return Equals((Certificate) obj);
        }

        public override int GetHashCode()
        {
            int result = (RawCertificate != null ? RawCertificate.GetHashCode() : 0);
            return result;
        }

        #endregion
    }
}
