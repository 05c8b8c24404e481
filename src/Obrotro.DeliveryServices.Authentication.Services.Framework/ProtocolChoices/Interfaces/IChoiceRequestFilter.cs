using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces
{
    /// <summary>
    /// Decides for each request whether a protocol is offered among its choices.
    /// </summary>
    public interface IChoiceRequestFilter
    {
        bool AddChoiceForRequest(HttpRequestBase request);
    }
}
