using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.PlainText
{
  /// <summary>
  /// Key Exchange handler for When the client wants plain text transportation.
  /// This is not secure - use only as a last port of call in provisioned infrastructure.
  /// </summary>
  public class PlainTextKeyExchangeHandler : IKeyExchangeHandler
  {
    /// <summary>
    /// The reply header repeats the exchange method name. This tells the client that plain text was
    /// chosen.
    /// </summary>
    public string GetResponseHeader()
    {
      return PlainTextKeyExchangeHandlerFactory.ExchangeMethod;
    }

    /// <summary>
    /// Every call returns a new cipher that does no encryption at all.
    /// </summary>
    public IStringCipher CreateCipher()
    {
      return new PlainTextStringCipher();
    }
  }
}
