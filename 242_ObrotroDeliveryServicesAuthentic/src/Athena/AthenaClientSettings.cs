/*
 * Plain holder for the Athena client id and secret at runtime.
 */
namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Athena
{
    public class AthenaClientSettings
    {
        public string Id { get; set; }
        public string Secret { get; set; }
    }
}
