#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Utilities;

#endregion

namespace Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator
{
    [Serializable]
    public class ProtocolEnumerator : IProtocolEnumerator
    {
        /// <summary>
        /// Both the token response and the list of sign-in choices are accepted, because the second
        /// request of the enumeration answers with choices.
        /// </summary>
        private static readonly String[] ExpectedResponseTypes = new[]
            {
                "application/vnd.obrotro.requesttokenresponse+xml",
                "application/vnd.obrotro.requesttokenchoices+xml",
            };

        /// <summary>
        /// Stays null until Initialize succeeds; the lookups below depend on it.
        /// </summary>
        public ObneZoChallenge ServiceChallenge
        {
            get;
            private set;
        }

        public string ServiceUrl
        {
            get
            {
                // Null when no challenge or request URI is known, which is then sent as the
                // service URL in the first token request.
                return ((ServiceChallenge != null) && (ServiceChallenge.RequestUri != null))
                                             ? ServiceChallenge.RequestUri.AbsoluteUri
                                             : null;
            }
        }

        public TimeSpan PrimaryTokenLifeTime
        {
            get;
            private set;
        }

        public TimeSpan ServiceTokenLifeTime
        {
            get;
            private set;
        }

        public IDictionary<string,string> ExtraProtocolHeaders
        {
            get;
            private set;
        }

        public RequestTokenChoices ProtocolChoices
        {
            get;
            private set;
        }

        public String ProtocolsServiceUrl
        {
            get;
            private set;
        }

        public ObneZoChallenge TokenIssuingServiceChallenge
        {
            get;
            private set;
        }

        private String TokenIssuingServiceUrl
        {
            get;
            set;
        }

        /// <exception cref="ArgumentNullException">serviceChallenge is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">primaryTokenLifeTime is less than or equal to zero</exception>
        /// <exception cref="ArgumentOutOfRangeException">serviceTokenLifeTime is less than or equal to zero</exception>
        public void Initialize(ObneZoChallenge serviceChallenge, TimeSpan primaryTokenLifeTime, TimeSpan serviceTokenLifeTime, IDictionary<String, string> extraProtocolHeaders)
        {
            // Both lifetimes must be strictly positive; zero is rejected as well as negative
            // values.
            if (serviceChallenge == null)
            {
                throw new ArgumentNullException("serviceChallenge");
            }

            if (primaryTokenLifeTime <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("primaryTokenLifeTime");
            }

            if (serviceTokenLifeTime <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("serviceTokenLifeTime");
            }

            ServiceChallenge = serviceChallenge;
            PrimaryTokenLifeTime = primaryTokenLifeTime;
            ServiceTokenLifeTime = serviceTokenLifeTime;
            // May be null; it is passed on as additionalHeaders, where null means no extra
            // headers.
            ExtraProtocolHeaders = extraProtocolHeaders;
        }

        /// <exception cref="WebException">An exception occurred during web request processing.</exception>
        public RequestTokenChoices GetProtocolListForService()
        {
            // Use Request Tokens to determine available means of authentication.
            // WebApps talk to the StoreFront. The StoreFront talks to an Auth service.
            // So we need to establish our realm at the StoreFront...

            // We need the StoreFront Service Challenge
            TokenIssuingServiceUrl = ServiceChallenge.Locations[0];
            // Only the first advertised location is used; an empty Locations list throws here.
            // Initialize must run first, or ServiceChallenge is null.
            var tokenIssuingServiceRealm = ServiceChallenge.Realm;

            // Establish the Service Token which will include the protocols that the StoreFront can service
            TokenIssuingServiceChallenge = GetTokenForServiceChallenge(
                TokenIssuingServiceUrl,
                tokenIssuingServiceRealm,
                ServiceUrl,
                ServiceTokenLifeTime);

            // The challenge returned by the token issuing service names where protocols are
            // listed, and the realm that the second request asks a token for.
            ProtocolsServiceUrl = TokenIssuingServiceChallenge.Locations[0];
            var protocolsServiceRealm = TokenIssuingServiceChallenge.Realm;

            // The primary token lifetime is requested for the token issuing service itself, while
            // the service token lifetime was used for the first hop.
            ProtocolChoices = GetProtocolsList(ProtocolsServiceUrl, protocolsServiceRealm, TokenIssuingServiceUrl, PrimaryTokenLifeTime);

            return ProtocolChoices;
        }

