using System;
using Obrotro.DeliveryServices.Authentication.GallaVik.AGAuthService;
using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
using Obrotro.DeliveryServices.Authentication.GallaVik.Fas;
using Obrotro.DeliveryServices.Authentication.Fas;
using Obrotro.DeliveryServices.Authentication.GallaVik.Properties;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    /// <summary>
    /// Calls the gateway authentication web service at one endpoint, one SOAP proxy per call.
    /// </summary>
    internal class AGClient : IAGClient
    {
        private readonly string _webServiceUrl;

        public AGClient(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            
            // bug#: 779614 - access webservice URI string longer than 1024 characters
            // PathAndQuery will remove the domain portion from the url, so only
            // /ObneZoService/AuthService.asmx remains.
            // Since url.ToString() has a max limit of 1024 characters, using PathAndQuery has too much risk of returning the 1024 character prefix
            // thus returning an invalid url for the webservice.
            _webServiceUrl = url.AbsoluteUri;
        }

        /// <summary>
        /// Returns the session's access details from the gateway, or throws when the call or its
        /// status fails.
        /// </summary>
        public AccessInfoEx GetAccessInfo(string sessionId, string username, string domain)
        {
            // bug#: 779614 - access webservice URI string longer than 1024 characters
            // set the full url to the webservice explicitly.
            var service = new AuthenticationServiceSoap { Url = _webServiceUrl };

            // The proxy is disposed when the call ends, whether it succeeds or throws.
            using (service)
            {
                GetAccessInformationResult result;
                try
                {
                    result = service.GetAccessInformation(sessionId, username, domain);
                }
                catch (Exception ex)
                {
                    // Transport failures become AGCommunicationException, which the caller uses to
                    // skip this endpoint for a while.
                    throw new AGCommunicationException(string.Format(Resources.AuthSvcUnknownAccessInfoError, service.Url), ex);
                }
                // A nonzero status means the gateway answered but refused; it is thrown as
                // AGException, so no other endpoint is tried.
                if (result.StatusCode != 0)
                {
                    throw new AGException(string.Format(Resources.AuthSvcAccessInfoFailed, result.StatusString, result.StatusCode));
                }

                var info = new AccessInfoEx {
                    AccessConditions = result.SmartAccessConditions,
                    AccessMode = result.MpsAccessMode,
                    AGDomain = domain,
                    AGUsername = username,
                    ClientAddress = result.ClientAddress,
                    ClientName = result.MpsClientName,
                    FarmId = result.FarmId,
                    FarmName = result.FarmName,
                    LogonEvidence = result.LogonEvidence == null ? null : FasEvidenceConverter.ToLogonEvidence(result.LogonEvidence),
                    SslProxyHost = result.SSLProxyHost,
                    SessionId = sessionId,
                };

                return info;
            }
        }

        /// <summary>
        /// Ends the gateway session; every failure, transport or status, is thrown as AGException.
        /// </summary>
        public void LogoutSession(string sessionId, string username, string domain)
        {
            // bug#: 779614 - access webservice URI string longer than 1024 characters
            // set the full url to the webservice explicitly.
            var service = new AuthenticationServiceSoap { Url = _webServiceUrl };

            using (service)
            {
                LogoutResult result;
                try
                {
                    result = service.Logout(sessionId, username, domain);
                }
                catch (Exception ex)
                {
                    // Only the inner message is kept here, not the original exception.
                    throw new AGException(string.Format(Resources.AuthSvcUnknownLogoutError, service.Url, ex.Message));
                }
                if (result.StatusCode != 0)
                {
                    throw new AGException(string.Format(Resources.AuthSvcLogoutFailed, result.StatusString, result.StatusCode));
                }
            }
        }
    }
}
