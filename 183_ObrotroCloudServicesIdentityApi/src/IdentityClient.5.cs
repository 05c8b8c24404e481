using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Identity.Api.Properties;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.Identity.Api
{
    public sealed partial class IdentityClient : ServiceClient, IIdentityClient, IDisposable
    {
        /// <summary>
        /// Retrieve the version of a given <see cref="IdentityProvider"/>.
        /// </summary>
        /// <param name="provider">The identity provider.</param>
        /// <param name="cancellationToken">The cancellation token for canceling the request.</param>
        /// <returns>The version information of the provider.</returns>
        /// <exception cref="IdentityException">The request failed for some reason.</exception>
        public async Task<ApiGetVersionResult> GetVersion(IdentityProvider provider, CancellationToken? cancellationToken = null)
        {
            // Set this value in case we don't have one from the caller.
            var token = cancellationToken ?? CancellationToken.None;

            // Build our request...
            var path = $"providers/{provider.ToString().ToUpper()}/version/";

            // The response is disposed when this block exits, so the error body and the result
            // must both be read inside it.
            using (var response = await RawGetAsync(token, path).ConfigureAwait(false))
            {
                // Check to see if we failed...
                if (!response.IsSuccessStatusCode)
                {
                    // A non-success status never reaches deserialization; the reason phrase
                    // becomes the message and the raw body becomes the detail.
                    var message = response.ReasonPhrase;
                    var detail = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(message, detail, response.StatusCode, null);
                }

                // Cancellation applies to both the request and reading the content, since the same
                // token is passed to each.
                return await ReadContentAsync<ApiGetVersionResult>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same request and error pattern as GetVersion, but with a fixed path that needs no
        /// provider name.
        /// </summary>
        public async Task<ApiProviderPingsResult> GetProviderPings(CancellationToken? cancellationToken = null)
        {
            // Set this value in case we don't have one from the caller.
            var token = cancellationToken ?? CancellationToken.None;

            // Build our request...
            var path = "providers/ping/";

            using (var response = await RawGetAsync(token, path).ConfigureAwait(false))
            {
                // Check to see if we failed...
                if (!response.IsSuccessStatusCode)
                {
                    var message = response.ReasonPhrase;
                    var detail = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(message, detail, response.StatusCode, null);
                }

                return await ReadContentAsync<ApiProviderPingsResult>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The trailing slash matches the other provider paths; all three calls build relative
        /// paths off the base address.
        /// </summary>
        public async Task<ApiProviderVersionsResult> GetProviderVersions(CancellationToken? cancellationToken = null)
        {
            // Set this value in case we don't have one from the caller.
            var token = cancellationToken ?? CancellationToken.None;

            // Build our request...
            var path = "providers/version/";

            using (var response = await RawGetAsync(token, path).ConfigureAwait(false))
            {
                // Check to see if we failed...
                if (!response.IsSuccessStatusCode)
                {
                    var message = response.ReasonPhrase;
                    var detail = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(message, detail, response.StatusCode, null);
                }

                return await ReadContentAsync<ApiProviderVersionsResult>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// If <paramref name="value"/> is <c>null</c> or empty, throw an exception of type <see cref="IdentityException"/>.
        /// </summary>
        /// <param name="value">The parameter value to check.</param>
        /// <param name="paramName">The name of the parameter to check.</param>
        public static void ThrowIfParamNullOrEmpty(string value, string paramName)
        {
            // Whatever ThrowIfNullOrEmpty throws is rewrapped, so callers see only
            // IdentityException with a BadRequest status.
            try
            {
                ThrowIfNullOrEmpty(value, paramName);
            }
            catch (Exception e)
            {
                // The original stack trace is kept as the detail text, and no inner exception is
                // attached.
                throw new IdentityException(e.Message, e.StackTrace, HttpStatusCode.BadRequest, null);
            }
        }

        /// <summary>
        /// Helper method to get the base part of a request URI that could potentially contains forest, domain and server.
        /// </summary>
        /// <param name="forest">Forest name</param>
        /// <param name="domain">Domain name</param>
        /// <param name="server">Server name</param>
        /// <param name="resourceLocation">Resource Location name</param>
        /// <returns>The URI path</returns>
        private static string GetBasePathForForestController(string forest, string domain, string server, string resourceLocation)
        {
            // Forest and domain are inserted as given, with no escaping, so they must already be
            // valid path segments.
            string basePath = string.Format(@"forests/{0}/domains/{1}", forest, domain);

            // Add resourceLocation and server if applicable
            if (string.IsNullOrEmpty(server) && string.IsNullOrEmpty(resourceLocation))
            {
                return basePath;
            }

            // With both parts present, the resource location comes before the server, as in
            // forests/f/domains/d/resourcelocation/r/servers/s.
            if (!string.IsNullOrEmpty(server) && !string.IsNullOrEmpty(resourceLocation))
            {
                return string.Format(@"{0}/resourcelocation/{1}/servers/{2}", basePath, resourceLocation, server);
            }

            if (!string.IsNullOrEmpty(resourceLocation))
            {
                return string.Format(@"{0}/resourcelocation/{1}", basePath, resourceLocation);
            }

            // Only reached when the server is set and the resource location is empty, giving
            // forests/f/domains/d/servers/s.
            return string.Format(@"{0}/servers/{1}", basePath, server);
        }

        /// <summary>
        /// Explicit implementation, so the interface exposes the address that the ServiceClient
        /// base class holds.
        /// </summary>
        Uri IIdentityClient.BaseAddress => base.BaseAddress;
    }
}
