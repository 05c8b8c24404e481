/*
 * Holds SAML signing certificates as configuration elements with a thumbprint and a subject, and
 * converts them to and from a SigningCertificates object through Set and Get. A
 * thumbprint-to-subject dictionary is built lazily from the elements and then cached in a field.
 * The cache is rebuilt only while that field is still null.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;

    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.StoreFront.Model.Authentication.SAML20;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    [ConfigurationCollection(typeof(SigningCertificateElement))]
    public class SigningCertificateCollection : ConfigurationElementCollection<string, SigningCertificateElement>, IConfigManagement
    {
        private Dictionary<string, string> signingCertificates;

        /// <summary>
        /// Gets the signing certificates.
        /// </summary>
        public Dictionary<string, string> SigningCertificates
        {
            get
            {
                // The first read builds the dictionary; every later read returns that same
                // instance.
                if (this.signingCertificates == null)
                {
                    this.BuildSigningCertificates();
                }
                return this.signingCertificates;
            }
        }

        private void BuildSigningCertificates()
        {
            this.signingCertificates = new Dictionary<string, string>();
            foreach (SigningCertificateElement cert in this)
            {
                // Dictionary.Add throws ArgumentException if two elements share a thumbprint.
                this.signingCertificates.Add(cert.Thumbprint, cert.Subject);
            }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            SigningCertificates newSigningCertificateValues = configurationObject as SigningCertificates;
            if (newSigningCertificateValues == null)
            {
                // Reached for a non-null object that is not a SigningCertificates.
                throw new NullReferenceException("SigningCertificates");
            }

            // Clearing first makes Set a full replacement of the elements rather than a merge.
            this.Clear();
            foreach (var cert in newSigningCertificateValues)
            {
                this.Add(new SigningCertificateElement() { Thumbprint = cert.Key, Subject = cert.Value });
            }
        }

        public IConfigObject Get()
        {
            var certificates = new SigningCertificates();
            // Each call builds a new SigningCertificates from the current elements, so the
            // returned object is not linked to this collection.
            this.Entries().ToList().ForEach(cert => certificates.Add(cert.Thumbprint, cert.Subject));
            return certificates;
        }

    }
}
