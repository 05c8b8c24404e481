using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.PlainText
{
  /// <summary>
  /// Factory to create Plain text Key Exchnage handlers
  /// </summary>
  public class PlainTextKeyExchangeHandlerFactory : IKeyExchangeHandlerFactory
  {
    /// <summary>
    /// The exchange method name. This is what will be searched for when looking for
    /// this handler factory in the service locator.
    /// </summary>
    public const string ExchangeMethod = "ObrotroNone";

    /// <summary>
    /// Create a plain text key exchange handler
    /// </summary>
    /// <param name="unusedParameters">Unused parameters - should be null or empty.</param>
    /// <returns>
    /// A plain text key exchange handler or null if there were
    /// unused paramaters.
    /// </returns>
    public IKeyExchangeHandler Create(IDictionary<string, string> unusedParameters)
    {
      // Plain text exchange takes no parameters. A non-empty dictionary is rejected by returning
      // null, and the attribute then answers with KeyExchangeParametersInvalid. A null dictionary
      // or an empty one is accepted.
      if (unusedParameters != null && unusedParameters.Count > 0)
      {
        return null;
      }

      return new PlainTextKeyExchangeHandler();
    }
  }
}
