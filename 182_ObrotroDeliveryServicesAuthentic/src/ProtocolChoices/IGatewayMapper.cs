/*
 * Picks the access gateway configuration that matches an incoming HTTP request.
 */
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices
{
    public interface IGatewayMapper
    {
        AccessGateway FindGateway(HttpRequestBase request);
    }
}
