/*
 * Lists three service kinds without explicit numbers, so Store is zero.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public enum ServiceType
    {
        Store,
        VPN,
        MerchandisingServer
    }
}
