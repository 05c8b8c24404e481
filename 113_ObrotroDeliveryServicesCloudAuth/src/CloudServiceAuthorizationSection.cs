/*
 * Maps a configuration section to a ServiceSettings object and back. Get checks the section and
 * builds a new ServiceSettings from it. Set writes a ServiceSettings into the section and replaces
 * the URL list. Scalar values are stored through the ConfigurationElement indexer under their
 * attribute names. The URLs are the section's unnamed default collection, so their elements sit
 * directly inside the section element. Get requires the enabled attribute to be written out, and
 * when it is true it also requires a private key and a service name.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Cloud.Authorization.Model;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Cloud.Authorization.Configuration
{
    public class CloudServiceAuthorizationSection : ConfigurationSection, IAuthenticationSettingsSection,
        IConfigManagementSection, IStoreSettingsSection
    {
        /// <summary>
        /// Path that SettingsParser falls back to when it is given no section path.
        /// </summary>
        public static readonly string DefaultSectionPath = "obrotro.deliveryservices/cloudServiceAuthorization";
        public static readonly string DefaultSectionName = "cloudServiceAuthorization";

        private const string EnabledAttributeName = "enabled";
        private const string ServiceUrlsAttributeName = "serviceUrls";
        private const string InstanceIdAttributeName = "instanceId";
        private const string PrivateKeyAttributeName = "privateKey";
        private const string ServiceNameAttributeName = "serviceName";
        private const string TenantGuidAttributeName = "tenantGuid";

        /// <summary>
        /// The empty property name together with IsDefaultCollection lets URL elements appear as
        /// direct children of the section instead of inside a wrapper element.
        /// </summary>
        [DictionaryAttribute(ServiceUrlsAttributeName)]
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true)]
        public ServiceUrlCollection ServiceUrls
        {
            get
            {
                // The `as` cast gives null rather than throwing if the stored value is not a
                // ServiceUrlCollection, which is why Get tests for null.
                return base[string.Empty] as ServiceUrlCollection;
            }
            set
            {
                base[string.Empty] = value;
            }
        }

        /// <summary>
        /// The string default "False" is converted to a bool by the configuration property, so the
        /// unboxing cast in the getter still works when the attribute is absent.
        /// </summary>
        [ConfigurationProperty(EnabledAttributeName, IsRequired = false, DefaultValue = "False")]
        public bool Enabled
        {
            get
            {
                return (bool)this[EnabledAttributeName];
            }
            set
            {
                this[EnabledAttributeName] = value;
            }
        }

        [ConfigurationProperty(InstanceIdAttributeName, IsRequired = false, DefaultValue = "")]
        public string InstanceId
        {
            get
            {
                return this[InstanceIdAttributeName] as string;
            }
            set
            {
                this[InstanceIdAttributeName] = value;
            }
        }

        [ConfigurationProperty(PrivateKeyAttributeName, IsRequired = false, DefaultValue = "")]
        public string PrivateKey
        {
            get
            {
                return this[PrivateKeyAttributeName] as string;
            }
            set
            {
                this[PrivateKeyAttributeName] = value;
            }
        }

        [ConfigurationProperty(ServiceNameAttributeName, IsRequired = false, DefaultValue = "")]
        public string ServiceName
        {
            get
            {
                return this[ServiceNameAttributeName] as string;
            }
            set
            {
                this[ServiceNameAttributeName] = value;
            }
        }

        [ConfigurationProperty(TenantGuidAttributeName, IsRequired = false, DefaultValue = "")]
        public string TenantGuid
        {
            get
            {
                return this[TenantGuidAttributeName] as string;
            }
            set
            {
                this[TenantGuidAttributeName] = value;
            }
        }

        public string SectionName
        {
            get { return SectionInformation.Name; }
        }

        /// <summary>
        /// Overwrites the scalar values and rebuilds the URL list from the given settings object.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (null == configurationObject)
            {
                throw new ArgumentNullException("configurationObject");
            }
            // Any IConfigObject that is not a ServiceSettings is rejected with
            // ArgumentOutOfRangeException.
            var settings = configurationObject as ServiceSettings;
            if (null == settings)
            {
                throw new ArgumentOutOfRangeException("ServiceSettings");
            }

            this.Enabled = settings.Enabled;
            this.InstanceId = settings.InstanceId;
            this.PrivateKey = settings.PrivateKey;
            this.ServiceName = settings.ServiceName;

            // The list is cleared before adding so that old entries do not survive. For example, a
            // section holding two URLs that is set from settings with one URL ends up with one.
            this.ServiceUrls.Clear();
            // A null URL list leaves the section with no URLs rather than throwing.
            if (settings.ServiceUrls != null)
            {
                settings.ServiceUrls.ForEach(url => this.ServiceUrls.Add(new ServiceUrlElement { ServiceUrl = url }));
            }
        }

        public IConfigObject Get()
        {
            // SetHere means the attribute is written in this section itself. A value that comes
            // from the default or is inherited fails, so a missing enabled attribute throws even
            // though it has a default of False.
            var node = ElementInformation.Properties[EnabledAttributeName];
            if (node.ValueOrigin != PropertyValueOrigin.SetHere)
            {
                throw new ConfigurationErrorsException(EnabledAttributeName, null, ElementInformation.Source,
                    ElementInformation.LineNumber);
            }

            // The key and name are only required when the section is enabled, so a disabled
            // section with empty values still loads.
            if (Enabled)
            {
                if (string.IsNullOrEmpty(PrivateKey))
                {
                    throw new ConfigurationErrorsException(PrivateKeyAttributeName, null, ElementInformation.Source,
                        ElementInformation.LineNumber);
                }
                if (string.IsNullOrEmpty(this.ServiceName))
                {
                    throw new ConfigurationErrorsException(ServiceNameAttributeName, null, ElementInformation.Source,
                        ElementInformation.LineNumber);
                }
            }

            var retval = new ServiceSettings
            {
                Enabled = Enabled,
                InstanceId = InstanceId,
                PrivateKey = PrivateKey,
                ServiceName = ServiceName,
                ServiceUrls = ServiceUrls != null ? ServiceUrls.ToArray().ToList() : null
            };

            return retval;
        }
    }
}
