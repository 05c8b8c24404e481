/*
 * Exposes a readable and writable IStringCipher.
 */
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces
{
    public interface ICipherHolder
    {
        IStringCipher Cipher { get; set; }
    }
}
