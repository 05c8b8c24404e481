/*
 * Carries out the session operations as HTTP POSTs through HttpHelpers.ReceiveResponse, sending
 * the parameters DTO as the request body. The response wrapper comes back without being
 * interpreted. The four methods differ only in the media types they declare: list, disconnect and
 * logoff send session parameters, launch sends launch parameters, and each names the XML document
 * it accepts back. No state is kept between calls, so one instance can serve all four operations.
 */
using System.Collections.Generic;

using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Sessions.RequestHandler
{
    public class SessionsHttpRequestHandler : ISessionsRequestHandler
    {
        public WebResponseWrapper ListAvailable(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders)
        {
            // ContentType tells the service how to read the body, and Accept asks for a session
            // state document, which SessionsClient later reads as SessionStateDto. Caller headers
            // pass through unchanged in ExtraHeaders.
            WebResponseWrapper response = HttpHelpers.ReceiveResponse(url,
                token,
                new HttpRequestParameters
                {
                    Method = "POST",
                    ContentType = "application/vnd.obrotro.sessionparams+xml",
                    Accept = "application/vnd.obrotro.sessionstate+xml",
                    ExtraHeaders = extraHeaders
                },
                parameters,
                null,
                false);

            return response;
        }

        public WebResponseWrapper LaunchSession(string url, string token, LaunchParametersDto parameters, Dictionary<string, string> extraHeaders)
        {
            // Launch uses its own request and response media types, matching LaunchParametersDto
            // going out and LaunchResultDto read back by the client.
            WebResponseWrapper response = HttpHelpers.ReceiveResponse(url,
                token,
                new HttpRequestParameters
                {
                    Method = "POST",
                    ContentType = "application/vnd.obrotro.launchparams+xml",
                    Accept = "application/vnd.obrotro.launchdata+xml",
                    ExtraHeaders = extraHeaders
                },
                parameters,
                null,
                false);

            return response;
        }

        public WebResponseWrapper Disconnect(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders)
        {
            // Disconnect and Logoff declare the same pair of media types, and the client reads
            // both responses as SessionResultDto.
            WebResponseWrapper response = HttpHelpers.ReceiveResponse(url,
                token,
                new HttpRequestParameters
                {
                    Method = "POST",
                    ContentType = "application/vnd.obrotro.sessionparams+xml",
                    Accept = "application/vnd.obrotro.sessionresults+xml",
                    ExtraHeaders = extraHeaders
                },
                parameters,
                null,
                false);

            return response;
        }

        public WebResponseWrapper Logoff(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders)
        {
            WebResponseWrapper response = HttpHelpers.ReceiveResponse(url,
                token,
                new HttpRequestParameters
                {
                    Method = "POST",
                    Accept = "application/vnd.obrotro.sessionresults+xml",
                    ContentType = "application/vnd.obrotro.sessionparams+xml",
                    ExtraHeaders = extraHeaders
                },
                parameters,
                null,
                false);

            return response;
        }
    }
}
