/*
 * Keeps ICA launch defaults, an optional client type and an optional template name, as two
 * attributes of a configuration section and converts them to and from the store model
 * IcaLaunchDefaults.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class IcaLaunchDefaultsConfigurationSection : ConfigurationSection, IConfigManagementSection
    {
        private const string TemplateNameAttribute = "templateName";
        private const string clientTypeAttribute = "clientType";

        [ConfigurationProperty(clientTypeAttribute, IsRequired = false)]
        public string ClientType
        {
            get { return this[clientTypeAttribute] as string; }
            set
            {
                this[clientTypeAttribute] = value;
            }
        }
        [ConfigurationProperty(TemplateNameAttribute, IsRequired = false)]
        public string TemplateName
        {
            get { return this[TemplateNameAttribute] as string; }
            set
            {
                this[TemplateNameAttribute] = value;
            }
        }
        /// <summary>
        /// Accepts only an IcaLaunchDefaults; null or another type throws before either attribute
        /// changes. Both fields are overwritten, including with null when the model holds null.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            IcaLaunchDefaults obj = configurationObject as IcaLaunchDefaults;

            if (obj == null)
            {
                throw new NullReferenceException("IcaLaunchDefaults");
            }
            this.TemplateName = obj.TemplateName;
            this.ClientType = obj.ClientType;            
        }

        /// <summary>
        /// Returns a new model object that holds the two current attribute values.
        /// </summary>
        public IConfigObject Get()
        {
            return new IcaLaunchDefaults
            {
                ClientType = this.ClientType,
                TemplateName = this.TemplateName
            };
        }

        /// <summary>
        /// The section's declared name, taken from SectionInformation.
        /// </summary>
        public string SectionName { get { return base.SectionInformation.Name; } }
    }
}
