/*
 * Holds the list of settings, with one entry for each token service.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using System.Collections.Generic;

    public interface ITokenManagerSettings
    {
        IList<ITokenServiceSettings> TokenServiceSettings { get; }
    }
}
