using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Management;
using Microsoft.Win32;

namespace Telemetry.HeaderGeneration
{
    /// <summary>
    /// Provides information about the Telemetry Service and the identity of the machine it runs on
    /// </summary>
    [Export(typeof(IHeaderProvider))]
    public class TelemetryServiceHeaderProvider : IHeaderProvider
    {
        public bool GetIsRolePresent()
        {
            return true;
        }

        public void PopulateHeader(Header header, PackageContext context)
        {
            header.Add("TelemetryService.Time", DateTime.UtcNow.ToString("u")); // UTC time for TelemetryService 
            header.Add("TelemetryService.Version", Configuration.Current.TelemetryServiceVersion.ToString());

            SetMachineUidHeader(header);
        }

        /// <summary>
        /// Obtain the unique id of the machine if available
        /// </summary>
        /// <param name="header">Header</param>
        private static void SetMachineUidHeader(Header header)
        {
            var invalid_values = new[]
            {
                "00000000-0000-0000-0000-000000000000",
                "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF"
            };

            var uuid_props = GetWmiObjectProperties<string>("localhost", "uuid", "SELECT UUID FROM Win32_ComputerSystemProduct");

            // Only the first instance is used; the all-zero and all-F UUIDs count as missing and
            // are left out.
            if (uuid_props != null && invalid_values.All(s => s != uuid_props[0]))
                header.Add("Environment.ComputerSystemUUID", uuid_props[0]);

            using (var cryptkey = Registry.LocalMachine.OpenSubKey(@"software\microsoft\Cryptography"))
            {
                if (cryptkey != null)
                {
                    var guid = cryptkey.GetValue("MachineGuid") as string;
                    // MachineGuid is added only when present as a string and not one of the
                    // invalid values.
                    if (guid != null && invalid_values.All(s => s != guid))
                        header.Add("Environment.CryptographyMachineGuid", guid);
                }
            }
        }

        /// <summary>
        /// Gets all instances of all properties matching given name from WMI
        /// </summary>
        /// <param name="host">Host to perform the query against</param>
        /// <param name="name">Property name</param>
        /// <param name="query">Query string</param>
        /// <typeparam name="T">Type of property</typeparam>
        /// <returns>Array of property values or null if no items match the query</returns>
        private static T[] GetWmiObjectProperties<T>(string host, string name, string query)
        {
            var scope = new ManagementScope(string.Format(@"\\{0}\root\CIMV2", host), null);
            scope.Connect();

            var q = new ObjectQuery(query);
            var searcher = new ManagementObjectSearcher(scope, q);
            var props = new List<T>();
            foreach (ManagementBaseObject o in searcher.Get())
            {
                // The cast throws if the WMI property is not of type T.
                props.Add((T)o[name]);
            }

            // Returns null, not an empty array, when the query matches nothing; callers check for
            // null.
            if (!props.Any())
                return null;

            return props.ToArray();
        }
    }
}
