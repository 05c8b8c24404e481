using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web.Configuration;
using System.Web.Hosting;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration.Diagnostics;
using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// Finds the route tables of every configuration section that is an IRouteTableElementProvider,
    /// in the order the sections are declared.
    /// </summary>
    public static class RouteTableHelper
    {
        /// <summary>
        /// Reads ConfigurationUtil.OverrideConfiguration when one is set, else the web application's
        /// or the program's configuration. A section that cannot be read is logged and its error
        /// thrown, unless ignoreInvalidSections. With inherit false, only sections present in the
        /// configuration file itself are taken.
        /// </summary>
        public static List<RouteTableElement> GetAllRouteTableElements(bool ignoreInvalidSections = false, bool inherit = true)
        {
            System.Configuration.Configuration configuration = ConfigurationUtil.OverrideConfiguration
                ?? (HostingEnvironment.IsHosted
                    ? WebConfigurationManager.OpenWebConfiguration(HostingEnvironment.ApplicationVirtualPath)
                    : ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));
            var routeTables = new List<RouteTableElement>();
            AddRouteTables(configuration.Sections, configuration.SectionGroups, routeTables, ignoreInvalidSections, inherit);
            return routeTables;
        }

        private static void AddRouteTables(ConfigurationSectionCollection sections, ConfigurationSectionGroupCollection groups,
            List<RouteTableElement> routeTables, bool ignoreInvalidSections, bool inherit)
        {
            foreach (string sectionName in sections.Keys)
            {
                ConfigurationSection section;
                try
                {
                    section = sections[sectionName];
                }
                catch (ConfigurationErrorsException ex)
                {
                    if (!ignoreInvalidSections)
                    {
                        RoutingLogger.LogMissingOrInvalidRoutingConfigurationError(sectionName);
                        throw;
                    }
                    EndpointsTraceHelper.Tracer.WriteWarning("Ignoring invalid section {0}: {1}", sectionName, ex.Message);
                    continue;
                }
                catch (NotImplementedException)
                {
                    // A framework section that this runtime (Mono) cannot build holds no route table.
                    continue;
                }

                var provider = section as IRouteTableElementProvider;
                if (provider != null && provider.RouteTable != null && (inherit || section.ElementInformation.IsPresent))
                {
                    routeTables.Add(provider.RouteTable);
                }
            }

            foreach (string groupName in groups.Keys)
            {
                ConfigurationSectionGroup group = groups[groupName];
                AddRouteTables(group.Sections, group.SectionGroups, routeTables, ignoreInvalidSections, inherit);
            }
        }
    }
}
