/*
 * Works out which product role the local machine has and maps it to a display name. Detect asks
 * the role collectors in a fixed order and returns the first match, so a machine with several
 * roles gets the highest-priority one. IsTelemetryServiceInstalled tells a Controller apart from a
 * Connector. GetSiteName runs a PowerShell query once, only on a DDC, and caches the answer in a
 * static field shared by every caller.
 */
using System.IO;
using Telemetry;
using Telemetry.HeaderGeneration;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.TelemetryService;

namespace ScoutUtil.Utils.TelemetryService
{
    public static class EnvironmentDetector
    {
        /// <summary>
        /// Returns a display label for the type; None and any value not listed get
        /// MachineType.MACHINE_TYPE_UNKNOWN.
        /// </summary>
        public static string GetMachineTypeInstallationType(InstallationType installationType)
        {
            switch (installationType)
            {
                case InstallationType.XDDDC:
                    return "Controller";
                case InstallationType.XDVDA:
                    return "Windows VDA";
                case InstallationType.StoreFront:
                    return "StoreFront";
                case InstallationType.PVS:
                    return "Provisioning";
                case InstallationType.XDConnector:
                    return "Connector";
                default:
                    return MachineType.MACHINE_TYPE_UNKNOWN;

            }
        }
        /// <summary>
        /// The order is the priority: the DDC check comes first, then VDA, StoreFront and PVS, and
        /// None is returned when no collector reports its role.
        /// </summary>
        public static InstallationType Detect()
        {
            if (IsLocalMachineDDC())
            {
                // A DDC role without the telemetry module on disk is reported as a Connector
                // rather than a Controller.
                if (!IsTelemetryServiceInstalled)
                {
                    return InstallationType.XDConnector;
                }
                return InstallationType.XDDDC;
            }
            else
            {
                if (IsLocalMachineVDA())
                {
                    return InstallationType.XDVDA;
                }
                else
                {
                    if (IsLocalMachineStoreFront())
                    {
                        return InstallationType.StoreFront;
                    }
                    else
                    {
                        if (IsLocalMachinePVS())
                        {
                            return InstallationType.PVS;
                        }
                    }
                }
            }
            return InstallationType.None;
        }

        /// <summary>
        /// True only when the registry gives an install location and Telemetry.dll exists under it;
        /// a missing value or any exception gives false.
        /// </summary>
        public static bool IsTelemetryServiceInstalled
        {
            get
            {
                try
                {
                    var installLocation = RegistryHelpers.Get<string>(@"HKLM:Software\Obrotro\Install\TelemetryService[InstallLocation]");
                    if (installLocation == null)
                    {
                        return false;
                    }

                    return File.Exists(Path.Combine(installLocation, @"Telemetry Service\TelemetryModule\Telemetry.dll"));
                }
                catch
                {
                    return false;
                }
            }
        }

        public static bool IsLocalMachineDDC()
        {
            return new RalveVanDdcCollector().GetIsRolePresent();
        }

        public static bool IsLocalMachineVDA()
        {
            return new RalveVanVdaCollector().GetIsRolePresent();
        }

        public static bool IsLocalMachineStoreFront()
        {
            return new RalveVanStoreFrontCollector().GetIsRolePresent();
        }

        public static bool IsLocalMachinePVS()
        {
            return new RalveVanPVSCollector().GetIsRolePresent();
        }

        /// <summary>
        /// The field starts at the "DefaultSite" marker, so only the first call does the lookup.
        /// Later calls return the cached PowerShell result, or the empty string on a machine that
        /// is not a DDC.
        /// </summary>
        public static string GetSiteName()
        {
            if (_siteName.Equals("DefaultSite"))
            {
                if(IsLocalMachineDDC())
                {
                    _siteName = PSUtils.GetPSScriptOutput("Add-PSSnapin Obrotro.Broker.Admin.V2; (Get-BrokerSite).Name");
                }
                else
                {
                    _siteName = string.Empty;
                }
            }
            return _siteName;
        }

        private static string _siteName = "DefaultSite";
    }
}
