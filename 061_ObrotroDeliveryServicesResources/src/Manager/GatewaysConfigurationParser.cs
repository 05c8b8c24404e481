/*
 * Builds the gateway list from the resourcesGateways configuration section. Create reads the
 * section, copies the token-consistency flag, and turns each gateway element into a
 * GatewayConfiguration, dropping elements that yield null. ToStaGroup is public and is also called
 * by the optimal-gateway parser, so a change to it affects both.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using com.obrotro.wi.config;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    public class GatewaysConfigurationParser :
        AbstractBaseConfigurationParser<GatewaysConfigurationSection>
    {
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/resourcesGateways";

        public GatewaysConfigurationParser()
            : base(DefaultSectionName)
        {
        }

        public GatewaysConfiguration Create()
        {
            var gwSection = GetConfigurationSection();
            var configuration = new GatewaysConfiguration()
            {
                RequireTokenConsistency = gwSection.RequireTokenConsistency
            };
            // The Where drops gateways that ToGatewayConfiguration rejected for having no hosts,
            // so they are skipped instead of being added as null entries.
            configuration.Gateways.AddRange(gwSection.Gateways.Entries().Select(ToGatewayConfiguration).Where(gw => gw != null));
            return configuration;
        }

        private static GatewayConfiguration ToGatewayConfiguration(GatewayElement gatewayElement)
        {
            // Every hostname must parse: one malformed entry throws ConfigurationErrorsException
            // and aborts Create. An empty host list only logs a warning and returns null.
            List<HostAndPort> hostAndPorts = HostAndPortParser.Parse(gatewayElement.Hostnames.Values);
            if (hostAndPorts.IsNullOrEmpty())
            {
                TraceHelper.Tracer.WriteWarning("Gateway '{0}' has no hosts, ignoring.", gatewayElement.Name);
                return null;
            }
            // Empty and null addresses both become null.
            var address = !string.IsNullOrEmpty(gatewayElement.Address) ? gatewayElement.Address : null;
            // A gateway without STA URLs is still kept, with a null StaGroup.
            STAGroup staGroup = ToStaGroup(gatewayElement);
            return new GatewayConfiguration
            {
                Name = gatewayElement.Name,
                Address = address,
                HostsAndPorts = hostAndPorts,
                StaGroup = staGroup,
                EnableSessionReliability = gatewayElement.EnableSessionReliability,
                UseTwoTickets = gatewayElement.UseTwoTickets,
                CertificateTrustThumbprints = gatewayElement.NetScalerTrustCertificates.CertificateThumbprints,
            };
        }

        public static STAGroup ToStaGroup(GatewayElement gatewayElement)
        {
            // A null StaUrls collection is treated as empty, so both cases give the same warning
            // and a null result instead of a NullReferenceException.
            IEnumerable<StaUrlElement> instances = (gatewayElement.StaUrls == null) ? new List<StaUrlElement>() : gatewayElement.StaUrls.Instances;
            if (instances.IsNullOrEmpty())
            {
                TraceHelper.Tracer.WriteWarning("Gateway '{0}' has no STA URLs so cannot be used for HDX Routing.", gatewayElement.Name);
                return null;
            }
            var staGroup = new STAGroup()
            {
                UseLoadBalancing = gatewayElement.StasUseLoadBalancing,
                BypassDuration = gatewayElement.StasBypassDuration,
            };
            // Each STA URL element becomes one STAElement with its own validation flag and secret,
            // in configuration order. Load balancing and bypass duration apply to the group as a
            // whole.
            staGroup.StaURLs.AddRange(instances.Select(item => new STAElement
            {
                StaUrl = item.StaUrl,
                StaValidationEnabled = item.StaValidationEnabledBool,
                StaValidationSecret = item.StaValidationSecret,
            }));
            return staGroup;
        }
    }
}
