/*
 * Holds the service names read from configuration as an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.ServiceMonitor.Configuration
{
    public class ServiceMonitorSettings
    {
        public ServiceMonitorSettings(IEnumerable<string> names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }

            // ToArray copies the sequence once, so later changes to the source do not alter
            // ServiceNames.
            ServiceNames = names.ToArray();
        }

        public string[] ServiceNames { get; private set; }
    }
}
