/*
 * Converts one directory search property value into a string for a claim.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers
{
    public interface ISerializer
    {
        string PropertyToString(object DirectoryProperty);
    }
}
