/*
 * Wraps an X509Store with add, lookup and remove operations. Lookups by thumbprint or by subject
 * name return lists, so callers must handle zero or several matches.
 */
namespace Obrotro.DeliveryServices.Security.Certificates.Interfaces
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Security.Cryptography.X509Certificates;

    public interface ICertificateStore
    {
        X509Store Store { get; }

        ReadOnlyCollection<X509Certificate2> Certificates { get; }

        void AddCertificate(X509Certificate2 certificate);

        IList<X509Certificate2> GetCertificate(string thumbprint);

        IList<X509Certificate2> GetCertificateBySubjectName(string subjectName);

        void RemoveCertificate(X509Certificate2 toBeRemoved);

        void RemoveAllCertificates();
    }
}
