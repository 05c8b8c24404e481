using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.Adapters.Helpers;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider
{
    /// <summary>
    /// Represents the certificates collection exposed in the saml authentication settings web.config configuration
    /// </summary>
    [ConfigurationCollection(typeof(CertificateElement))]
    public class CertificateCollection : ConfigurationElementCollection<string, CertificateElement>, IConfigManagement
    {
        /// <summary>
        /// Name of the element exposing the name of the desired certificate
        /// </summary>
        private const string ExportIdPropertyName = "export";

        /// <summary>
        /// Gets or sets the id of the certificate for exporting it in the metadata
        /// </summary>
        [ConfigurationProperty(ExportIdPropertyName, IsRequired = true, DefaultValue = "_")]
        public string ExportId
        {
            // The attribute default "_" applies when the attribute is absent, so the value is
            // never null for a loaded file. Set may still assign null from the model.
            get { return base[ExportIdPropertyName] as string; }
            set { base[ExportIdPropertyName] = value; }
        }

        /// <summary>
        /// Gets the certificate collection entry that has the key <paramref name="key"/>
        /// </summary>
        /// <param name="key">The key of the entry in the collection</param>
        /// <returns>A <see cref="CertificateElement"/> representing the collection entry that has the key <paramref name="key"/></returns>
        public new CertificateElement this[string key]
        {
            // This hides the base indexer so the lookup by key returns the typed element. An
            // unknown key returns null from BaseGet.
            get { return (CertificateElement)this.BaseGet(key); }
        }

        #region IConfigManagement Members

        /// <summary>
        /// Stores the state of the configuration element.
        /// </summary>
        /// <param name="configurationObject">An object that has stored the configuration state.</param>
        public void Set(IConfigObject configurationObject)
        {
            // Null is rejected first, separately from a wrong model type.
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");

            var certificates = configurationObject as Obrotro.StoreFront.Model.Authentication.SAML20.Certificates;

            if (certificates == null) throw new NullReferenceException("Certificates");

            // The export id is copied before the entries are rebuilt. It is not checked against
            // the entries here; that check happens only when the service provider settings are
            // built.
            ExportId = certificates.Id;

            // The collection is cleared so Set replaces the entries instead of merging them.
            // Adding an entry whose key is already present depends on the base collection's
            // duplicate handling.
            Clear();

            foreach (var certificate in certificates)
            {
                var config = new CertificateElement();
                config.Set(certificate);
                Add(config);
            }
        }

        /// <summary>
        /// Loads state from a configuration element.
        /// </summary>
        /// <returns>The current state of the configuration element.</returns>
        public IConfigObject Get()
        {
            //instantiate configuration model
            var certificates = new Certificates
            {
                Id = ExportId
            };

            // Entries keep their configuration order, and each is cast to the model certificate
            // returned by CertificateElement.Get.
            this.Entries().ForEach(cert => certificates.Add((Obrotro.StoreFront.Model.Authentication.SAML20.Certificate)cert.Get()));
            
            return certificates;
        }

        #endregion IConfigManagement Members
    }
}
