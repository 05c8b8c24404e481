/*
 * Builds ServiceMonitorSettings from a configuration section, using a default path unless one is
 * given; CreateSettings loads that section and collects each entry's Name.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.ServiceMonitor.Configuration
{
    public class ServiceMonitorSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/serviceMonitor";

        private readonly string sectionPath;

        public ServiceMonitorSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        public ServiceMonitorSettingsParser(string sectionPath)
        {
            // Rejecting null and empty here means CreateSettings always has a path to look up.
            if (string.IsNullOrEmpty(sectionPath))
            {
                throw new ArgumentOutOfRangeException("sectionPath");
            }

            this.sectionPath = sectionPath;
        }

        public ServiceMonitorSettings CreateSettings()
        {
            var section = ConfigurationUtil.GetSection(this.sectionPath) as ServiceMonitorSection;
            // A missing section and a section of another type both come out of the as cast as null
            // and raise an error naming the path.
            if (section == null)
            {
                throw new ConfigurationErrorsException(this.sectionPath);
            }

            return new ServiceMonitorSettings(section.Services.Entries().Select(se => se.Name));
        }
    }
}
