/*
 * Builds an IKeyExchangeHandler from a dictionary of string parameters.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces
{
    public interface IKeyExchangeHandlerFactory
    {
        IKeyExchangeHandler Create(IDictionary<string, string> parameters);
    }
}
