/*
 * Authentication choices for endpoints; none, value 0, is the default.
 */
namespace Obrotro.DeliveryServices.Wcf.Configuration.Interfaces
{
    public enum AuthenticationMode
    {
        none,
        windows,
        certificate
    }
}
