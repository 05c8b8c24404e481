/*
 * License kinds numbered from 1, so Offline is 2 and OfflineStreaming 4; 0 names none.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public enum RadeLicenseType
    {
        Online = 1,
        Offline,
        OnlineStreaming,
        OfflineStreaming
    }
}
