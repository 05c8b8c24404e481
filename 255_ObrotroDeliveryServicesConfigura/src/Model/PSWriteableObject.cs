/*
 * Bundles the object, path and container flag that the provider passes to WriteItemObject.
 */
namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public class PSWriteableObject
    {
        public object Object { get; set; }
        public bool IsContainer { get; set; }
        public string Path { get; set; }
    }
}
