/*
 * Implements ICasServiceClient as a no-op. Each of the three async calls completes at once with a
 * null result, and IsCasAvailable reports false, so nothing is ever sent to or received from CAS.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas
{
    public class AbsentCasServiceStub : ICasServiceClient
    {
        public Task<CcCasEnablementResult> GetEnablementConfigurationDataAsync(string requestUrl, CcCasTicketParams ticketParams)
        {
            return Task.FromResult<CcCasEnablementResult>(null);
        }

        public Task<CcCasRegistrationNotificationResult> SendRegistrationNotificationAsync(string url, CcCasRegistrationNotification registrationNotification)
        {
            return Task.FromResult<CcCasRegistrationNotificationResult>(null);
        }

        public Task<CcCasEventResult> SendCasEventWithPayloadAsync(string eventHubUrl, string eventHubToken, CcCasEventParams casEvent)
        {
            return Task.FromResult<CcCasEventResult>(null);
        }

        /// <summary>
        /// Unconditionally false, in line with the null results returned by the async members
        /// above.
        /// </summary>
        public bool IsCasAvailable() { return false; }
    }
}
