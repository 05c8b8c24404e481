using System.Web;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy
{
    /// <summary>
    /// Offers its protocol to every request.
    /// </summary>
    public class AlwaysAllowChoiceRequestFilter : IChoiceRequestFilter
    {
        public bool AddChoiceForRequest(HttpRequestBase request)
        {
            return true;
        }
    }
}
