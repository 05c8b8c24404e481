/*
 * Plain data holder naming one machine to check: its FQDN, machine type and script version.
 */
using System.Management;
using System.Net.Sockets;
using ScoutUtil.Utils.Common;

namespace ScoutUtil.Utils.HealthCheck
{
    public class HealthCheckMachine
    {
        public string MachineFqdn { get; set; }

        public string MachineType { get; set; }

        public string ScriptVersion { get; set; }
    }
}
