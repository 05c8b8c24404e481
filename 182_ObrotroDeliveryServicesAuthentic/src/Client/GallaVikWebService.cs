/*
 * Asks an access gateway's web service endpoints, in the order the gateway lists them, for a
 * session's access information, moving on to the next endpoint when one cannot be reached. A
 * communication failure benches that endpoint by moving its NextUsageTime forward on the shared
 * gateway settings, so later requests skip it as well.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
using Obrotro.DeliveryServices.Authentication.GallaVik.Fas;
using Obrotro.DeliveryServices.Authentication.GallaVik.PerformanceCounters;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    /// <summary>
    ///     Gets access information from Obrotro Agee in order to make SSO authentication decisions.
    /// </summary>
    public class GallaVikWebService : IGallaVikWebService
    {
        public GallaVikWebService(AccessGateway gatewaySettings)
        {
            if (gatewaySettings == null)
            {
                throw new ArgumentNullException("gatewaySettings");
            }

            Gateway = gatewaySettings;
        }

        public AccessGateway Gateway { get; }

        /// <summary>
        /// Returns the first answer, stamped with the gateway's name and address. Returns null when
        /// no endpoint is eligible or every eligible one fails to communicate. An AGException for a
        /// non-zero status is not caught here, so it ends the search and reaches the caller.
        /// </summary>
        public AccessInfoEx GetAccessInfo(string sessionId, string username, string domain)
        {
            using (new AGCallbackCounter())
            {
                var factory = ServiceLocation.GetInstance<IAGClientFactory>();

                // iterate over available web service endpoints and try to get session info
                foreach (
                    var endpoint in Gateway.WebServices.Where(endpoint => SystemTime.Now >= endpoint.NextUsageTime)
                    )
                {
                    try
                    {
                        var client = factory.GetClient(endpoint.WebServiceUri);

                        var info = client.GetAccessInfo(sessionId, username, domain);
                        // A null answer ends the search without trying the other endpoints.
                        if (info == null)
                        {
                            return null;
                        }

                        info.GatewayName = Gateway.Identifier.Name;
                        info.GatewayAddress = Gateway.Identifier.Address != null
                            ? Gateway.Identifier.Address.ToString()
                            : null;

                        return info;
                    }
                    catch (AGCommunicationException e)
                    {
                        // when there is a problem, ignore the web service endpoint again for the configured interal
                        endpoint.NextUsageTime = SystemTime.Now + Gateway.WebServices.IgnoreFailedEndpointDuration;

                        // For example, a failure at time T with a 30-second ignore duration keeps
                        // this endpoint out of the filter above until T+30s.
                        LogHelper.AGFailed(e, endpoint);
                    }
                }
            }
            return null;
        }
    }
}
