using System;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    /// <summary>
    /// Finding the service of a serialized token needs its format: the token services of each
    /// format override this.
    /// </summary>
    public partial class TokenServicesBase
    {
        public virtual ITokenService ServiceForToken(string serializedToken)
        {
            throw new NotSupportedException();
        }
    }
}
