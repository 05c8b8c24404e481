using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.WING;
using Obrotro.DeliveryServices.Configuration.WING.Authentication;
using Obrotro.DeliveryServices.Configuration.WING.Farms;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.WING.Properties;

namespace Obrotro.DeliveryServices.WING.Configuration
{
    /// <summary>
    /// Reads the WING configurations section and builds the WING manager from it.
    /// </summary>
    public class WingConfigurationParser
    {
        private readonly string sectionPath;

        public WingConfigurationParser(string sectionPath)
        {
            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Gets the WING configurations section.
        /// </summary>
        /// <exception cref="ConfigurationErrorsException">The section is missing or of another type.</exception>
        public WingConfigurationSectionHandler GetWingSectionElement()
        {
            var section = ConfigurationUtil.GetSection(sectionPath);
            if (section == null)
            {
                TraceHelper.Tracer.WriteError("Missing WING configuration section: {0}", sectionPath);
                throw new ConfigurationErrorsException(Resources.MissingWingConfigurationSection);
            }

            var wingSection = section as WingConfigurationSectionHandler;
            if (wingSection == null)
            {
                TraceHelper.Tracer.WriteError("Invalid WING configuration section: {0}", sectionPath);
                throw new ConfigurationErrorsException(Resources.InvalidWingConfigurationSection);
            }

            return wingSection;
        }

        /// <summary>
        /// Builds a WING manager holding one WING instance per configuration.
        /// </summary>
        public WingManager CreateWingManager()
        {
            return new WingManager(GetWingSectionElement());
        }
    }

    /// <summary>
    /// Builds a WING instance from its configuration: the settings of its farmset and of its
    /// authentication group, merged in that order.
    /// </summary>
    public class WingFactory
    {
        public IStaticWrapper CreateWingStaticWrapper(WingConfigurationElement wingElement)
        {
            if (wingElement == null)
            {
                throw new ArgumentNullException(nameof(wingElement));
            }

            var settings = new Dictionary<string, string>();
            var farmsets = GetSection<FarmsetsSectionHandler>(wingElement.FarmsetPath);
            settings.AddAll(GetGroup(farmsets.Farmsets[wingElement.FarmsetName], wingElement.FarmsetPath, wingElement.FarmsetName));
            var authentication = ConfigurationUtil.GetSection(wingElement.AuthenticationPath) as AuthSectionHandler;
            if (authentication != null)
            {
                settings.AddAll(GetGroup(authentication.SettingsGroups[wingElement.AuthenticationName], wingElement.AuthenticationPath, wingElement.AuthenticationName));
            }

            return new WingStaticWrapper(settings);
        }

        private static T GetSection<T>(string path) where T : ConfigurationSection
        {
            var section = ConfigurationUtil.GetSection(path) as T;
            if (section == null)
            {
                TraceHelper.Tracer.WriteError("Missing or invalid WING settings section: {0}", path);
                throw new ConfigurationErrorsException(Resources.WingConfigurationParsingError);
            }

            return section;
        }

        private static IDictionary<string, string> GetGroup(WingSettingsGroupElement group, string path, string name)
        {
            if (group == null)
            {
                TraceHelper.Tracer.WriteError("WING settings group {0} not found in {1}", name, path);
                throw new ConfigurationErrorsException(Resources.WingConfigurationParsingError);
            }

            return group.ToDictionary();
        }
    }
}
