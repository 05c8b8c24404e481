#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Client class for calling Identity
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
        Justification = "False positive.  IDisposable is inherited via ServiceClient.")]
    public sealed partial class IdentityClient : ServiceClient, IIdentityClient
    {
        /// <summary>
        /// Initializes a new instance of the IdentityClient class.
        /// </summary>
        /// <param name="serviceUri">Uri of service</param>
        /// <param name="handler">HttpMessageHandler handler (optional).</param>
        /// <param name="disposeHandler">True if responsible for disposing the 
        /// handler provided, false otherwise. (optional)</param>
        public IdentityClient(Uri serviceUri, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, handler, disposeHandler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdentityClient class.
        /// </summary>
        /// <param name="serviceUri">Uri of service</param>
        /// <param name="parameters">Holder for the authentication parameters</param>
        /// <param name="handler">HttpMessageHandler handler (optional).</param>
        /// <param name="disposeHandler">True if responsible for disposing the 
        /// handler provided, false otherwise. (optional)</param>
        public IdentityClient(Uri serviceUri, ServiceKeyParameters parameters, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, parameters, handler, disposeHandler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdentityClient class.
        /// </summary>
        /// <param name="serviceUri">Uri of service</param>
        /// <param name="settings">Request settings to attach to each service request</param>
        /// <param name="handler">HttpMessageHandler handler (optional).</param>
        /// <param name="disposeHandler">True if responsible for disposing the 
        /// handler provided, false otherwise. (optional)</param>
        public IdentityClient(Uri serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, settings, handler, disposeHandler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdentityClient class.
        /// </summary>
        /// <param name="serviceUri">Uri of service</param>
        /// <param name="handler">HttpMessageHandler handler (optional).</param>
        /// <param name="disposeHandler">True if responsible for disposing the 
        /// handler provided, false otherwise. (optional)</param>
        public IdentityClient(string serviceUri, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, handler, disposeHandler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdentityClient class.
        /// </summary>
        /// <param name="serviceUri">Uri of service</param>
        /// <param name="parameters">Holder for the authentication parameters</param>
        /// <param name="handler">HttpMessageHandler handler (optional).</param>
        /// <param name="disposeHandler">True if responsible for disposing the 
        /// handler provided, false otherwise. (optional)</param>
        public IdentityClient(string serviceUri, ServiceKeyParameters parameters, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, parameters, handler, disposeHandler)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IdentityClient class.
        /// </summary>
        /// <param name="serviceUri">Uri of service</param>
        /// <param name="settings">Request settings to attach to each service request</param>
        /// <param name="handler">HttpMessageHandler handler (optional).</param>
        /// <param name="disposeHandler">True if responsible for disposing the 
        /// handler provided, false otherwise. (optional)</param>
        public IdentityClient(string serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, settings, handler, disposeHandler)
        {
        }

#region Extended methods

        /// <summary>
        /// Gets the admin name for extended methods
        /// </summary>
        public string Admin { get; private set; }

        /// <summary>
        /// Gets the key name for extended methods
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Sets the admin and key
        /// </summary>
        /// <param name="admin">The user name</param>
        /// <param name="key">The password</param>
        public void SetCredentials(string admin, string key)
        {
            ThrowIfNullOrEmpty(admin, "admin");
            ThrowIfNullOrEmpty(key, "key");

            Admin = admin;
            Key = key;
        }

        /// <summary>
        /// Clear stored credentials
        /// </summary>
        public void ClearCredentials()
        {
            Admin = null;
            Key = null;
        }

#endregion

        /// <summary>
        /// Extended method: Gets the forest configured by admin
        /// </summary>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>He forest configured by admin</returns>
        public async Task<ApiGetForestsResult> GetForests(CancellationToken? cancellationToken = null)
        {
            // Create HTTP transport objects
            var token = cancellationToken ?? CancellationToken.None;
            var url = UriHelper.BuildUri("forests");

            using (var reqMessage = await this.RawGetAsync(token, url).ConfigureAwait(false))
            {
                if (!reqMessage.IsSuccessStatusCode)
                {
                    string statusReason = reqMessage.ReasonPhrase;
                    string rawResponse = await reqMessage.Content.ReadAsStringAsync()
                                                         .ConfigureAwait(false);

                    throw new IdentityException(statusReason, rawResponse, reqMessage.StatusCode, innerExc: null);
                }

                var rawResult = await ReadContentAsync<ApiGetForestsResult>(reqMessage, token)
                .ConfigureAwait(false);

                return rawResult;
            }
        }

        /// <summary>
        /// Extended method: Gets the forest configured by admin
        /// </summary>
        /// <param name="forestId">The forest Id</param>
        /// <param name="provider">The identity provider</param>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>He forest configured by admin</returns>
        public async Task<ApiGetForestResult> GetForest(string forestId, IdentityProvider provider, CancellationToken? cancellationToken = null)
        {
            ThrowIfNullOrEmpty(forestId, "forestId");

            // Create HTTP transport objects
            var token = cancellationToken ?? CancellationToken.None;
            var url = UriHelper.BuildUri(string.Format("forests/{0}/", forestId), Pairing.Of("provider", provider.ToString().ToUpper()));

            using (var reqMessage = await this.RawGetAsync(token, url).ConfigureAwait(false))
            {
                if (!reqMessage.IsSuccessStatusCode)
                {
                    string statusReason = reqMessage.ReasonPhrase;
                    string rawResponse = await reqMessage.Content.ReadAsStringAsync()
                                                         .ConfigureAwait(false);

                    throw new IdentityException(statusReason, rawResponse, reqMessage.StatusCode, innerExc: null);
                }

                var rawResult = await ReadContentAsync<ApiGetForestResult>(reqMessage, token)
                .ConfigureAwait(false);

                return rawResult;
            }
        }

        /// <summary>
        /// Extended method: Gets the forests that match agent operator tags in query filter
        /// </summary>
        /// <param name="filter">Filter object containing agent operator tags and query options for paging thru the resultset</param>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>List of forests that have at least one connected agent matching the agent operator tag filter</returns>
        public async Task<ApiGetAllForestAgentsResult> GetForestAgents(ApiGetForestAgentsFilter filter,
                                                                CancellationToken? cancellationToken = null)
        {
            ThrowIfNull(filter, "filter");

            // Create HTTP transport objects
            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri("forests/agents", Pairing.Of("continuationToken", filter.ContinuationToken ?? String.Empty),
                                          Pairing.Of("take", filter.Take.ToString() ?? String.Empty),
                                          Pairing.Of("createdDate", filter.CreatedDate ?? String.Empty));
            
            using (var reqMessage = await RawGetAsync(token, uri)
                                        .ConfigureAwait(false))
            {
                if (!reqMessage.IsSuccessStatusCode)
                {
                    string statusReason = reqMessage.ReasonPhrase;
                    string rawResponse = await reqMessage.Content.ReadAsStringAsync()
                                                         .ConfigureAwait(false);
                    
                    throw new IdentityException(statusReason, rawResponse, reqMessage.StatusCode, innerExc: null);
                }

                var rawResult = await ReadContentAsync<ApiGetAllForestAgentsResult>(reqMessage, token)
                                    .ConfigureAwait(false);
                
                return rawResult;
            }
        }

        /// <summary>
        /// Extended method: Gets the list of domains
        /// </summary>
        /// <param name="forest">The forest to search under</param>
        /// <param name="parentDomain">The parent domain to search under</param>
        /// <param name="admin">The name of admin user</param>
        /// <param name="key">The password of the admin</param>
        /// <param name="provider">The identity provider</param>
        /// <param name="queryOptions">Query options</param>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>A list of domains</returns>
        public async Task<IEnumerable<ApiGetDomainsResult>> GetForestDomains(string forest, string admin, string key, IdentityProvider provider, string parentDomain = null,
                                                                            RequestQueryOptions queryOptions = null, 
                                                                            CancellationToken? cancellationToken = null)
        {
            var options = queryOptions ?? new RequestQueryOptions();
            ThrowIfNullOrEmpty(forest, "forest");

            // Create HTTP transport objects
            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri(string.Format("forests/{0}/domains", forest),
                Pairing.Of("provider",        provider.ToString().ToUpper()),
                Pairing.Of("parentDomain",    parentDomain),
                Pairing.Of("admin",           admin),
                Pairing.Of("key",             key),
                Pairing.Of("filter",          options.Filter),
                Pairing.Of("skip",            options.Skip.ToString()),
                Pairing.Of("take",            options.Take.ToString()),
                Pairing.Of("recursive",       options.Recursive.ToString())
                );

            using (var reqMessage = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!reqMessage.IsSuccessStatusCode)
                {
                    string statusReason = reqMessage.ReasonPhrase;
                    string rawResponse = await reqMessage.Content.ReadAsStringAsync()
                                                         .ConfigureAwait(false);

                    throw new IdentityException(statusReason, rawResponse, reqMessage.StatusCode, innerExc: null);
                }

                var rawResult = await ReadContentAsync<IEnumerable<ApiGetDomainsResult>>(reqMessage, token)
                                    .ConfigureAwait(false);

                return rawResult;
            }
        }

        /// <summary>
        /// Extended method: Gets the domain detail
        /// </summary>
        /// <param name="forest">The forest to search under</param>
        /// <param name="nameOrId">The name or id of the domain</param>
        /// <param name="admin">The name of admin user</param>
        /// <param name="key">The password of the admin</param>
        /// <param name="provider">The identity provider</param>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>The domain</returns>
        public async Task<ApiGetDomainsResult> GetForestDomain(string forest, string nameOrId, string admin, string key, IdentityProvider provider, CancellationToken? cancellationToken = null)
        {
            // Create HTTP transport objects
            var token = cancellationToken ?? CancellationToken.None;
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(nameOrId, "nameOrId");
            var uri = UriHelper.BuildUri(string.Format("forests/{0}/domains/{1}/", forest, nameOrId),
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key)
                );

            using (var reqMessage = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!reqMessage.IsSuccessStatusCode)
                {
                    string statusReason = reqMessage.ReasonPhrase;
                    string rawResponse = await reqMessage.Content.ReadAsStringAsync()
                                                         .ConfigureAwait(false);

                    throw new IdentityException(statusReason, rawResponse, reqMessage.StatusCode, innerExc: null);
                }

                var rawResult = await ReadContentAsync<ApiGetDomainsResult>(reqMessage, token)
                                    .ConfigureAwait(false);

                return rawResult;
            }
        }

        /// <summary>
        /// Gets a configured domain server used by Control to make calls to active directory
        /// </summary>
        /// <param name="forest">The forest to search under</param>
        /// <param name="domain">The domain</param>
        /// <param name="provider">The identity provider</param>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>The preferred server</returns>
        public async Task<ApiGetServerDetailResult> GetPreferredForestDomainServer(string forest, string domain, IdentityProvider provider, CancellationToken? cancellationToken = null)
        {
            return await GetPreferredForestDomainServer(forest, domain, Admin, Key, provider, cancellationToken);
        }

        /// <summary>
        /// Gets a configured domain server used by Control to make calls to active directory
        /// </summary>
        /// <param name="forest">The forest to search under</param>
        /// <param name="domain">The domain</param>
        /// <param name="admin">The admin</param>
        /// <param name="key">The password</param>
        /// <param name="provider">The identity provider</param>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>The preferred server</returns>
        public async Task<ApiGetServerDetailResult> GetPreferredForestDomainServer(string forest, string domain, string admin, string key, IdentityProvider provider, CancellationToken? cancellationToken = null)
        {
            // Create HTTP transport objects
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");

            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri(string.Format("forests/{0}/domains/{1}/PreferredServer", forest, domain),
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key)
                );

            using (var reqMessage = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!reqMessage.IsSuccessStatusCode)
                {
                    string statusReason = reqMessage.ReasonPhrase;
                    string rawResponse = await reqMessage.Content.ReadAsStringAsync()
                                                         .ConfigureAwait(false);

                    throw new IdentityException(statusReason, rawResponse, reqMessage.StatusCode, innerExc: null);
                }

                var rawResult = await ReadContentAsync<ApiGetServerDetailResult>(reqMessage, token)
                                    .ConfigureAwait(false);

                return rawResult;
            }
        }

        /// <summary>
        /// Gets the discovered domain servers details
        /// </summary>
        /// <param name="forest">The forest to search under</param>
        /// <param name="domain">The domain</param>
        /// <param name="provider">The identity provider</param>
        /// <param name="queryOptions">The query options</param>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>The domain servers details</returns>
        public async Task<ApiGetForestDomainServersDetailResult> GetForestDomainServers(string forest, string domain, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
        {
            return await GetForestDomainServers(forest, domain, Admin, Key, provider, queryOptions, cancellationToken);
        }

        /// <summary>
        /// Gets the discovered domain servers details
        /// </summary>
        /// <param name="forest">The forest to search under</param>
        /// <param name="domain">The domain</param>
        /// <param name="admin">The admin user name</param>
        /// <param name="key">The admin password</param>
        /// <param name="provider">The identity provider</param>
        /// <param name="queryOptions">The query options</param>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>The domain servers details</returns>
        public async Task<ApiGetForestDomainServersDetailResult> GetForestDomainServers(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
        {
            // Create HTTP transport objects
            var options = queryOptions ?? new RequestQueryOptions();
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");

            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri(string.Format("forests/{0}/domains/{1}/Servers2", forest, domain),
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key),
                Pairing.Of("filter", options.Filter),
                Pairing.Of("skip", options.Skip.ToString()),
                Pairing.Of("take", options.Take.ToString()),
                Pairing.Of("recursive", options.Recursive.ToString()),
                Pairing.Of("container", options.Container),
                Pairing.Of("searchtype", options.SearchType.ToString().ToUpper())
                );

            using (var reqMessage = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!reqMessage.IsSuccessStatusCode)
                {
                    string statusReason = reqMessage.ReasonPhrase;
                    string rawResponse = await reqMessage.Content.ReadAsStringAsync()
                                                         .ConfigureAwait(false);

                    throw new IdentityException(statusReason, rawResponse, reqMessage.StatusCode, innerExc: null);
                }

                var rawResult = await ReadContentAsync<ApiGetForestDomainServersDetailResult>(reqMessage, token)
                                    .ConfigureAwait(false);

                return rawResult;
            }
        }

        /// <summary>
        /// Gets the discovered domain servers ip addresses
        /// </summary>
        /// <param name="forest">The forest to search under</param>
        /// <param name="domain">The domain</param>
        /// <param name="provider">The identity provider</param>
        /// <param name="queryOptions">The query options</param>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>The domain servers</returns>
        public async Task<ApiGetForestDomainServersResult> GetForestDomainServersV2(string forest, string domain, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
        {
            return await GetForestDomainServersV2(forest, domain, Admin, Key, provider, queryOptions, cancellationToken);
        }

        /// <summary>
        /// Gets the discovered domain servers ip addresses
        /// </summary>
        /// <param name="forest">The forest to search under</param>
        /// <param name="domain">The domain</param>
        /// <param name="admin">The admin user name</param>
        /// <param name="key">The admin password</param>
        /// <param name="provider">The identity provider</param>
        /// <param name="queryOptions">The query options</param>
        /// <param name="cancellationToken">Cancellation token (optional)</param>
        /// <returns>The domain servers</returns>
        public async Task<ApiGetForestDomainServersResult> GetForestDomainServersV2(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
        {
            // Create HTTP transport objects
            var options = queryOptions ?? new RequestQueryOptions();
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");

            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri(string.Format("forests/{0}/domains/{1}/Servers", forest, domain),
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key),
                Pairing.Of("filter", options.Filter),
                Pairing.Of("skip", options.Skip.ToString()),
                Pairing.Of("take", options.Take.ToString()),
                Pairing.Of("recursive", options.Recursive.ToString()),
                Pairing.Of("container", options.Container),
                Pairing.Of("searchtype", options.SearchType.ToString().ToUpper())
                );

            using (var reqMessage = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!reqMessage.IsSuccessStatusCode)
                {
                    string statusReason = reqMessage.ReasonPhrase;
                    string rawResponse = await reqMessage.Content.ReadAsStringAsync()
                                                         .ConfigureAwait(false);

                    throw new IdentityException(statusReason, rawResponse, reqMessage.StatusCode, innerExc: null);
                }

                var rawResult = await ReadContentAsync<ApiGetForestDomainServersResult>(reqMessage, token)
                                    .ConfigureAwait(false);

                return rawResult;
            }
        }
    }
}
