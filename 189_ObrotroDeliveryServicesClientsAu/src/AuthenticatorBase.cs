/*
 * Turns a token issuing service's HTTP response into a request token response, trying the
 * credential-update variants before the plain form and throwing when none of them can be read.
 */
using System;
using System.Net;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServices.Security.Messages.Extensions;

namespace Obrotro.DeliveryServicesClients.Authentication
{
    [Serializable]
    public class AuthenticatorBase
    {
        protected static RequestTokenResponse ProcessRequestToken(HttpWebResponse response)
        {
            // The first non-null read wins, so changing the order changes which message type
            // callers receive.
            var requestTokenResponse = RequestTokenResponseFactory<RequestTokenResponseWithCredentialUpdateWebLogoff>.Read(response.GetResponseStream()) ??
                                       RequestTokenResponseFactory<RequestTokenResponseWithCredentialUpdate>.Read(response.GetResponseStream()) ??
                                       RequestTokenResponseFactory<RequestTokenResponse>.Read(response.GetResponseStream());

            // Null from all three reads means the body matched no known shape; callers get an
            // exception, never a null result.
            if (requestTokenResponse == null)
            {
                throw new RequestTokenResponseException();
            }
            return requestTokenResponse;
        }
    }
}
