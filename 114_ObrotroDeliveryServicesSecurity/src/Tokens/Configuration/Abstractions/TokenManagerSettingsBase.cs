/*
 * Holds the list of token service settings that a token manager is built from.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    public class TokenManagerSettingsBase : ITokenManagerSettings
    {
        #region Constructors
        public TokenManagerSettingsBase( IList<ITokenServiceSettings> tokenServiceSettings)
        {
          // A null list becomes an empty one, so TokenServiceSettings can be enumerated without a
          // null check. This is what happens when the configuration section is missing.
          TokenServiceSettings = tokenServiceSettings ?? new List<ITokenServiceSettings>();          
        }
        #endregion

        public IList<ITokenServiceSettings> TokenServiceSettings { get; private set; }
    }
}
