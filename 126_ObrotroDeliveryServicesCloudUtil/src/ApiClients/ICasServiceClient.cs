/*
 * Contract for a CAS service client: fetch enablement configuration with ticket parameters, post
 * registration notifications, and send an event to an event hub URL together with its token.
 */
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    public interface ICasServiceClient
    {
        Task<CcCasEnablementResult> GetEnablementConfigurationDataAsync(string requestUrl, CcCasTicketParams ticketParams);
        Task<CcCasRegistrationNotificationResult> SendRegistrationNotificationAsync(string url, CcCasRegistrationNotification registrationNotification);
        Task<CcCasEventResult> SendCasEventWithPayloadAsync(string eventHubUrl, string eventHubToken,
            CcCasEventParams casEvent);
    }
}
