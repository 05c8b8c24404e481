/*
 * Holds an HTTP Basic token request's outcome: its state and, when a token arrived, the parsed
 * response.
 */
using Obrotro.DeliveryServices.Security.Messages;

namespace Obrotro.DeliveryServicesClients.Authentication.HttpBasic
{
    public class HttpBasicAuthResult
    {
        public AuthResultState State { get; set; }
        public RequestTokenResponse RequestTokenResponse { get; set; }
    }
}
