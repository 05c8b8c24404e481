/*
 * Reads the configuration section whose entries each pair an id with a thumbprint, and turns those
 * entries into an id-to-certificate map by matching them against a certificate store. Set and Get
 * convert between the entry list and the Certificates model object. Set replaces every entry, and
 * Get builds a new model from the current entries.
 */
namespace Obrotro.DeliveryServices.Security.Certificates.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Diagnostics;
    using Obrotro.StoreFront.Model.Common;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class CertificateManagerSection : System.Configuration.ConfigurationSection, IConfigManagementSection
    {
        private const string CertificatesCollectionName = "certificates";

        /// <summary>
        /// This is the required default collection, so its entries sit directly under the section
        /// element. The getter's as-cast returns null if the stored value is not a
        /// CertificateCollection.
        /// </summary>
        [ConfigurationProperty(CertificatesCollectionName, IsDefaultCollection = true, IsRequired = true)]
        public CertificateCollection Certificates
        {
            get
            {
                var coll = this[CertificatesCollectionName] as CertificateCollection;
                return coll;
            }
        }

        /// <summary>
        /// The store is scanned once for each configured entry. Thumbprints are compared without
        /// regard to case, so "ab12" matches "AB12", and the first match wins. An entry with an
        /// empty id or no match is only traced as a warning and left out, so the map can be smaller
        /// than the configuration, or empty. Dictionary.Add throws if the same id reaches it twice.
        /// </summary>
        public IDictionary<string, X509Certificate2> GetCertificateDictionary(ICertificateStore dsCertificateStore)
        {
            if (dsCertificateStore == null)
            {
                throw new ArgumentNullException("dsCertificateStore");
            }

            var dsCertificates = dsCertificateStore.Certificates;

            var certDictionary = new Dictionary<string, X509Certificate2>();

            foreach (CertificateElement element in Certificates)
            {
                var id = element.Id;

                var cert = (from c in dsCertificates where (String.Compare(c.Thumbprint, element.Thumbprint, true) == 0) select c).FirstOrDefault();

                if (!string.IsNullOrEmpty(id) && (cert != null))
                {
                    Trace.Tracer.WriteVerbose("Adding certificate {0} [{1}] to dictionary", id, cert.Thumbprint);
                    certDictionary.Add(id, cert);
                }
                else
                {
                    Trace.Tracer.WriteWarning("Certificate {0} [{1}] was not found in the Delivery Services certificate store", id, element.Thumbprint);
                }
            }

            return certDictionary;
        }

        public string SectionName
        {
            get { return SectionInformation.Name; }
        }

        /// <summary>
        /// Any input that is not a Certificates object throws NullReferenceException. The existing
        /// entries are cleared first, so the call replaces the list rather than merging into it.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var certificates = configurationObject as Certificates;
            if (certificates == null)
            {
                throw new NullReferenceException("Certificates");
            }
            this.Certificates.Clear();
            certificates.ForEach(cert =>
            {
                this.Certificates.Add(new CertificateElement
                {
                    Id = cert.Id,
                    Thumbprint = cert.Thumbprint
                });
            });
        }

        /// <summary>
        /// Changing the returned object does not change the section until it is passed back to Set.
        /// </summary>
        public IConfigObject Get()
        {
            var certificates = new Certificates();
            certificates.AddRange(this.Certificates.Entries().Select(cert => new Obrotro.StoreFront.Model.Common.Certificate(cert.Id) { Thumbprint = cert.Thumbprint }).ToList());
            return certificates;
        }
    }
}
