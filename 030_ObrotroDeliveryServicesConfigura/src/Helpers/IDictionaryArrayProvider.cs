/*
 * Lets a property value add one comma-joined entry through DictionaryProviderHelper.
 */
namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public interface IDictionaryArrayProvider
    {
        string[] ToArray();
    }
}
