/*
 * Declares the four session operations a handler must perform. Each takes a service URL, a token,
 * a parameters DTO and extra headers, and returns the raw WebResponseWrapper. SessionsClient
 * deserializes that wrapper itself, so a custom handler can replace the HTTP one.
 */
using System.Collections.Generic;

using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Sessions.RequestHandler
{
    public interface ISessionsRequestHandler
    {
        WebResponseWrapper ListAvailable(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders);

        /// <summary>
        /// Only launch takes LaunchParametersDto; the other three operations share
        /// SessionParametersDto.
        /// </summary>
        WebResponseWrapper LaunchSession(string url, string token, LaunchParametersDto parameters, Dictionary<string, string> extraHeaders);

        WebResponseWrapper Disconnect(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders);

        WebResponseWrapper Logoff(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders);
    }
}
