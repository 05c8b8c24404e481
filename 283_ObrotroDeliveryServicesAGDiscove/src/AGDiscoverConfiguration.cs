/*
 * Holds the discovery URL that the controller returns as plain text.
 */
namespace Obrotro.DeliveryServices.AGDiscover.Web
{
    public class AGDiscoverConfiguration
    {
        public string DiscoverUrl { get; set; }
    }
}
