/*
 * None is the first member, so it is the default value of the enum.
 */
namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients
{
    public enum MediaTypes
    {
        None,
        Xml,
        Json,
        Png,
        ObrotroResources
    }
}
