using System.Web;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces
{
    /// <summary>
    /// The authentication protocols a request token may be obtained through, and the token service
    /// the protocols issue their tokens with.
    /// </summary>
    public interface IProtocolChoicesManager
    {
        ITokenService IssuingTokenService { get; }

        RequestTokenChoices GetProtocolChoices(RequestToken requestToken, string hostBaseUrl, HttpRequestBase request);

        bool IsProtocolEnabled(string protocol);

        bool AnyProtocolsEnabled();
    }
}
