using System.ServiceModel;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// Applies an endpoint's host settings to a service host: no exception details in faults, the endpoint's throttling.
    /// (110 holds the same helper; it belongs in 072 beside ServiceHostExtensions, and is internal here until it moves.)
    /// </summary>
    internal static class Util
    {
        public static void ConfigureServiceHost(ServiceHost host, IEndpoint endpoint)
        {
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(endpoint.ThrottlingSettings);
        }
    }
}
