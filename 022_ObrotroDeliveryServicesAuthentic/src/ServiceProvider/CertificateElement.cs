using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider
{
    /// <summary>
    /// Represents a configuration element holding certificate properties.
    /// </summary>
    public class CertificateElement : ConfigurationElement, IConfigManagement
    {
        #region Constants

        #region Configuration File Property Names

        /* Do not change without backwards compatibility issues! */

        /// <summary>
        /// Name of the Id element
        /// </summary>
        private const string IdPropertyName = "certificateManagerId";

        #endregion

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the Id of the certificate
        /// </summary>
        [ConfigurationProperty(IdPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Id
        {
            // The Id is the collection key, so two entries with the same id count as the same
            // element. The default "_" applies when the attribute is missing.
            get { return this[IdPropertyName] as string; }
            set { this[IdPropertyName] = value; }
        }

        #endregion

        #region IConfigManagement Members

        /// <summary>
        /// Stores the state of the configuration element.
        /// </summary>
        /// <param name="configurationObject">An object that has stored the configuration state.</param>
        public void Set(IConfigObject configurationObject)
        {
            // Null input throws ArgumentNullException. A non-certificate model throws
            // NullReferenceException just below.
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");

            var certificate = configurationObject as Obrotro.StoreFront.Model.Authentication.SAML20.Certificate;

            if (certificate == null) throw new NullReferenceException("Certificate");

            // Only the id is stored. The certificate itself is resolved through the certificate
            // manager when the settings are built.
            Id = certificate.Id;
        }

        /// <summary>
        /// Loads state from a configuration element.
        /// </summary>
        /// <returns>The current state of the configuration element.</returns>
        public IConfigObject Get()
        {
            // Get always builds a new model object from the stored id. Changing the returned
            // object does not change this element.
            return new Certificate(Id);
        }

        #endregion IConfigManagement Members
    }
}
