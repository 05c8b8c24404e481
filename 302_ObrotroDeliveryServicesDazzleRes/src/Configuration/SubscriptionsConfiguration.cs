using System;
using System.Configuration;

using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;


namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Configuration
{
    /// <summary>
    /// Implements the configuration handler for the subscriptions section.
    /// </summary>
    public class SubscriptionsConfiguration : ConfigurationSection, IConfigManagementSection
    {
        #region Attributes

        /// <summary>
        /// Defines the name of the enabled attribute.
        /// </summary>
        private const string EnabledAttribute = "enabled";

        /// <summary>
        /// Defines the name of the connection string key attribute.
        /// </summary>
        private const string ConnectionStringKeyAttribute = "connectionStringKey";

        /// <summary>
        /// Defines the name of the provider factory name attribute.
        /// </summary>
        private const string FactoryNameAttribute = "factoryName";

        /// <summary>
        /// Gets or sets a value indicating whether the managed subscription is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true)]
        public bool Enabled
        {
            // The cast is unboxed directly; the attribute is required, so the section fails to
            // load when it is absent.
            get { return (bool)this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }

        /// <summary>
        /// Gets or sets the name of the factory.
        /// </summary>
        /// <value>The name of the provider.</value>
        [ConfigurationProperty(FactoryNameAttribute, IsRequired = true)]
        public string FactoryName
        {
            // The "as" cast gives null instead of throwing if the stored value is not a string.
            get { return this[FactoryNameAttribute] as string; }
            set { this[FactoryNameAttribute] = value; }
        }

        /// <summary>
        /// Gets or sets the connection string key.
        /// </summary>
        /// <value>The string key of the databse connection string.</value>
        [ConfigurationProperty(ConnectionStringKeyAttribute, IsRequired = true, DefaultValue = "_")]
        public string ConnectionStringKey
        {
            // If the attribute is not set, the default "_" is returned rather than null.
            get { return this[ConnectionStringKeyAttribute] as string; }
            set { this[ConnectionStringKeyAttribute] = value; }
        }

        #endregion

        #region Implementation of IConfigManagement

        /// <summary>
        /// Commits the specified <see cref="IConfigObject"/> configuration to persistent storage.
        /// </summary>
        /// <param name="configurationObject">The configuration object containing the latest configuration information.</param>
        /// <exception cref="ArgumentNullException"><paramref name="configurationObject"/> has value of <c>null</c>.</exception>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Only the store's Subscription model is accepted; any other IConfigObject is rejected
            // below.
            var subscriptionSettings = configurationObject as Obrotro.StoreFront.Model.Store.Subscription;
            if (subscriptionSettings == null)
            {
                // A wrong type is reported as a NullReferenceException, so callers catching
                // ArgumentException will not see it.
                throw new NullReferenceException("GotoApplications");
            }

            // Set the configuration location.
            ConnectionStringKey = subscriptionSettings.ConnectionString;

            // Determine whether subscriptions are enabled.
            Enabled = subscriptionSettings.Enabled;

            // Fields are assigned one by one; if one assignment throws, the fields set before it
            // keep their new values.
            FactoryName = subscriptionSettings.FactoryName;
        }

        /// <summary>
        /// Gets the current configuration definition.
        /// </summary>
        /// <returns>IConfigObject.</returns>
        public IConfigObject Get()
        {
            // The model's ConnectionString holds the key name, not the connection string itself,
            // mirroring Set.
            var result = new Obrotro.StoreFront.Model.Store.Subscription
                {
                    Enabled = Enabled,
                    FactoryName = FactoryName,
                    ConnectionString = ConnectionStringKey 
                };

            return result;
        }

        /// <summary>
        /// Gets the name of the section.
        /// </summary>
        /// <value>The name of the section.</value>
        public string SectionName
        {
            // This is the name the section was registered under in configuration, not a fixed
            // constant.
            get { return SectionInformation.Name; }
        }

        #endregion
    }
}
