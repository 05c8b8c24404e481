/*
 * Three remote access levels, from no access to full VPN.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public enum RemoteAccessType
    {
        None,
        StoresOnly,
        FullVPN
    }
}
