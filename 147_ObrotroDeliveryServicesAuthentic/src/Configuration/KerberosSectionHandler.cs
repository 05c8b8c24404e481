using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.WindowsServices.Domain;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Configuration
{
    /// <summary>
    /// Configuration section for the domain hint, which can also be read and written through
    /// IConfigObject.
    /// </summary>
    public class KerberosSectionHandler : ConfigurationSection, IConfigManagementSection
    {
        private const string DomainHintAttribute = "domainHint";
        private KerberosSettings internalKerberosSettings = null;

        /// <summary>
        /// Defaults to an empty string, which KerberosSettings maps to null.
        /// </summary>
        [ConfigurationProperty(DomainHintAttribute, IsRequired = false, DefaultValue = "")]
        public string DomainHint
        {
            get
            {
                return (string)this[DomainHintAttribute];
            }
            set
            {
                this[DomainHintAttribute] = value;
            }
        }

        /// <summary>
        /// Cached on first read, so a later Set does not change the settings already returned.
        /// </summary>
        public KerberosSettings KerberosSettings
        {
            get
            {
                return this.internalKerberosSettings ?? (this.internalKerberosSettings = new KerberosSettings
                    {
                        DomainHint = string.IsNullOrEmpty(this.DomainHint) ? null : this.DomainHint
                    }
                    );
            }
        }

        /// <summary>
        /// Accepts only a KerberosSettings instance. Null and other types both throw.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            KerberosSettings kerberosSettings = configurationObject as KerberosSettings;
            if (kerberosSettings == null)
            {
                throw new System.NullReferenceException("KerberosSettings");
            }
            this.DomainHint = kerberosSettings.DomainHint;
        }

        public IConfigObject Get()
        {
            // Returns the raw value, so an unset hint is an empty string here rather than null.
            return new KerberosSettings(this.DomainHint);
        }

        public string SectionName
        {
            get
            {
                return SectionInformation.Name;
            }
        }
    }
}
