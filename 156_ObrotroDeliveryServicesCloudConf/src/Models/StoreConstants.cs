/*
 * String constants naming authentication methods and identity provider types, shared by the store
 * models.
 */
namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Models
{
    public static class StoreConstants
    {
        public const string UsernamePasswordAuthenticationMethod  = "usernamePassword";
        public const string AthenaAuthenticationMethod            = "athena";
        public const string IdpTypeAD                             = "AD";
        public const string IdpTypeAzureAD                        = "AzureAD";
    }
}
