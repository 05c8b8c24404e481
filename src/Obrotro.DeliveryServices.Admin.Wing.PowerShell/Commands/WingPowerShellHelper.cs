// The admin farm business layer's WingPowerShellHelper: reads the farm sets ("Farmsets") of a script
// summary object into the console's farm model.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands
{
    public static class WingPowerShellHelper
    {
        public static List<Farmset> GetFarmSets(PSObject psObject)
        {
            return Objects(psObject.GetMemberValue("Farmsets")).Select(GetFarmSet).ToList();
        }

        private static Farmset GetFarmSet(PSObject psFarmset)
        {
            var farmset = new Farmset { Name = psFarmset.GetStringMemberValue("Name") };
            var settings = PowerShellObjectUtils.UnwrapIfRequired<object>(psFarmset.GetMemberValue("FarmsetSettings"));
            if (settings != null)
            {
                var psSettings = PSObject.AsPSObject(settings);
                farmset.FarmsetSettings = new FarmsetSettings
                {
                    CommunicationTimeout = PowerShellObjectUtils.GetIntMemberValue(psSettings, "CommunicationTimeout"),
                    ConnectionTimeout = PowerShellObjectUtils.GetIntMemberValue(psSettings, "ConnectionTimeout"),
                    EnableFileTypeAssociation = psSettings.GetBoolMemberValue("EnableFileTypeAssociation"),
                    MultiFarmAuthenticationMode = psSettings.GetStringMemberValue("MultiFarmAuthenticationMode"),
                    PooledSockets = psSettings.GetBoolMemberValue("PooledSockets"),
                    ServerCommunicationAttempts = PowerShellObjectUtils.GetIntMemberValue(psSettings, "ServerCommunicationAttempts")
                };
            }
            farmset.Farms.AddRange(Objects(psFarmset.GetMemberValue("Farms")).Select(GetFarm));
            return farmset;
        }

        private static FarmSettings GetFarm(PSObject psFarm)
        {
            var farm = new FarmSettings
            {
                FarmName = psFarm.GetStringMemberValue("FarmName"),
                Port = PowerShellObjectUtils.GetIntMemberValue(psFarm, "ServicePort").ToString(),
                SSLRelayPort = PowerShellObjectUtils.GetIntMemberValue(psFarm, "SslRelayPort").ToString(),
                TransportType = psFarm.GetEnumValue<XmlServiceTransport>("TransportType"),
                Platform = Platform.ForFarmType(psFarm.GetEnumValue<FarmType>("FarmType")),
                LoadBalance = psFarm.GetBoolMemberValue("LoadBalance"),
                AllFailedBypassDuration = PowerShellObjectUtils.GetIntMemberValue(psFarm, "AllFailedBypassDuration"),
                BypassDuration = PowerShellObjectUtils.GetIntMemberValue(psFarm, "BypassDuration"),
                MaxFailedServersPerRequest = PowerShellObjectUtils.GetIntMemberValue(psFarm, "MaxFailedServersPerRequest"),
                TicketTimeToLive = PowerShellObjectUtils.GetIntMemberValue(psFarm, "TicketTimeToLive")
            };
            var servers = psFarm.GetMemberValue("Servers") as IEnumerable;
            if (servers != null)
            {
                farm.Servers.AddRange(servers.Cast<object>().Select(server => server.ToString()));
            }
            return farm;
        }

        private static IEnumerable<PSObject> Objects(object value)
        {
            return ((IEnumerable)PowerShellObjectUtils.UnwrapIfRequired<object>(value)).Cast<object>().Select(PSObject.AsPSObject);
        }
    }
}
