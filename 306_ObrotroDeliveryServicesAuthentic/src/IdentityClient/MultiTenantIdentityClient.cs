using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices;
using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityClient
{
    /// <summary>
    /// This is the single service connection, from which per-customer identity views are created
    /// with ForCustomer.
    /// </summary>
    public partial class MultiTenantIdentityClient : ServiceClient
    {
        public MultiTenantIdentityClient(string serviceUri, ServiceKeyParameters parameters, System.Net.Http.HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, parameters, handler, disposeHandler)
        {
            this.serviceKeyParameters = parameters;
        }

        /// <summary>
        /// A null customer is rejected here, so the returned view always has a customer object
        /// behind its id.
        /// </summary>
        public IIdentityClient ForCustomer(ICloudCustomer customer)
        {
            if (customer == null)
            {
                throw new ArgumentNullException(nameof(customer));
            }

            // Every per-customer view shares this one outer client and its HTTP handler. Only the
            // customer id differs, and it becomes the first path segment of every request URI.
            return new IdentityClientImpl(this, customer.ObrotroCloudCustomerId);
        }

        /// <summary>
        /// This is a per-customer wrapper that builds customer-scoped URIs and turns any
        /// non-success response into an IdentityException.
        /// </summary>
        private partial class IdentityClientImpl : IIdentityClient
        {
            private readonly MultiTenantIdentityClient client;
            private readonly string customerId;

            public IdentityClientImpl(MultiTenantIdentityClient client, string customerId)
            {
                this.client = client;
                this.customerId = customerId;
            }

            /// <summary>
            /// This does nothing because the view does not own the outer client. Disposing the
            /// outer client stays with its creator, and views must not be used after it is
            /// disposed.
            /// </summary>
            public void Dispose()
            {
            }

            /// <summary>
            ///     Gets all domains that are provisioned to the customer's subscription.
            /// </summary>
            /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
            /// <returns>A populated <see cref="ApiGetForestsResult"/> instance.</returns>
            public async Task<ApiGetForestsResult> GetForests(CancellationToken? cancellationToken = null)
            {
                // A null token becomes CancellationToken.None, so the request then cannot be
                // cancelled by the caller.
                CancellationToken token = cancellationToken ?? CancellationToken.None;

                // No query pairs are passed, so the request is just the customer's forests path.
                var requestUri = UriHelper.BuildUri($"{customerId}/forests", new KeyValuePair<string, string>[] {});

                using (var response = await client.RawGetAsync(token, requestUri).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        // The reason phrase and body are read inside the using block, while the
                        // response is still open. This lets the caller see the service's status
                        // code and error text, not just a generic HTTP failure.
                        var reason = response.ReasonPhrase;
                        var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        throw new IdentityException(reason, content, response.StatusCode);
                    }

                    // The body is deserialized only after a success status, so an error body is
                    // never parsed as a result.
                    var result = await client.ReadContentAsync<ApiGetForestsResult>(response, token).ConfigureAwait(false);
                    return result;
                }
            }
            
            /// <summary>
            ///     Gets all Active Directory domains that are present in the specified Active Directory forest.
            /// </summary>
            /// <param name="forest">The name or identifier of the Active Directory forest.</param>
            /// <param name="admin">The Active Directory administrative account to use.</param>
            /// <param name="key">The credential lookup key for the Active Directory password.</param>
            /// <param name="provider">The identity provider to use.</param>
            /// <param name="parentDomain">An optional name or identifier of the parent domain.</param>
            /// <param name="queryOptions">The query filter options.</param>
            /// <param name="cancellationToken">The token to monitor for cancellation requests. The default value is <see cref="CancellationToken.None"/>.</param>
            /// <returns>A populated <see cref="IEnumerable{TResult}"/> instance that containers <see cref="ApiGetDomainsResult"/>.</returns>
            public async Task<IEnumerable<ApiGetDomainsResult>> GetForestDomains(string forest, string admin, string key, IdentityProvider provider, string parentDomain = null, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
            {
                // A missing options object is replaced by a default one, so Filter, Skip, Take and
                // Recursive can always be read below without a null check.
                var _queryOptions = queryOptions ?? new RequestQueryOptions();
                ThrowIfNullOrEmpty(forest, nameof(forest));
                CancellationToken token = cancellationToken ?? CancellationToken.None;

                // Generate the uniform resource identifier.

                var requestUri = UriHelper.BuildUri(
                    $"{customerId}/forests/{forest}/domains",
                    Pairing.Of("provider", provider.ToString().ToUpper()),
                    Pairing.Of("parentDomain", parentDomain),
                    Pairing.Of("admin", admin), 
                    Pairing.Of("key", key),
                    Pairing.Of("filter", _queryOptions.Filter),
                    Pairing.Of("skip", _queryOptions.Skip.ToString()),
                    Pairing.Of("take", _queryOptions.Take.ToString()),
                    Pairing.Of("recursive", _queryOptions.Recursive.ToString())
                );
                
                // Send the GetForestDomains GET request.

                using (var response = await client.RawGetAsync(token, requestUri).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        var reason = response.ReasonPhrase;
                        var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        throw new IdentityException(reason, content, response.StatusCode);
                    }

                    // The service returns a collection of domains, so the body is read as an
                    // enumerable rather than a single result.
                    var result = await client.ReadContentAsync<IEnumerable<ApiGetDomainsResult>>(response, token).ConfigureAwait(false);
                    return result;
                }
            }

            /// <summary>
            ///     Validates the specified user and returns the user's group membership and basic user information.
            /// </summary>
            /// <param name="provider">The identity provider to use.</param>
            /// <param name="forest">The name or identifier of the Active Directory forest that contains the user account.</param>
            /// <param name="user">The Active Directory user account name to validate.</param>
            /// <param name="key">The key that identifies the cached Active Directory user password.</param>
            /// <returns>A populated <see cref="ApiLogonUserResult"/> instance.</returns>
            public async Task<ApiLogonUserResult> ForestLogonUser(IdentityProvider provider, string forest, string user, string key)
            {
                // This is a convenience overload with no cancellation. It forwards to the overload
                // that takes a token, which holds all the checks.
                var result = await ForestLogonUser(provider, forest, user, key, CancellationToken.None);
                return result;
            }

            /// <summary>
            ///     Validates the specified user and returns the user's group membership and basic user information.
            /// </summary>
            /// <param name="provider">The identity provider to use.</param>
            /// <param name="forest">The name or identifier of the Active Directory forest that contains the user account.</param>
            /// <param name="user">The Active Directory user account name to validate.</param>
            /// <param name="key">The key that identifies the cached Active Directory user password.</param>
            /// <param name="cancellationToken">The cancellation token to use.</param>
            /// <returns>A populated <see cref="ApiLogonUserResult"/> instance.</returns>
            public async Task<ApiLogonUserResult> ForestLogonUser(IdentityProvider provider, string forest, string user, string key, CancellationToken cancellationToken)
            {
                // Forest, user and key are checked before the URI is built. Forest and user are
                // path segments, so an empty one would collapse the route, for example into
                // "forests//users", and hit a different endpoint.
                ThrowIfNullOrEmpty(forest, nameof(forest));
                ThrowIfNullOrEmpty(user, nameof(user));
                ThrowIfNullOrEmpty(key, nameof(key));

                // Generate the uniform resource identifier.
                var requestUri = UriHelper.BuildUri(
                    $"{customerId}/forests/{forest}/users/{user}/logonuser/",
                    Pairing.Of("provider", provider.ToString().ToUpper()),
                    Pairing.Of("key", key)
                );

                // Send the ForestLogonUser GET request.
                using (var response = await client.RawGetAsync(cancellationToken, requestUri).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        var reason = response.ReasonPhrase;
                        var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        throw new IdentityException(reason, content, response.StatusCode);
                    }

                    var result = await client.ReadContentAsync<ApiLogonUserResult>(response, cancellationToken).ConfigureAwait(false);
                    return result;
                }
            }

            /// <summary>
            ///     Validates the specified user and returns the user's group membership and basic user information.
            /// </summary>
            /// <param name="provider">The identity provider to use.</param>
            /// <param name="forest">The name or identifier of the Active Directory forest that contains the user account.</param>
            /// <param name="domain">The name or identifier of the Active Directory domain that contains the user account.</param>
            /// <param name="user">The Active Directory user account name to validate.</param>
            /// <param name="key">The key that identifies the cached Active Directory user password.</param>
            /// <returns>A populated <see cref="ApiLogonUserResult"/> instance.</returns>
            public async Task<ApiLogonUserResult> ForestDomainLogonUser(IdentityProvider provider, string forest, string domain, string user, string key)
            {
                // This is a convenience overload with no cancellation. It forwards to the overload
                // that takes a token, which holds all the checks.
                var result = await ForestDomainLogonUser(provider, forest, domain, user, key, CancellationToken.None);
                return result;
            }

            /// <summary>
            ///     Validates the specified user and returns the user's group membership and basic user information.
            /// </summary>
            /// <param name="provider">The identity provider to use.</param>
            /// <param name="forest">The name or identifier of the Active Directory forest that contains the user account.</param>
            /// <param name="domain">The name or identifier of the Active Directory domain that contains the user account.</param>
            /// <param name="user">The Active Directory user account name to validate.</param>
            /// <param name="key">The key that identifies the cached Active Directory user password.</param>
            /// <param name="cancellationToken">The cancellation token to use.</param>
            /// <returns>A populated <see cref="ApiLogonUserResult"/> instance.</returns>
            public async Task<ApiLogonUserResult> ForestDomainLogonUser(IdentityProvider provider, string forest, string domain, string user, string key, CancellationToken cancellationToken)
            {
                ThrowIfNullOrEmpty(forest, nameof(forest));
                // Domain is checked along with the other path segments. An empty domain would give
                // "domains//users" and address a different route than intended.
                ThrowIfNullOrEmpty(domain, nameof(domain));
                ThrowIfNullOrEmpty(user, nameof(user));
                ThrowIfNullOrEmpty(key, nameof(key));

                // Generate the uniform resource identifier.
                var requestUri = UriHelper.BuildUri(
                    $"{customerId}/forests/{forest}/domains/{domain}/users/{user}/logonuser/",
                    Pairing.Of("provider", provider.ToString().ToUpper()),
                    Pairing.Of("key", key)
                );

                // Send the ForestDomainLogonUser GET request.
                using (var response = await client.RawGetAsync(cancellationToken, requestUri).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        var reason = response.ReasonPhrase;
                        var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        throw new IdentityException(reason, content, response.StatusCode);
                    }

                    var result = await client.ReadContentAsync<ApiLogonUserResult>(response, cancellationToken).ConfigureAwait(false);
                    return result;
                }
            }
        }
    }
}
