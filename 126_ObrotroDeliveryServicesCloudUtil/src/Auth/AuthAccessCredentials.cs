/*
 * Plain container for the service name, instance id and private key that CcServiceKeyGenerator
 * signs with.
 */
namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Auth
{
    class AuthAccessCredentials
    {
        public string ServiceName { get; set; }
        public string ServiceInstanceId { get; set; }
        public string PrivateKey { get; set; }
    }
}
