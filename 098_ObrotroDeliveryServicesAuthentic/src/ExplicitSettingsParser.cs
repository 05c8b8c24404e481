/*
 * Finds the explicit authentication configuration section by path and returns its typed settings.
 * The path defaults to obrotro.deliveryservices/explicitBL. A missing section, or one of another
 * type, is reported as a configuration error that names the path.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration.Properties;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
	[Localizable(false)]
    public class ExplicitSettingsParser
    {
        [Localizable(false)]
        private static readonly string DefaultSectionPath = "obrotro.deliveryservices/explicitBL";

        private readonly string sectionPath;

        public ExplicitSettingsParser(string sectionPath)
        {
            // Null and empty both fall back to the default path, so empty input behaves like the
            // parameterless constructor.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = ExplicitSettingsParser.DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        public ExplicitSettingsParser()
            : this(ExplicitSettingsParser.DefaultSectionPath)
        {
        }

        public ExplicitSettings CreateExplicitSettings()
        {
			// The section is looked up on every call, while the settings object itself is cached
			// by the section handler.
			var configurationSection = ExplicitSettingsParser.GetConfigurationSection(this.sectionPath);
            return configurationSection.ExplicitSettings;
        }

        private static ExplicitSectionHandler GetConfigurationSection(string sectionName)
        {
            var section = ConfigurationUtil.GetSection(sectionName) as ExplicitSectionHandler;
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.InvalidExplicitSection, sectionName));
            }

            return section;
        }
    }
}
