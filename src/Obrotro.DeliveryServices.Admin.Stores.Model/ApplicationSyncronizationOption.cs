// The admin store model's choice of application synchronisation for a store being created.
namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public enum ApplicationSyncronizationOption
    {
        Skip
    }
}
