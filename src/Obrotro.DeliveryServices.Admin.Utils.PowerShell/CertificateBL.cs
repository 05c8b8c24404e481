// The admin utilities' certificate business logic, over the local machine's personal certificate store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell
{
    public class CertificateBL : ICertificateBL
    {
        public IList<ICertificate> GetCertificates()
        {
            return InStore(store => store.Certificates.Cast<X509Certificate2>().Select(c => (ICertificate)new Certificate(c)).ToList());
        }

        public IList<ICertificate> GetCertificate(string thumbprint)
        {
            return InStore(store => store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false)
                .Cast<X509Certificate2>().Select(c => (ICertificate)new Certificate(c)).ToList());
        }

        /// <summary>
        /// A self-signed certificate for this server, with its exportable key, added to the personal store
        /// (the server group join service's certificate, 029).
        /// </summary>
        public ICertificate CreateCertificate(string friendlyName)
        {
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + ServerInfo.LocalServer.Hostname, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var certificate = new Certificate();
                using (var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10)))
                {
                    certificate.Import(created.Export(X509ContentType.Pfx));
                }

                certificate.RawCertificate.FriendlyName = friendlyName;
                AddCertificate(certificate);
                return certificate;
            }
        }

        public void RemoveCertificate(ICertificate certificate)
        {
            InStore(store => { store.Remove(certificate.RawCertificate); return 0; }, OpenFlags.ReadWrite);
        }

        public void AddCertificate(ICertificate certificate)
        {
            InStore(store => { store.Add(certificate.RawCertificate); return 0; }, OpenFlags.ReadWrite);
        }

        private static T InStore<T>(Func<X509Store, T> action, OpenFlags flags = OpenFlags.ReadOnly)
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(flags);
            try
            {
                return action(store);
            }
            finally
            {
                store.Close();
            }
        }
    }
}
