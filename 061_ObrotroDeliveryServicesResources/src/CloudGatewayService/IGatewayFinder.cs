using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    /// <summary>
    /// Interface for calling different services to get the gateway address and resource location id
    /// </summary>
    public interface IGatewayFinder
    {
        /// <summary>
        /// Returns the gateway address; the out values may be null when a service does not provide
        /// them.
        /// </summary>
        string FindGateway(GatewayServiceContext context, bool restrictPopsFeatureEnabled, out string resourceLocation, out string netscalerType);
    }
}
