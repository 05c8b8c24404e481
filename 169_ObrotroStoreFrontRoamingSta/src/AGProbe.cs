/*
 * Checks whether a SOAP authentication endpoint can be reached by calling GetAccessInformation.
 * Transport failures become CertificateTrustException or AGCommunicationException. The URL is
 * fixed at construction, and each probe builds and disposes its own client.
 */
using System;
using System.Net;
using Obrotro.StoreFront.RoamingSta.AGAuthService;

namespace Obrotro.StoreFront.RoamingSta
{
    internal class AGProbe
    {
        private readonly string WebServiceUrl;

        public AGProbe(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            
            WebServiceUrl = url.AbsoluteUri;
        }

        public bool ProbeAccessInfo(string sessionId, string username, string domain)
        {
            using (AuthenticationServiceSoap client = new AuthenticationServiceSoap())
            {
                client.Url = WebServiceUrl;

                try
                {
                    // The reply's content is ignored; only getting an answer matters.
                    client.GetAccessInformation(sessionId, username, domain);
                    return true;
                }
                catch (WebException ex)
                {
                    WebExceptionStatus status = ex.Status;
                    // A closed connection does not count as a failure; it falls through to the
                    // final return true.
                    if (status != WebExceptionStatus.ConnectionClosed)
                    {
                        switch (status)
                        {
                            case WebExceptionStatus.TrustFailure:
                            case WebExceptionStatus.SecureChannelFailure:
                                // Uses the inner exception's message when there is one, otherwise
                                // the WebException's own message.
                                throw new CertificateTrustException(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                            default:
                                throw new AGCommunicationException(ex.Message, ex);
                        }
                    }

                }

                return true;
            }
        }
    }
}
