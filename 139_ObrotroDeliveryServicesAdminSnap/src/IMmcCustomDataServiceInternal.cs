/*
 * Adds writing, serializing to bytes and loading from bytes to the read-only custom-data lookup.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    public interface IMmcCustomDataServiceInternal : IMmcCustomDataService
    {
        void SetProperty(MscDataKey propertyName, object value);
        byte[] CreateCustomData();
        void Initialize(byte[] persistenceData);
    }
}
