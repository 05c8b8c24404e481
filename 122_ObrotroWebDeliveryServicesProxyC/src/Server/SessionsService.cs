/*
 * Plain holder for three session-related URL strings: one for listing available sessions, one for
 * disconnecting and one for logging off.
 */
namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class SessionsService
    {
        public string ListAvailableSessionsUrl { get; set; }
        public string DisconnectSessionUrl { get; set; }
        public string LogoffSessionUrl { get; set; }
    }
}
