/*
 * Read-only lookup of console custom data values by MscDataKey.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    public interface IMmcCustomDataService
    {
        object GetValue(MscDataKey propertyName);
    }
}
