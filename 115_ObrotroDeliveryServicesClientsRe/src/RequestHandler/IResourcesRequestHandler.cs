/*
 * Declares the contract for resource requests: every operation takes a URL, a token string and a
 * dictionary of extra headers, and returns a WebResponseWrapper rather than parsed data, so the
 * caller interprets the response.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Resources.RequestHandler
{
    public interface IResourcesRequestHandler
    {
        WebResponseWrapper GetResources(string url, string token, Dictionary<string, string> extraHeaders);
        /// <summary>
        /// Asynchronous counterpart of GetResources; it is the only operation here with an
        /// asynchronous form.
        /// </summary>
        System.Threading.Tasks.Task<WebResponseWrapper> GetResourcesAsync(string url, string token, Dictionary<string, string> extraHeaders);
        WebResponseWrapper GetResourceDetails(string url, string token, Dictionary<string, string> extraHeaders);
        WebResponseWrapper GetImage(string url, string token, Dictionary<string, string> extraHeaders);
        /// <summary>
        /// Launch accepts any IDictionary for its headers, while the other members require the
        /// concrete Dictionary type; Launch and the three members below it also take a parameter
        /// object alongside the URL and token.
        /// </summary>
        WebResponseWrapper Launch(string url, string token, LaunchParametersDto launchParameters, IDictionary<string, string> extraHeaders);
        WebResponseWrapper UpdateSubscription(string url, string token, SubscriptionUpdateDto updateSubscriptionData, Dictionary<string, string> extraHeaders);
        WebResponseWrapper PowerOff(string url, string token, MachinePowerOffParametersDto powerOffParameters, Dictionary<string, string> extraHeaders);
        WebResponseWrapper AssignDesktop(string url, string token, AssignDesktopParametersDto desktopAssignmentParameters, Dictionary<string, string> extraHeaders);
    }
}
