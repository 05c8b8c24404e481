/*
 * Finds a gateway address by asking the cloud gateway control plane client, which is built once
 * from the configured service URL with a fixed 30-second timeout. FindGateway picks one of two
 * client calls based on the restrictPopsFeatureEnabled flag. When the flag is off, only customer,
 * zone and user are sent. When it is on, the product and the context's RestrictPoPs value are also
 * passed. This finder never fills the resource location or NetScaler type outputs.
 */
using System;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.GatewayIdentification;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    /// <summary>
    /// Gateway Helper to call Control Plane Client and return results - Gateway 10.2
    /// </summary>
    public class ControlPlaneClientGatewayFinder : IGatewayFinder
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private readonly string customerId;
        private readonly CloudGatewayControlPlaneClient controlPlaneClient;
        /// <summary>
        /// The timeout is the same for every instance and cannot be overridden through
        /// configuration.
        /// </summary>
        private readonly TimeSpan DefaultCommunicationTimeout = TimeSpan.FromSeconds(30);

        public ControlPlaneClientGatewayFinder(string customerId, GatewayServiceSection configuration)
        {
            this.customerId = customerId;
            // The configured URL must be an absolute, well-formed URI, or the Uri constructor
            // throws and the finder cannot be created.
            var target = new Uri(configuration.GetGatewayServiceUrl);
            var timeout = this.DefaultCommunicationTimeout;
            Tracer.WriteInformation("[NGCS] GetGateway Service Url:{0} timeout:{1} customer:{2}", target, timeout, customerId);

            this.controlPlaneClient = new CloudGatewayControlPlaneClient(target, timeout);
        }

        public string FindGateway(GatewayServiceContext context, bool restrictPopsFeatureEnabled, out string resourceLocation, out string netScalerType)
        {
            var zoneId = context.ZoneId;
            var user = context.UserName;
            var product = context.Product;
            var restrictPoPs = context.RestrictPoPs;
            // Both out values are always null here, so callers relying on them get nothing from
            // this finder.
            resourceLocation = null;
            netScalerType = null;

            string gatewayAddress;
            if (!restrictPopsFeatureEnabled)
            {
                Tracer.WriteVerbose("[NGCS] Find Gateway Service for customer:'{0}' zone:'{1}' user:'{2}' (restrict PoPs disabled)", this.customerId, zoneId, user);
                gatewayAddress = controlPlaneClient.GetGatewayAddress(this.customerId, zoneId, user);
            }
            else
            {
                Tracer.WriteVerbose("[NGCS] Find Gateway Service for customer:'{0}' zone:'{1}' user:'{2}' product:'{3}' restrictPoPs:{4}", this.customerId, zoneId, user, product, restrictPoPs);
                gatewayAddress = controlPlaneClient.GetGatewayAddress(this.customerId, zoneId, user, product, restrictPoPs);
            }

            return gatewayAddress;
        }
    }
}
