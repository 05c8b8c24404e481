/*
 * Parses configured host-and-port strings into HostAndPort values, and turns any entry that yields
 * null into a ConfigurationErrorsException that quotes the bad text.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    public class HostAndPortParser
    {
        public static List<HostAndPort> Parse(IEnumerable<string> values)
        {
            // ToList runs the parse at once, so one bad entry makes this call throw rather than
            // failing during later enumeration.
            return values.Select(ToHostAndPort).ToList();
        }

        public static HostAndPort Parse(string value)
        {
            return ToHostAndPort(value);
        }

        private static HostAndPort ToHostAndPort(string hostnameAndPort)
        {
            HostAndPort hostPort = HostAndPort.ParseFromString(hostnameAndPort);
            if (hostPort == null)
            {
                throw new ConfigurationErrorsException("Invalid host (+port) : '" + hostnameAndPort + "'");
            }
            return hostPort;
        }
    }
}
