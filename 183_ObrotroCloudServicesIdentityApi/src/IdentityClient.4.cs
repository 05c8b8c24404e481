/*
 * Sends identity-service requests over HTTP for the IdentityClient partial class. The requests
 * cover password reset and account unlock in a forest domain, forest and provider health and
 * version checks, the agent config queue, subscription and federated domain management, and plain
 * pings. Each method builds a relative path, either through UriHelper.BuildUri with query pairs or
 * as an interpolated string. It sends that path through one of the inherited RawGetAsync,
 * RawPostJsonAsync, RawPutJsonAsync or RawDeleteAsync helpers and disposes the response
 * afterwards. A non-success status becomes an IdentityException carrying the reason phrase, the
 * body text and the status code. Otherwise the JSON body is read with ReadContentAsync, and a null
 * nullable token falls back to CancellationToken.None.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.Identity.Api
{
    public sealed partial class IdentityClient : ServiceClient, IIdentityClient
    {

        /// <summary>
        /// Only forest, domain, user and newKey are checked, so oldKey, admin and key may be null
        /// and are sent as they are in the JSON body.
        /// </summary>
        public async Task<ApiResetPasswordResult> ForestDomainResetPassword(IdentityProvider provider,
            string forest, string domain, string user,
            string oldKey, string newKey, CancellationToken cancellationToken,
            string server = null, string admin = null, string key = null,
            string resourceLocationId = null)
        {
            // The checks run before the path is built or any request is sent, so bad arguments
            // fail without network traffic.
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(user, "user");
            ThrowIfNullOrEmpty(newKey, "newKey");

            // server and resourceLocationId are optional and are forwarded as given, including
            // null, to build the forest/domain prefix that the users path hangs from.
            var basePath = GetBasePathForForestController(forest, domain, server, resourceLocationId);
            // The provider query value is the enum member name upper-cased, so a member named Foo
            // is sent as provider=FOO.
            var resetUri = UriHelper.BuildUri($"{basePath}/users/{user}/ResetPassword",
                Pairing.Of("provider", provider.ToString().ToUpper())
                );

            // The anonymous type takes its member names from the local variable names, so renaming
            // any of these locals changes the field names in the posted JSON.
            var body = new { oldKey, newKey, admin, key };
            // The using block disposes the response on both the exception path and the success
            // path; ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context.
            using (var response = await RawPostJsonAsync(cancellationToken, resetUri, body).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    // The reason phrase and body are captured here because the response is
                    // disposed once the using block exits.
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                // Deserializes the success body as the reset result; the same cancellation token
                // governs the send and the read.
                return await ReadContentAsync<ApiResetPasswordResult>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Convenience overload that forwards every argument unchanged and supplies
        /// CancellationToken.None, so the call cannot be cancelled.
        /// </summary>
        public async Task<ApiUnlockAccountResult> ForestDomainUnlockAccount(IdentityProvider provider,
            string forest, string domain, string user,
            string admin, string key, string server = null,
            CredentialType type = CredentialType.NtlmPassword, string resourceLocationId = null)
        {
            return await ForestDomainUnlockAccount(provider, forest, domain, user,
                admin, key, CancellationToken.None, server, type, resourceLocationId);
        }

        /// <summary>
        /// Unlike the password reset, admin and key are required here and are checked along with
        /// forest, domain and user.
        /// </summary>
        public async Task<ApiUnlockAccountResult> ForestDomainUnlockAccount(IdentityProvider provider,
            string forest, string domain, string user,
            string admin, string key, CancellationToken cancellationToken,
            string server = null, CredentialType type = CredentialType.NtlmPassword,
            string resourceLocationId = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(user, "user");
            ThrowIfNullOrEmpty(admin, "admin");
            ThrowIfNullOrEmpty(key, "key");

            var basePath = GetBasePathForForestController(forest, domain, server, resourceLocationId);
            // Two query pairs are added: provider is upper-cased, but type keeps the enum name's
            // own casing, defaulting to NtlmPassword.
            var unlockUri = UriHelper.BuildUri($"{basePath}/users/{user}/UnlockAccount",
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("type", type.ToString()));

            // The body carries only admin and key; the user travels in the path and the credential
            // type in the query string.
            var body = new { admin, key };
            using (var response = await RawPostJsonAsync(cancellationToken, unlockUri, body).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                // Success results are deserialized as ApiUnlockAccountResult; failures never reach
                // this line because they throw above.
                return await ReadContentAsync<ApiUnlockAccountResult>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Checks one provider in one forest; only forest is validated.
        /// </summary>
        public async Task<bool> GetForestProviderPing(string forest, IdentityProvider provider, CancellationToken? cancellationToken = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            // A null nullable token becomes CancellationToken.None, and that same token is used
            // for the request and for reading the body.
            var token = cancellationToken ?? CancellationToken.None;

            // The path is a plain interpolated string, not built with UriHelper. The provider name
            // keeps its enum casing here, while the version call upper-cases it.
            var uri = $"forests/{forest}/providers/{provider.ToString()}/ping/";
            using (var response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                // The success body is read as a single boolean.
                return await ReadContentAsync<bool>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same flow as the forest ping, but the result is the version model and the provider
        /// segment is upper-cased.
        /// </summary>
        public async Task<ApiGetVersionResult> GetForestProviderVersion(string forest, IdentityProvider provider, CancellationToken? cancellationToken = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            var token = cancellationToken ?? CancellationToken.None;

            var uri = $"forests/{forest}/providers/{provider.ToString().ToUpper()}/version/";
            using (var response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                return await ReadContentAsync<ApiGetVersionResult>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Takes no arguments besides the token and reads the queue result from a fixed path.
        /// </summary>
        public async Task<ApiGetAgentConfigQueueResult> GetAgentConfigQueue(CancellationToken? cancellationToken = null)
        {
            var token = cancellationToken ?? CancellationToken.None;
            // BuildUri is called with only a path and no query pairs.
            var uri = UriHelper.BuildUri($"agentconfigqueue/");

            using (var response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                return await ReadContentAsync<ApiGetAgentConfigQueueResult>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Lists subscription domains with a GET on the collection path.
        /// </summary>
        public async Task<ApiGetSubscriptionDomainsResult> GetSubscriptionDomains(CancellationToken? cancellationToken = null)
        {
            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri($"subscriptionDomains/");

            using (var response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                return await ReadContentAsync<ApiGetSubscriptionDomainsResult>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Posts the caller's model as JSON to the same collection path used for listing, and
        /// returns the created domain model from the response body.
        /// </summary>
        public async Task<ApiSubscriptionDomainModel> CreateSubscriptionDomain(ApiCreateSubscriptionDomainModel domain, CancellationToken? cancellationToken = null)
        {
            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri($"subscriptionDomains/");

            using (var response = await RawPostJsonAsync(token, uri, domain).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                return await ReadContentAsync<ApiSubscriptionDomainModel>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// domainId is not validated, so a null or empty id yields the path subscriptiondomains//
        /// and the request is still sent.
        /// </summary>
        public async Task DeleteSubscriptionDomain(string domainId, CancellationToken? cancellationToken = null)
        {
            var token = cancellationToken ?? CancellationToken.None;
            // This path uses lowercase subscriptiondomains, while the list and create calls use
            // subscriptionDomains.
            var uri = UriHelper.BuildUri($"subscriptiondomains/{domainId}/");

            // No body is read on success; completing without an exception is the only signal that
            // the delete went through.
            using (var response = await RawDeleteAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }
            }
        }

        /// <summary>
        /// Sends the update model with PUT to the per-domain path; domainId is not checked.
        /// </summary>
        public async Task UpdateSubscriptionDomain(string domainId, ApiUpdateSubscriptionDomainModel domain, CancellationToken? cancellationToken = null)
        {
            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri($"subscriptiondomains/{domainId}/");

            using (var response = await RawPutJsonAsync(token, uri, domain).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                // The body is deserialized and the result dropped, so the method completes only
                // after the read has finished.
                await ReadContentAsync<ApiSubscriptionDomainModel>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Creates a federated domain with a POST; the response is read as
        /// ApiSubscriptionDomainModel, the same type that subscription domain creation returns.
        /// </summary>
        public async Task<ApiSubscriptionDomainModel> CreateFederatedDomain(ApiCreateFederatedDomainModel domain, CancellationToken? cancellationToken = null)
        {
            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri($"federatedDomains/");

            using (var response = await RawPostJsonAsync(token, uri, domain).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                return await ReadContentAsync<ApiSubscriptionDomainModel>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Both targetCustomer and domainId become path segments without validation, in that order:
        /// federatedDomains/{targetCustomer}/{domainId}/.
        /// </summary>
        public async Task DeleteFederatedDomain(string targetCustomer, string domainId, CancellationToken? cancellationToken = null)
        {
            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri($"federatedDomains/{targetCustomer}/{domainId}/");

            using (var response = await RawDeleteAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }
            }
        }

        /// <summary>
        /// Pings the service root path with no provider or forest, and returns the boolean the
        /// service sends back.
        /// </summary>
        public async Task<bool> Ping(CancellationToken? cancellationToken = null)
        {
            var token = cancellationToken ?? CancellationToken.None;

            var uri = $"ping/";
            using (var response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                return await ReadContentAsync<bool>(response, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Pings one provider outside any forest; the provider segment keeps its enum casing, as in
        /// the forest ping.
        /// </summary>
        public async Task<bool> GetPing(IdentityProvider provider, CancellationToken? cancellationToken = null)
        {
            var token = cancellationToken ?? CancellationToken.None;

            var uri = $"providers/{provider.ToString()}/ping/";
            using (var response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                // Reads the boolean result with the resolved token; a non-success status has
                // already thrown before this point.
                return await ReadContentAsync<bool>(response, token).ConfigureAwait(false);
            }
        }

    }
}
