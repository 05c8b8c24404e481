/*
 * Builds a request-wrapper factory for a named resources entry. It reads the resourcesCommon
 * configuration section, finds and validates the entry, and resolves the WING configuration that
 * entry names. It then merges that configuration's farmset, authentication and resources settings
 * into one dictionary and renders its provider chains as WING XML. A registered ICloudCustomer
 * selects the cloud factory; otherwise the web factory is built and also receives the entry's
 * user-site mappings. Invalid configuration is logged and raised as ConfigurationErrorsException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;

using com.obrotro.wi.config;

using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.Interfaces;
using Obrotro.DeliveryServices.Configuration.WING;
using Obrotro.DeliveryServices.Configuration.WING.Authentication;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.WING.Helpers;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class ResourcesConfigurationParser
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        private const string sectionName = "obrotro.deliveryservices/resourcesCommon";

        /// <summary>
        /// Returns null when no entry has the given name. It throws for a missing section, an empty
        /// entry name, an empty WING configuration name, or a WING configuration that cannot be
        /// resolved.
        /// </summary>
        public IRequestWrapperFactory CreateRequestWrapperFactory(string name)
        {
            var section = ConfigurationUtil.GetSection(sectionName) as ResourcesCommonConfigurationSectionHandler;
            if (section == null)
            {
                ResourcesLogger.LogInvalidOrMissingConfigurationSectionError(sectionName);
                throw new ConfigurationErrorsException(ResourcesLocaliser.InvalidOrMissingConfigurationSection(sectionName));
            }

            // string.Equals(string) compares ordinally and case-sensitively, and FirstOrDefault
            // picks the first match if several entries share a name.
            var resourceConfiguration = section.ResourcesWingConfigurations.Entries().FirstOrDefault(resWing => resWing.Name.Equals(name));
            if (resourceConfiguration == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(resourceConfiguration.Name))
            {
                Tracer.WriteWarning("ResourcesWingElement with missing/empty name: {0}", ElementTraceUtil.ElementDescription(resourceConfiguration));
                ResourcesLogger.LogInvalidOrMissingConfigurationElementAttributeError(resourceConfiguration, "FarmName");
                throw new ConfigurationErrorsException("ResourcesCommonEntryBadName");
            }

            var wingConfigurationName = resourceConfiguration.WingConfigurationName;
            // The entry must name a WING configuration, because that link is the only route to its
            // farm, authentication and resources settings.
            if (string.IsNullOrEmpty(wingConfigurationName))
            {
                Tracer.WriteWarning("ResourcesWingElement with missing/empty wing name: {0}", ElementTraceUtil.ElementDescription(resourceConfiguration));
                ResourcesLogger.LogInvalidOrMissingConfigurationElementAttributeError(resourceConfiguration, "WingConfigurationName");
                throw new ConfigurationErrorsException("ResourcesCommonEntryBadWingName");
            }

            // Fetch related Wing Configuration
            var wingConfigSection = new DeliveryServices.WING.Configuration.WingConfigurationParser("obrotro.deliveryservices/wing/wingConfigurations").GetWingSectionElement();

            // When no WING configuration matches, wingConfig is null, GetSettings returns null for
            // it, and the check below turns that into a configuration error.
            var wingConfig = wingConfigSection.Configurations.Entries().FirstOrDefault(x => x.Name.Equals(wingConfigurationName));
            string providerChainContent;
            var settings = GetSettings(wingConfig, out providerChainContent);
            if (settings == null)
            {
                Tracer.WriteWarning("ResourcesWingElement with reference to missing / invalid wing instance: {0}", ElementTraceUtil.ElementDescription(resourceConfiguration));
                ResourcesLogger.LogMissingWingManagerError(wingConfigurationName);
                throw new ConfigurationErrorsException("ResourcesCommonEntryWingInstanceNotFound");
            }

            // The site mappings are read before the hosting check but only the web factory uses
            // them, so the cloud branch discards them.
            var userSiteMappingsElement = resourceConfiguration.UserSiteMappingsElement.Entries();
            // Whether an ICloudCustomer instance is registered decides the factory type: present
            // gives CloudRequestWrapperFactory, absent gives WebRequestWrapperFactory.
            if (ServiceLocation.GetInstanceOrDefault<ICloudCustomer>() != null)
            {
                return new CloudRequestWrapperFactory(settings, providerChainContent);
            }

            return new WebRequestWrapperFactory(settings, providerChainContent, userSiteMappingsElement);
        }

        /// <summary>
        /// Merges settings in a fixed order: farmset, then authentication, then resources. It
        /// returns null only when wingConfig is null, and it assigns providerChainContent on every
        /// path.
        /// </summary>
        private Dictionary<string, string> GetSettings(WingConfigurationElement wingConfig, out string providerChainContent)
        {
            if (wingConfig == null)
            {
                providerChainContent = null;
                return null;
            }

            var settings = new Dictionary<string, string>();
            var source = wingConfig.FarmsetPath;
            var configName = wingConfig.FarmsetName;
            var farmset = ConfigurationUtil.GetSection(source) as DeliveryServices.Configuration.WING.Farms.FarmsetsSectionHandler;
            // If the farmset path does not resolve to a farmset section, farm settings are skipped
            // without any log entry or error.
            if (farmset != null)
            {
                var element = farmset.Farmsets[configName];
                settings.AddAll(element.ToDictionary());
            }

            source = wingConfig.AuthenticationPath;
            configName = wingConfig.AuthenticationName;
            var auth = ConfigurationUtil.GetSection(source) as AuthSectionHandler;
            if (auth != null)
            {
                var element = auth.SettingsGroups[configName];
                // A missing authentication settings group is skipped, so the result can lack
                // authentication settings and still be returned.
                if (element != null)
                {
                    settings.AddAll(element.ToDictionary());
                }
            }

            source = wingConfig.ResourcesPath;
            configName = wingConfig.ResourcesName;
            providerChainContent = null;
            // Both the resources path and the resources name must be non-empty. If ResourcesName
            // is empty, for example, the result holds only farm and authentication settings and
            // providerChainContent stays null.
            if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(configName))
            {
                var resources = ConfigurationUtil.GetSection(source) as DeliveryServices.Configuration.WING.Resources.ResourcesSectionHandler;
                if (resources != null)
                {
                    var element = resources.SettingsGroups[configName];
                    if (element != null)
                    {
                        settings.AddAll(element.ToDictionary());
                        var sb = new StringBuilder();
                        // Provider chains are serialised to WING XML text and returned apart from
                        // the flat settings dictionary.
                        element.ProviderChains.ToWingXML(sb);
                        providerChainContent = sb.ToString();
                        // These filter values are written through the indexer, so they replace any
                        // value with the same key merged earlier instead of being added alongside
                        // it.
                        settings[ConfigurationKeys.ConfKey_FilterByTypesInclude] = element.Enumeration.FilterByTypes.Include;
                        settings[ConfigurationKeys.ConfKey_FilterByKeywordsInclude] = element.Enumeration.FilterByKeywords.Include;
                        settings[ConfigurationKeys.ConfKey_FilterByKeywordsExclude] = element.Enumeration.FilterByKeywords.Exclude;
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Separates a section that is absent from one of the wrong type, and logs and throws a
        /// distinct error for each.
        /// </summary>
        private static WingConfigurationSectionHandler GetConfigurationSection(string sectionName)
        {
            var section = ConfigurationUtil.GetSection(sectionName);
            if (section == null)
            {
                DSWingLogger.LogMissingWingConfigurationSection(sectionName);
                throw new ConfigurationErrorsException(DSWingLocaliser.MissingWingConfigurationSection(sectionName));
            }

            var wingConfigSection = section as WingConfigurationSectionHandler;
            if (wingConfigSection == null)
            {
                DSWingLogger.LogInvalidWingConfigurationSection(sectionName);
                throw new ConfigurationErrorsException(DSWingLocaliser.InvalidWingConfigurationSection(sectionName));
            }

            return wingConfigSection;
        }
    }
}
