/*
 * Supplies a response header string and creates an IStringCipher.
 */
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces
{
    public interface IKeyExchangeHandler
    {
        string GetResponseHeader();
        IStringCipher CreateCipher();
    }
}
