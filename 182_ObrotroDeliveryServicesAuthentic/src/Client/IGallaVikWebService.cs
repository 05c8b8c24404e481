/*
 * Exposes the access gateway a web service talks to and the lookup of a session's access
 * information on that gateway.
 */
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
using Obrotro.DeliveryServices.Authentication.GallaVik.Fas;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    public interface IGallaVikWebService
    {
        AccessGateway Gateway { get; }

        AccessInfoEx GetAccessInfo(string sessionId, string username, string domain);
    }
}
