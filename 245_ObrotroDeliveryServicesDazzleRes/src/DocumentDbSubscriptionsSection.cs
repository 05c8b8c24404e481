using System;
using System.Configuration;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.DocumentDbConfiguration
{
    /// <summary>
    ///     Defines the section structure from the web.config file.
    /// </summary>
    public class DocumentDbSubscriptionsSection : ConfigurationSection, IStoreSettingsSection
    {
        #region Public Methods

        /// <summary>
        ///     The name of this section.
        /// </summary>
        public string SectionName => SectionInformation.Name; 
        
        /// <summary>
        ///     Sets the values of this section with the specified data.  It is expected that all properties
        ///     from the <see cref="ConfigurationSection"/> are supported.
        /// </summary>
        /// <param name="configurationObject">The configuration object used to set the specified values.</param>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException(nameof(configurationObject));
            }
            // Only a DocumentDbSettings instance is accepted; any other IConfigObject type ends in
            // an exception rather than a partial copy.
            var settings = configurationObject as DocumentDbSettings;
            if (settings == null)
            {
                throw new NullReferenceException("Service");
            }
            // All four values are copied as given, so null strings from the settings object
            // overwrite the configured values.
            Uri = settings.Uri;
            PrivateKey = settings.PrivateKey;
            DeploymentId = settings.DeploymentId;
            Enabled = settings.Enabled;
        }

        /// <summary>
        ///     Retrieves the properties of this section.
        /// </summary>
        /// <returns>An IConfigObject with all of the properties of this section.</returns>
        public IConfigObject Get()
        {
            // A new settings object is built on each call, so changes made to it do not reach this
            // section until passed back through Set.
            return new DocumentDbSettings
            {
                Uri = this.Uri,
                PrivateKey = this.PrivateKey,
                DeploymentId = this.DeploymentId,
                Enabled = this.Enabled
            };
        }

        #endregion

        #region Properties

        [ConfigurationProperty(DbUriName, IsRequired = false, DefaultValue = "")]
        public string Uri
        {
            // Unset string attributes return their declared defaults: empty for uri and
            // privateKey, "default" for deploymentId.
            get { return this[DbUriName] as string; }
            set { this[DbUriName] = value; }
        }

        [ConfigurationProperty(PrivateKeyName, IsRequired = false, DefaultValue = "")]
        public string PrivateKey
        {
            get { return this[PrivateKeyName] as string; }
            set { this[PrivateKeyName] = value; }
        }

        [ConfigurationProperty(DeploymentIdName, IsRequired = false, DefaultValue = "default")]
        public string DeploymentId
        {
            get { return this[DeploymentIdName] as string; }
            set { this[DeploymentIdName] = value; }
        }

        [ConfigurationProperty(EnabledName, IsRequired = true, DefaultValue = "false")]
        public bool Enabled
        {
            // The indexer holds a bool here; the "false" default string is converted by the
            // configuration system to the property type, so the cast does not fail when the
            // attribute is absent.
            get { return (bool)this[EnabledName]; }
            set { this[EnabledName] = value; }
        }

        #endregion
        #region Private Variables

        /// <summary>
        /// These names are the attribute names read from the web.config element; renaming them
        /// breaks existing configuration files.
        /// </summary>
        private const string DbUriName = "uri";
        private const string PrivateKeyName = "privateKey";
        private const string DeploymentIdName = "deploymentId";
        private const string EnabledName = "enabled";

        #endregion

    }
}
