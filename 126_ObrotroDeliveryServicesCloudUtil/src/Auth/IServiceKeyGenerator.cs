/*
 * Produces a public service key string for a given request URI.
 */
namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Auth
{
    public interface IServiceKeyGenerator
    {
        string GetPublicServiceKey(string uri);
    }
}
