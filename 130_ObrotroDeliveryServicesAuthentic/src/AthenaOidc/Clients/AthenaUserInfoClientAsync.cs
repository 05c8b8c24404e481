/*
 * Calls the OIDC UserInfo endpoint named in a discovery document, sending the access token as a
 * bearer credential, and turns the JSON reply into an AthenaUserInfo. The discovery document is
 * captured once from the AthenaOidcManager at construction and kept for the life of the client.
 * After the argument checks pass, every failure returns null after being logged: an endpoint that
 * is not advertised, a non-success status or an empty body.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Clients
{
    #region AthenaUserInfoClientAsync

    /// <summary>
    /// Defines an object that Gets User Info.
    /// </summary>
    public class AthenaUserInfoClientAsync : JsonHttpClient, IAthenaUserInfoClientAsync
    {
        #region Construction

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AthenaUserInfoClientAsync(AthenaOidcManager oidcManager)
        {
            if (oidcManager == null)
            {
                throw new ArgumentNullException("oidcManager");
            }
            // A manager without a loaded discovery document is rejected here, so OidcDiscovery is
            // never null inside GetAthenaUserInfo.
            if (oidcManager.DiscoveryDocument == null)
            {
                throw new ArgumentOutOfRangeException("oidcManager");
            }
            OidcDiscovery = oidcManager.DiscoveryDocument;
        }

        #endregion

        #region IAthenaUserInfoClientAsync

        public AthenaOidcDiscovery OidcDiscovery { get; private set; }

        /// <summary>
        /// Sends a Get user Info request.
        /// </summary>
        public async Task<AthenaUserInfo> GetAthenaUserInfo(string accessToken)
        {
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                throw new ArgumentNullException("accessToken");
            }

            if (HttpClient == null)
            {
                throw new InvalidOperationException();
            }

            // This is checked before any request is built, so a provider without a UserInfo
            // endpoint costs no network call.
            if (!OidcDiscovery.UserInfoEndpointSupported())
            {
                CloudFormsLogger.LogOidcUserInfoEndpointNotSupported();
                return null;
            }

            // The token goes into the client's default headers, so it stays on this instance and
            // is sent with any later request made through it until it is replaced.
            SetBearerAuthorization(accessToken);
            using (var response = await HttpClient.GetAsync(OidcDiscovery.UserInfoEndpoint).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    CloudFormsTracer.Tracer.WriteError("[GetAthenaUserInfo] Http Request returned status code: {0}", response.StatusCode);
                    return null;
                }
                // The body is read as one string, unlike the streamed discovery and key-set
                // clients, so it can be traced verbatim before parsing.
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A success status with an empty or whitespace body falls through to the error
                // trace below and returns null.
                if (!string.IsNullOrWhiteSpace(content))
                {
                    CloudFormsTracer.Tracer.WriteVerbose("[GetAthenaUserInfo] User Info response: {0}", content);
                    return AthenaUserInfo.FromJson(content);
                }

                CloudFormsTracer.Tracer.WriteError("[GetAthenaUserInfo] Athena User info call did not return a response");
                return null;
            }
        }

        #endregion
    }

    #endregion
}
