/*
 * Binds a configuration section with two required string attributes, templatePath and
 * compiledPath, and converts it to and from a FormsProtocol configuration object. Set copies both
 * paths from such an object into the section. Get builds a fresh FormsProtocol from the current
 * values. FormsProtocolSettings exposes the same two paths as a plain settings object, and
 * SectionName reports the name the configuration system gave the section.
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class FormsProtocolConfigSection : ConfigurationSection, IAuthenticationSettingsSection, IConfigManagementSection, IConfigManagement
    {
        private const string TemplatePathPropertyName = "templatePath";
        private const string CompiledPathPropertyName = "compiledPath";

        /// <summary>
        /// Cache for FormsProtocolSettings; it stays null until that property is first read.
        /// </summary>
        private FormsProtocolSettings formsProtocolSettings;

        [ConfigurationProperty(TemplatePathPropertyName, IsRequired = true)]
        public virtual string TemplatePath
        {
            get
            {
                return (string)this[TemplatePathPropertyName];
            }
            set
            {
                this[TemplatePathPropertyName] = value;
            }
        }

        [ConfigurationProperty(CompiledPathPropertyName, IsRequired = true)]
        public virtual string CompiledPath
        {
            get
            {
                return (string)this[CompiledPathPropertyName];
            }
            set
            {
                this[CompiledPathPropertyName] = value;
            }
        }

        public FormsProtocolSettings FormsProtocolSettings
        {
            get
            {
                // The object is built once from the paths as they stand on first read and then
                // reused, so paths assigned later through Set don't appear in it.
                return this.formsProtocolSettings ?? (this.formsProtocolSettings = new FormsProtocolSettings
                {
                    TemplatePath = this.TemplatePath,
                    CompiledPath = this.CompiledPath
                });
            }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Only a FormsProtocol is accepted; any other IConfigObject type makes the cast yield
            // null and raises NullReferenceException before either path is changed.
            var authServer = configurationObject as FormsProtocol;
            if (authServer == null)
            {
                throw new NullReferenceException("FormsProtocol");
            }
            this.TemplatePath = authServer.TemplatePath;
            this.CompiledPath = authServer.CompiledPath;
        }

        public IConfigObject Get()
        {
            return new FormsProtocol
            {
                CompiledPath = this.CompiledPath,
                TemplatePath = this.TemplatePath
            };
        }

        public string SectionName
        {
            get { return this.SectionInformation.Name; }
        }
    }
}
