/*
 * Contract for one gateway endpoint's session lookup and logout, keyed by session id, username and
 * domain.
 */
using Obrotro.DeliveryServices.Authentication.GallaVik.Fas;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    public interface IAGClient
    {
        AccessInfoEx GetAccessInfo(string sessionId, string username, string domain);

        void LogoutSession(string sessionId, string username, string domain);
    }
}
