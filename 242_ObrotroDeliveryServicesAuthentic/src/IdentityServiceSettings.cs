/*
 * Runtime copy of the identity and ticketing service locations, as strings.
 */
namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration
{
    public class IdentityServiceSettings
    {
        public string Location { get; set; }
        public string TicketingServiceLocation { get; set; }
    }
}
