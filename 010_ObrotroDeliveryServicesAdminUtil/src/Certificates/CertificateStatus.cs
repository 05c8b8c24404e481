/*
 * Derives expiry flags for one ICertificate from its TimeBeforeExpired and passes through its name
 * and expiration text. Equality and hashing follow the wrapped certificate.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
    public class CertificateStatus : ICertificateStatus
    {
        public CertificateStatus(ICertificate certificate)
      {
        if (certificate == null) throw new ArgumentNullException("certificate");
        Certificate = certificate;
      }

      private ICertificate Certificate { get; set; }

      public string FriendlyName
      {
        get { return Certificate.FriendlyName; }
      }

      public bool IsCertificateExpired
      {
        get
        {
          // TimeSpan.Days truncates toward zero, so a certificate that expired 10 hours ago has
          // Days 0 and is not reported as expired; the flag turns true only from a full day past
          // expiry.
          return Certificate.TimeBeforeExpired.Days  < 0;
        }
      }

      public bool IsCertificateAboutToExpire
      {
        get
        {
            var days = Certificate.TimeBeforeExpired.Days;
            // A remaining span of 30.9 days gives Days 30 and counts as about to expire, while
            // 31.0 does not; the lower bound keeps this flag and IsCertificateExpired from both
            // being true.
            return days <= 30 && days >= 0;
        }
      }

      public string ExpirationDateString
      {
        get { return Certificate.ExpirationDateString; }
      }

        public bool Equals(CertificateStatus other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Equals(other.Certificate, Certificate);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != typeof(CertificateStatus))
                return false;

            return Equals((CertificateStatus)obj);
        }

        public override int GetHashCode()
        {
            if (Certificate == null || Certificate.RawCertificate == null)
                return 0;

            return Certificate.RawCertificate.GetHashCode();
        }
    }
}
