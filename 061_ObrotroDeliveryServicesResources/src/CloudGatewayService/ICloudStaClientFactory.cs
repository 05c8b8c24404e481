/*
 * Declares a factory that exposes StaUrl and creates IStaClient instances per zone and user,
 * optionally also given product and restrictPoPs.
 */
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    /// <summary>
    /// Factory for creating CloudStaClient instances
    /// </summary>
    public interface ICloudStaClientFactory
    {
        string StaUrl { get; }

        IStaClient Create(string zone, string user);

        IStaClient Create(string zone, string user, string product, string restrictPoPs);
    }
}