        /// <exception cref="UnexpectedResponseContentTypeException">Response from token issuing service was not ObneZoChallence</exception>
        /// <exception cref="WebException">Exception occurred during web request processing.</exception>
        private static ObneZoChallenge GetTokenForServiceChallenge(
            string tokenIssuingServiceUrl, string serviceRealm, string serviceUrl, TimeSpan serviceTokenLifeTime)
        {
            // This request is expected to fail: the answer sought is the challenge carried by the
            // error response.
            HttpWebResponse response;
            try
            {
                response = TokenIssuingClient.RequestToken(
                    tokenIssuingServiceUrl,
                    new RequestToken
                        {
                            ServiceId = serviceRealm,
                            ServiceUrl = serviceUrl,
                            RequestedLifetime = serviceTokenLifeTime.ToString(),
                            RequestTokenTemplate = "",
                          },
                    null,
                    null,
                    null,
                    ExpectedResponseTypes,
                    null);
            }
            catch (WebException wex)
            {
                // Any other web error, such as a timeout or a non-challenge status, propagates
                // unchanged.
                if (ObneZoChallenge.IsObneZoChallenge(wex))
                {
                    var serviceChallenge = ObneZoChallenge.Parse(wex, new Uri(tokenIssuingServiceUrl));
                    return serviceChallenge;
                }
                throw;
            }

            // Reaching here means the service answered without challenging, which this exchange
            // treats as a protocol failure.
            throw new UnexpectedResponseContentTypeException(response.ContentType);
        }

        /// <exception cref="WebException">Exception occurred during web request processing.</exception>
        private RequestTokenChoices GetProtocolsList(string protocolsServiceUrl, string tokenIssuingServiceRealm, string tokenIssuingServiceUrl, TimeSpan primaryTokenLifeTime)
        {
            var response = TokenIssuingClient.RequestToken(
                protocolsServiceUrl,
                new RequestToken
                    {
                        ServiceId = tokenIssuingServiceRealm,
                        ServiceUrl = tokenIssuingServiceUrl,
                        RequestedLifetime = primaryTokenLifeTime.ToString(),
                        RequestTokenTemplate = "",
                        },
                null,
                null,
                null,
                ExpectedResponseTypes,
                ExtraProtocolHeaders);

            using (var readStream = response.GetResponseStream())
            {
                if (readStream == null)
                {
                    throw new WebException("Null response stream.");
                }

                // We'll be lazy and deal with the whole thing right here inside memory.
                using (var reader = new StreamReader(readStream))
                {
                    var contents = reader.ReadToEnd();

                    // Prefix match so that parameters after the media type, such as a charset, are
                    // still accepted.
                    if (response.ContentType.StartsWith("application/vnd.obrotro.requesttokenchoices+xml", StringComparison.Ordinal))
                    {
                        return ProcessRequestTokenChoices(contents);
                    }
                    else
                    {
                        // A token response, though accepted by the Accept header, is still an
                        // error here because only choices are useful.
                        throw new WebException("Unexpected Content-type for Request Token choices: " + response.ContentType);
                    }
                }
            }
        }

        /// <summary>
        /// Lookup the protocol's entry from the list of protocols supported by the Token Issuing Service
        /// (StoreFront)
        /// </summary>
        /// <param name="protocolName">Protocol name of choice. Titled "ClƋim type" in the Request Token Choices message.</param>
        /// <returns>If entry was found, the associated service context information, otherwise null.</returns>
        public RequestTokenChoice FindProtocol(string protocolName)
        {
            if (String.IsNullOrEmpty(protocolName))
            {
                throw new ArgumentNullException("protocolName");
            }

            // Before GetProtocolListForService runs, or when no choices came back, lookups return
            // null instead of throwing.
            if ((ProtocolChoices == null) || (ProtocolChoices.Choices == null) || (ProtocolChoices.Choices.Count == 0))
            {
                return null;
            }

            // Exact, case-sensitive match on the protocol name; the first matching choice wins.
            return ProtocolChoices.Choices.FirstOrDefault(c => protocolName.Equals(c.Protocol));
        }

        /// <summary>
        /// The first protocol starting with the partialProtocolName is returned.
        /// 
        /// The protocol values are sorted in ascending order of their names, and the first one
        /// which begins (case-insensitively) with the parameter string is returned.
        /// </summary>
        /// <param name="partialProtocolName">Start of protocol to search for</param>
        public RequestTokenChoice FindProtocolStartingWith(string partialProtocolName)
        {
            if (String.IsNullOrEmpty(partialProtocolName))
            {
                throw new ArgumentNullException("partialProtocolName");
            }

            if ((ProtocolChoices == null) || (ProtocolChoices.Choices == null) || (ProtocolChoices.Choices.Count == 0))
            {
                return null;
            }

            // Sorting makes the result independent of server order; for a prefix "Ex",
            // "ExplicitForms" is chosen over "ExplicitLegacy" because it sorts first.
            var functionResponse = ProtocolChoices
                    .Choices
                    .OrderBy(c => c.Protocol)
                    .FirstOrDefault(c => c.Protocol.StartsWith(partialProtocolName, StringComparison.OrdinalIgnoreCase));

            return functionResponse;
        }

        private static RequestTokenChoices ProcessRequestTokenChoices(string contents)
        {
            /* Parse Response */
            var memory = new MemoryStream();
            // The text was decoded by StreamReader, so it is re-encoded as UTF-8 to give the
            // parser a byte stream again.
            var bytes = Encoding.UTF8.GetBytes(contents);
            memory.Write(bytes, 0, bytes.Length);
            memory.Position = 0;
            var requestTokenChoices = RequestTokenChoices.Read(memory);
            memory.Close();
            return requestTokenChoices;
        }
    }
}
