using System.Web;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy
{
    /// <summary>
    /// Offers its protocol to no request.
    /// </summary>
    public class AlwaysDenyChoiceRequestFilter : IChoiceRequestFilter
    {
        public bool AddChoiceForRequest(HttpRequestBase request)
        {
            return false;
        }
    }
}
