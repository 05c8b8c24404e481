/*
 * Plain property bag for a ticket check result: a success flag, customer ID, event hub token
 * details and an auth value.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class CasTicketResponse
    {
        public bool Success { get; set; }
        public string CustomerId { get; set; }
        public string EventHubToken { get; set; }
        public string EventHubTokenExpiry { get; set; }
        public string EventHubEndpoint { get; set; }
        public string DSAuth { get; set; }
    }
}
