/*
 * Looks up a user's profile by id from Microsoft Graph (GetUser) or from the Azure AD Graph
 * (AdGetUser), authenticating each call with a bearer access token on the HttpClient inherited
 * from JsonHttpClient. Both methods build the request URL by appending the ids to a fixed base
 * address, trace it, then deserialize the string body into the matching model. Validation is the
 * same for both: blank userId or accessToken throws, and a disposed client throws
 * InvalidOperationException. The two methods differ in which responses they treat as failures.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models.AzureAdGraph;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models.MicrosoftGraph;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Clients
{
    /// <summary>
    /// Defines an object that can retrieve a user details based on specific authenticated information.
    /// </summary>
    public class GraphUserClientAsync : JsonHttpClient, IGraphUserClientAsync
    {
        /// <summary>
        /// Gets user details for a particular user. They must have been authenticated with Azure AD to call this method.
        /// </summary>
        public async Task<GraphUser> GetUser(string userId, string accessToken)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentNullException("userId");
            }

            if (string.IsNullOrWhiteSpace(accessToken))
            {
                throw new ArgumentNullException("accessToken");
            }
            if (HttpClient == null)
            {
                throw new InvalidOperationException();
            }

            var endpoint = "https://graph.microsoft.com/v1.0/users/" + userId;
            CloudFormsTracer.Tracer.WriteVerbose("[GraphUser] Endpoint: {0}", endpoint);

            // This sets the default Authorization header, so the token remains on this instance
            // for later calls until it is overwritten.
            SetBearerAuthorization(accessToken);
            using (var response = await HttpClient.GetAsync(endpoint).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    CloudFormsTracer.Tracer.WriteError("[GraphUser] Http Request returned status code: {0}", response.StatusCode);
                    return null;
                }
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A success status with an empty body counts as a failure and returns null.
                if (!string.IsNullOrWhiteSpace(content))
                {
                    CloudFormsTracer.Tracer.WriteVerbose("Microsoft Graph User response: {0}", content);
                    return GraphUser.FromJson(content);
                }

                CloudFormsTracer.Tracer.WriteError("Microsoft Graph User call did not return a response");
                return null;
            }
        }

        /// <summary>
        /// Gets user details from Azure AD for a particular user. They must have been authenticated with Azure AD to call this method.
        /// </summary>
        public async Task<AdGraphUser> AdGetUser(string userId, string tenantId, string accessToken)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentNullException("userId");
            }

            if (string.IsNullOrWhiteSpace(accessToken))
            {
                throw new ArgumentNullException("accessToken");
            }
            if (HttpClient == null)
            {
                throw new InvalidOperationException();
            }

            var endpoint = "https://graph.windows.net/" + tenantId + "/users/" + userId + "?api-version=1.6";
            CloudFormsTracer.Tracer.WriteVerbose("[GraphUser] Endpoint: {0}", endpoint);

            // This has the same effect as SetBearerAuthorization, written inline, and the token
            // likewise stays in the client's default headers.
            HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var response = await HttpClient.GetAsync(endpoint).ConfigureAwait(false);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // Only an empty or whitespace body returns null; the status code is not consulted, so
            // any reply that has content reaches AdGraphUser.FromJson.
            if (!string.IsNullOrWhiteSpace(content))
            {
                CloudFormsTracer.Tracer.WriteVerbose("Azure AD Graph User response: {0}", content);
                return AdGraphUser.FromJson(content);
            }

            CloudFormsTracer.Tracer.WriteError("Azure AD Graph User call did not return a response");
            return null;
        }

    }

}
