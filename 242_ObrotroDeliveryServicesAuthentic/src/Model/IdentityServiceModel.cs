/*
 * Management model for the identity and ticketing service locations; Clone returns a new instance
 * holding the same two strings, so setting a property on the clone leaves the source untouched.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model
{
    public class IdentityServiceModel : IConfigObject
    {
        public string Location { get; set; }
        public string TicketingServiceLocation { get; set; }

        public IConfigObject Clone()
        {
            return new IdentityServiceModel
                   {
                       Location = Location,
                       TicketingServiceLocation = TicketingServiceLocation
                   };
        }
    }
}
