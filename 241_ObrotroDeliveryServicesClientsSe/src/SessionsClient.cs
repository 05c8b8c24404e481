/*
 * Wraps a session request handler so that callers get typed DTOs back. Each public operation
 * forwards its arguments to the handler, deserializes the XML body of the response and returns the
 * result. When the request throws, TryGetChallenge turns an ObneZo challenge carried in a
 * WebException into the out parameter, and the method returns null. Any other failure propagates
 * to the caller. The handler defaults to the HTTP implementation but can be supplied through the
 * second constructor.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
using Obrotro.DeliveryServicesClients.Sessions.RequestHandler;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Sessions
{
    public class SessionsClient
    {
        public SessionsClient()
        {
            RequestHandler = new SessionsHttpRequestHandler();
        }

        public SessionsClient(ISessionsRequestHandler customHandler)
        {
            // The handler is stored as given. A null handler only shows up when an operation first
            // calls it, as a NullReferenceException that TryGetChallenge rethrows.
            RequestHandler = customHandler;
        }

        private ISessionsRequestHandler RequestHandler
        {
            get; set;
        }

        public SessionStateDto ListAvailableSessions(string serviceUrl, string token,
            SessionParametersDto parameters, Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
        {
            // The challenge starts as null, so a successful call reports none. A null return
            // together with a non-null challenge means the request failed with a recognised
            // challenge.
            challenge = null;
            WebResponseWrapper result;

            try
            {
                result = RequestHandler.ListAvailable(serviceUrl, token, parameters, extraHeaders);
            }
            catch (Exception ex)
            {
                challenge = TryGetChallenge(ex, serviceUrl);
                return null;
            }

            // Deserialization sits outside the try, so a malformed response body throws to the
            // caller instead of being checked for a challenge.
            return Serialization.DeserializeXml<SessionStateDto>(result.Contents, true);
        }

        public LaunchResultDto LaunchSession(string serviceUrl, string token,
            LaunchParametersDto parameters, Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
        {
            challenge = null;
            WebResponseWrapper result;

            try
            {
                result = RequestHandler.LaunchSession(serviceUrl, token, parameters, extraHeaders);
            }
            catch (Exception ex)
            {
                challenge = TryGetChallenge(ex, serviceUrl);
                return null;
            }

            // Launch passes false as the second DeserializeXml argument, where the other three
            // operations pass true.
            return Serialization.DeserializeXml<LaunchResultDto>(result.Contents, false);
        }

        public SessionResultDto Disconnect(string serviceUrl, string token,
            SessionParametersDto parameters, Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
        {
            challenge = null;
            WebResponseWrapper result;

            try
            {
                result = RequestHandler.Disconnect(serviceUrl, token, parameters, extraHeaders);
            }
            catch (Exception ex)
            {
                challenge = TryGetChallenge(ex, serviceUrl);
                return null;
            }
            return Serialization.DeserializeXml<SessionResultDto>(result.Contents, true);
        }

        public SessionResultDto Logoff(string serviceUrl, string token,
            SessionParametersDto parameters, Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
        {
            challenge = null;
            WebResponseWrapper result;

            try
            {
                result = RequestHandler.Logoff(serviceUrl, token, parameters, extraHeaders);
            }
            catch (Exception ex)
            {
                challenge = TryGetChallenge(ex, serviceUrl);
                return null;
            }
            return Serialization.DeserializeXml<SessionResultDto>(result.Contents, true);
        }

        private static ObneZoChallenge TryGetChallenge(Exception ex, string serviceUrl)
        {
            WebException requestFailedEx = ex as WebException;

            // Only a WebException that ObneZoChallenge recognises is parsed. The service URL is
            // turned into a Uri for Parse, so a malformed URL throws UriFormatException at this
            // point.
            if (requestFailedEx != null && ObneZoChallenge.IsObneZoChallenge(requestFailedEx))
            {
                ObneZoChallenge challenge = ObneZoChallenge.Parse(requestFailedEx, new Uri(serviceUrl));
                return challenge;
            }

            // Any other exception, including one that is not web related, is rethrown, so callers
            // see every failure that is not a challenge.
            throw ex;
        }
    }
}
