using System;
using System.Configuration;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration
{
    /// <summary>
    /// Represents the configuration element holding the SAML identity provider and service provider settings.
    /// </summary>
    public class SamlElement : ConfigurationElement, IConfigManagement
    {
        /// <summary>
        /// Name of the IdentityProvider element.
        /// </summary>
        private const string IdentityProviderName = "identityProvider";

        /// <summary>
        /// Name of the ServiceProvider element.
        /// </summary>
        public const string ServiceProviderName = "serviceProvider";

        /// <summary>
        /// Gets or sets the identity provider element.
        /// </summary>
        [ConfigurationProperty(IdentityProviderName, IsRequired = true)]
        public IdentityProviderElement IdentityProvider
        {
            // The cast relies on the ConfigurationProperty attribute having declared this type for
            // the name. The configuration system creates the child element on first access, so the
            // getter does not return null.
            get { return (IdentityProviderElement)this[IdentityProviderName]; }
            set { this[IdentityProviderName] = value; }
        }

        /// <summary>
        /// Gets or sets the service provider element.
        /// </summary>
        [ConfigurationProperty(ServiceProviderName, IsRequired = true)]
        public ServiceProviderElement ServiceProvider
        {
            // This is the same pattern as IdentityProvider. Both elements are required, so a file
            // that lacks either fails to load.
            get { return (ServiceProviderElement)this[ServiceProviderName]; }
            set { this[ServiceProviderName] = value; }
        }

        /// <summary>
        /// Builds the SAML settings for use in the module.
        /// </summary>
        /// <param name="certificateManager">The certificate manager object.</param>
        /// <returns>SAML settings</returns>
        public SamlSettings BuildSamlSettings(ICertificateManager certificateManager)
        {
            // The identity provider settings need no certificates. The service provider build
            // looks up certificates and can throw ConfigurationErrorsException when signing or
            // export settings are inconsistent.
            return new SamlSettings
            {
                IdentityProvider = IdentityProvider.IdentityProviderSettings,
                ServiceProvider = ServiceProvider.BuildServiceProviderSettings(certificateManager)
            };
        }

        /// <summary>
        /// Stores the state of the configuration element.
        /// </summary>
        /// <param name="configurationObject">An object that has stored the configuration state.</param>
        public void Set(IConfigObject configurationObject)
        {
            // A null argument is rejected before the type check, so callers get
            // ArgumentNullException here rather than the NullReferenceException below.
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");

            var saml = configurationObject as Obrotro.StoreFront.Model.Authentication.SAML20.Saml;

            // An object of any other IConfigObject type is rejected as well. The exception type is
            // NullReferenceException, which callers must catch if they pass mismatched models.
            if (saml == null) throw new NullReferenceException("Saml");

            // Each child copies its own part of the model. If the service provider part throws,
            // the identity provider changes made here stay in place.
            IdentityProvider.Set(saml.IdentityProvider);
            ServiceProvider.Set(saml.ServiceProvider);
        }

        /// <summary>
        /// Loads state from a configuration element.
        /// </summary>
        /// <returns>The current state of the configuration element.</returns>
        public IConfigObject Get()
        {
            // The casts assume each child's Get returns the matching model type. That holds for
            // the child Get methods shown.
            return new Obrotro.StoreFront.Model.Authentication.SAML20.Saml
            {
                ServiceProvider = (Obrotro.StoreFront.Model.Authentication.SAML20.ServiceProvider)ServiceProvider.Get(),
                IdentityProvider = (Obrotro.StoreFront.Model.Authentication.SAML20.IdentityProvider)IdentityProvider.Get()
            };
        }
    }
}
