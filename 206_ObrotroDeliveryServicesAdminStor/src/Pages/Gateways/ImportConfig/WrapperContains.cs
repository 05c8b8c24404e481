/*
 * Tells what a wrapper holds: an object, a placeholder, or a new item.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    public enum WrapperContains
    {
        Object,
        Placeholder,
        NewItem
    }
}
