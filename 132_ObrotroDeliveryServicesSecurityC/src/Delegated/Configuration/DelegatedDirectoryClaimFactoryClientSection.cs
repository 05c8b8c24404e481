/*
 * Holds the client-side settings for delegated directory claims: an enabled flag, a WCF client
 * endpoint and the list of required directory properties. DelegatedClientSettings builds a runtime
 * settings object from these values. The IAuthenticationSettingsSection members copy values
 * between the section and a StoreFront DelegatedDirectorySettings model: Set rewrites the section
 * in place and Get builds a new model.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration
{
    public class DelegatedDirectoryClaimFactoryClientSection : ConfigurationSection,
        Obrotro.StoreFrontConfiguration.Interfaces.IAuthenticationSettingsSection
    {
        const string EnabledPropertyName = "enabled";

        const string EndpointPropertyName = "clientEndpoint";

        const string RequiredPropertiesCollectionName = "requiredProperties";

        [ConfigurationProperty(EnabledPropertyName, IsRequired = true)]
        public virtual bool Enabled
        {
            get { return (bool)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value;}
        }

        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            get { return (ClientEndpointElement)this[EndpointPropertyName]; }
            set { this[EndpointPropertyName] = value; }
        }

        /// <summary>
        /// This is the section's default collection, so property elements sit directly under the
        /// section. Each element's property name is its key.
        /// </summary>
        [DictionaryAttribute(RequiredPropertiesCollectionName)]
        [ConfigurationProperty(RequiredPropertiesCollectionName, IsDefaultCollection = true, IsRequired = true)]
        public RequiredPropertyCollection RequiredProperties
        {
            get { return this[RequiredPropertiesCollectionName] as RequiredPropertyCollection; }
            set { this[RequiredPropertiesCollectionName] = value; }
        }

        /// <summary>
        /// Built on the first read of DelegatedClientSettings and then reused. Later changes made
        /// through the setters or Set do not rebuild it.
        /// </summary>
        private DelegatedDirectoryClaimFactorySettings clientSettings;

        public DelegatedDirectoryClaimFactorySettings DelegatedClientSettings
        {
            get
            {
                // ToArray copies the required names at that moment. For example, after Set
                // replaces the required properties, a settings object read earlier still holds the
                // old array.
                return clientSettings ??
                       (clientSettings = new DelegatedDirectoryClaimFactorySettings()
                       {
                           Enabled = this.Enabled,
                           Endpoint = ClientEndpoint.ClientEndpoint,
                           RequiredProperties = RequiredProperties.ToArray()                           
                       });
                
            }
        }



        #region IAuthenticationSettingsSection Interface
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Only a DelegatedDirectorySettings model is accepted; any other object fails with
            // NullReferenceException.
            var settings = configurationObject as Obrotro.StoreFront.Model.Authentication.DelegatedDirectorySettings;
            if (settings == null)
            {
                throw new NullReferenceException("DelegatedDirectorySettings");
            }

            // Clearing first makes Set replace the list rather than merge into it, so the section
            // ends up with exactly the model's properties.
            RequiredProperties.Clear();
            foreach (var requiredProperty in settings.RequiredProperties)
            {
                var requiredPropertyElement = new RequiredPropertyElement();
                requiredPropertyElement.RequiredProperty = requiredProperty;
                RequiredProperties.Add(requiredPropertyElement);
            }

            Enabled = settings.Enabled;
            
            ClientEndpoint.Set(settings.ClientEndpoint);
            
        }

        public IConfigObject Get()
        {
            // Each call returns a new model filled from the current section values.
            var dds = new Obrotro.StoreFront.Model.Authentication.DelegatedDirectorySettings();

            RequiredProperties.Entries().ToList().ForEach(ent => dds.RequiredProperties.Add(ent.RequiredProperty));            
            dds.ClientEndpoint = (Obrotro.StoreFront.Model.WindowsServices.Common.ClientEndpoint)ClientEndpoint.Get();
            
            dds.Enabled = Enabled;
            
            return dds;
        }

        public string SectionName
        {
            get 
            {
               return this.SectionInformation.Name;
            }
        }

        #endregion
    }
}
