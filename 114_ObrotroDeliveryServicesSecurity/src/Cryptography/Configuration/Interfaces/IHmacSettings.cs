/*
 * Supplies a single HMAC key, held as a string.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces
{
    public interface IHmacSettings
    {
        string Key { get; }
    }
}
