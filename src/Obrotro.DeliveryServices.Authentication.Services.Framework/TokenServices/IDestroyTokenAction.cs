using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices
{
    /// <summary>
    /// Releases what a token holds when the authentication service destroys it; true when it released something.
    /// </summary>
    public interface IDestroyTokenAction
    {
        bool DestroyToken(IToken token);
    }
}
