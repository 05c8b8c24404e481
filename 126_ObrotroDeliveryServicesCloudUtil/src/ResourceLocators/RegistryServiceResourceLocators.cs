/*
 * Builds "{base}/{customerId}/changeevents"; arguments are inserted verbatim.
 */
namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ResourceLocators
{
    static class RegistryServiceResourceLocators
    {
        public static string ChangeEvent(string customerId, string baseUri = "")
        {
            return $"{baseUri}/{customerId}/changeevents";
        }
    }
}
