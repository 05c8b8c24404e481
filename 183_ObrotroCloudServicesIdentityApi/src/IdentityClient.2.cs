/*
 * Wraps the identity service's forest, domain, container and site endpoints as async HTTP calls on
 * the partial IdentityClient. Each full method checks its required arguments and builds a relative
 * URI from a formatted path plus query pairs with UriHelper.BuildUri. It sends that URI through
 * the base ServiceClient's RawGetAsync, RawPostJsonAsync or RawDeleteAsync. A failed response
 * becomes an IdentityException; a successful body is deserialized with ReadContentAsync. The
 * shorter overloads supply the client's own Admin and Key and delegate to the full ones, so
 * validation and request building live in one place.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.Identity.Api
{
    public sealed partial class IdentityClient : ServiceClient, IIdentityClient
    {
        /// <see cref="IIdentityClient.GetForestDomainContainers" />
        public async Task<ApiGetForestDomainContainersResult> GetForestDomainContainers(RequestQueryOptions queryOptions, string forest, string domain, string admin, string key, IdentityProvider provider, CancellationToken? cancellationToken = null)
        {
            // Only forest and domain are checked; admin, key and the query options may be null and
            // are handed to the URI builder as they are.
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");

            // A missing options object is replaced by a default one, so the filter and paging
            // reads below never dereference null.
            var queryOps = queryOptions ?? new RequestQueryOptions();
            // The path is formatted here rather than through GetBasePathForForestController, so
            // this call has no server or resource-location routing. With forest "corp" and domain
            // "eu" the path is forests/corp/domains/eu/containers/. The provider enum is sent as
            // its member name in upper case.
            string uri = UriHelper.BuildUri(
                  String.Format("forests/{0}/domains/{1}/containers/", forest, domain),
                  Pairing.Of("provider", provider.ToString().ToUpper()),
                  Pairing.Of("admin", admin),
                  Pairing.Of("key", key),
                  Pairing.Of("filter", queryOps.Filter),
                  Pairing.Of("skip", queryOps.Skip.ToString()),
                  Pairing.Of("take", queryOps.Take.ToString()),
                  Pairing.Of("recursive", queryOps.Recursive.ToString()),
                  Pairing.Of("container", queryOps.Container)
            );

            // A null token becomes CancellationToken.None. The using block disposes the response
            // only after its content has been read, so any read of the body must stay inside it.
            using (var response = await RawGetAsync((cancellationToken ?? CancellationToken.None), uri).ConfigureAwait(false))
            {
                // Any non-success status becomes an exception, and the body is then not
                // deserialized as the result type.
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    // The raw body text becomes the exception message, so the service's error
                    // detail reaches the caller along with the reason phrase and status code. This
                    // read is not given the cancellation token.
                    var message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new IdentityException(reason, message, response.StatusCode);
                }

                // On success the body is deserialized as the typed result, using the same token
                // that governed the request.
                return await ReadContentAsync<ApiGetForestDomainContainersResult>(response, (cancellationToken ?? CancellationToken.None)).ConfigureAwait(false);
            }
        }

        /// <see cref="IIdentityClient.GetForestDomainContainer" />
        public async Task<ApiGetContainersResult> GetForestDomainContainer(string forest, string domain, string id, IdentityProvider provider, string filter = null, CancellationToken? cancellationToken = null, string server = null, string resourceLocationId = null)
        {
            // Delegates to the full overload with the client's stored Admin and Key as
            // credentials, so validation and request building stay in one place.
            return await GetForestDomainContainer(forest, domain, Admin, Key, id, provider, cancellationToken, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.GetForestDomainContainer" />
        public async Task<ApiGetContainersResult> GetForestDomainContainer(string forest, string domain, string admin, string key, string id, IdentityProvider provider, CancellationToken? cancellationToken = null, string server = null, string resourceLocationId = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            // id is also required, because it is formatted into the path as its own segment.
            ThrowIfNullOrEmpty(id, "id");

            // The path prefix comes from GetBasePathForForestController, which also receives the
            // optional server and resourceLocationId. The create and delete methods use the same
            // helper, so get, create and delete all build a container's path the same way.
            string basePath = GetBasePathForForestController( forest, domain , server , resourceLocationId );
            // Only provider and credentials travel as query parameters; no filter or paging
            // applies to a single container.
            string uri = UriHelper.BuildUri(
                  String.Format("{0}/containers/{1}/", basePath, id),
                  Pairing.Of("provider", provider.ToString().ToUpper()),
                  Pairing.Of("admin", admin),
                  Pairing.Of("key", key)
            );

            using (var response = await RawGetAsync((cancellationToken ?? CancellationToken.None), uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new IdentityException(reason, message, response.StatusCode);
                }

                return await ReadContentAsync<ApiGetContainersResult>(response, (cancellationToken ?? CancellationToken.None)).ConfigureAwait(false);
            }
        }

        /// <see cref="IIdentityClient.GetForestContainer" />
        public async Task<ApiGetContainersResult> GetForestContainer(string forest, string nameOrId, string admin, string key, IdentityProvider provider, CancellationToken? cancellationToken = null)
        {
            // The token is resolved once and reused for both the request and the deserialization.
            var token = cancellationToken ?? CancellationToken.None;
            // A forest-level lookup with no domain segment. nameOrId is placed in the path as
            // given, so this one route serves either a name or an id.
            var uri = UriHelper.BuildUri(
                String.Format("forests/{0}/containers/{1}/", forest, nameOrId),
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key)
            );

            using (var response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new IdentityException(reason, message, response.StatusCode);
                }

                return await ReadContentAsync<ApiGetContainersResult>(response, token).ConfigureAwait(false);
            }
        }

        /// <see cref="IIdentityClient.GetForestContainers" />
        public async Task<IEnumerable<ApiGetContainersResult>> GetForestContainers(string nameOrId, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
        {
            var queryOps = queryOptions ?? new RequestQueryOptions();
            var token = cancellationToken ?? CancellationToken.None;
            // Sends the same query pairs as GetForestDomainContainers, but on the forest-wide path
            // forests/{nameOrId}/containers, which has no trailing slash.
            var uri = UriHelper.BuildUri(
                String.Format("forests/{0}/containers", nameOrId),
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key),
                Pairing.Of("filter", queryOps.Filter),
                Pairing.Of("skip", queryOps.Skip.ToString()),
                Pairing.Of("take", queryOps.Take.ToString()),
                Pairing.Of("recursive", queryOps.Recursive.ToString()),
                Pairing.Of("container", queryOps.Container)
            );

            using (var response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new IdentityException(reason, message, response.StatusCode);
                }

                // The body is read as a list and returned through the IEnumerable result type, so
                // callers receive the deserialized IList instance.
                return await ReadContentAsync<IList<ApiGetContainersResult>>(response, token).ConfigureAwait(false);
            }
        }

        /// <see cref="IIdentityClient.ForestCreateDomainContainer" />
        public Task<ApiCreateContainerResult> ForestCreateDomainContainer(IdentityProvider provider, string forest, string domain, string parentContainer, string containerName, string server = null, bool isDemoContainer = false, string resourceLocationId = null)
        {
            // A non-async pass-through that returns the inner task directly. It supplies Admin and
            // Key and uses CancellationToken.None, so this form cannot be cancelled.
            return ForestCreateDomainContainer(provider, forest, domain, parentContainer, containerName, Admin, Key, CancellationToken.None, server, isDemoContainer, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestCreateDomainContainer" />
        public async Task<ApiCreateContainerResult> ForestCreateDomainContainer(IdentityProvider provider, string forest, string domain, string parentContainer, string containerName, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, bool isDemoContainer = false, string resourceLocationId = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            // parentContainer is not checked and is carried in the request body as given.
            ThrowIfNullOrEmpty(containerName, "containerName");

            string basePath = GetBasePathForForestController(forest, domain, server, resourceLocationId);
            // Unlike the get and delete calls, this URI has no query string. Provider and
            // credentials go in the JSON body instead.
            string uri = UriHelper.BuildUri(
                  String.Format("{0}/containers", basePath));

            // POST body. Provider uses the same upper-cased enum name that the other calls send as
            // a query parameter.
            var ent = new ApiCreateDomainContainerRequest()
            {
                ParentContainer = parentContainer,
                IsDemoContainer = isDemoContainer,
                Admin = adminUser, 
                AdminPasswordKey = adminPasswordKey, 
                Name = containerName, 
                Provider = provider.ToString().ToUpper()
            };

            // Sends ent serialized as JSON. Here the token is a required parameter and is used as
            // given, with no null fallback.
            using (var response = await RawPostJsonAsync(cancellationToken, uri, ent).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new IdentityException(reason, message, response.StatusCode);
                }

                return await ReadContentAsync<ApiCreateContainerResult>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <see cref="IIdentityClient.ForestDeleteDomainContainer" />
        public async Task<ApiGenericResult> ForestDeleteDomainContainer(IdentityProvider provider, string forest, string domain, string container, string server = null, string resourceLocationId = null)
        {
            // Delegates with the client's Admin and Key and CancellationToken.None, so this form
            // cannot be cancelled.
            return await ForestDeleteDomainContainer(provider, forest, domain, container, Admin, Key, CancellationToken.None, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestDeleteDomainContainer" />
        public async Task<ApiGenericResult> ForestDeleteDomainContainer(IdentityProvider provider, string forest, string domain, string container, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(container, "container");

            string basePath = GetBasePathForForestController(forest, domain, server, resourceLocationId);
            // A DELETE has no body, so provider and credentials go in the query string. The path
            // is built from the same base path as create and get.
            string uri = UriHelper.BuildUri(
                  String.Format("{0}/containers/{1}/", basePath, container),
                  Pairing.Of("provider", provider.ToString().ToUpper()),
                  Pairing.Of("admin", adminUser),
                  Pairing.Of("key", adminPasswordKey)
            );

            using (var response = await RawDeleteAsync(cancellationToken, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new IdentityException(reason, message, response.StatusCode);
                }

                // On success the body is read as a generic result rather than a container type.
                return await ReadContentAsync<ApiGenericResult>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <see cref="IIdentityClient.GetForestSites" />
        public async Task<ApiGetSitesResult> GetForestSites(string forest, IdentityProvider provider, string admin = null, string key = null, string filter = null, int? skip = null, int? take = null, CancellationToken? cancellationToken = null)
        {
            // Only forest is required. admin and key default to null here, whereas the container
            // calls take them as parameters without defaults.
            ThrowIfNullOrEmpty(forest, "forest");

            var token = cancellationToken ?? CancellationToken.None;
            // skip and take are nullable. An unset value is passed as null instead of being
            // converted to text, so skip 20 with take unset hands the builder "20" for skip and
            // null for take.
            string uri = UriHelper.BuildUri(
                String.Format("forests/{0}/sites/", forest),
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key),
                Pairing.Of("filter", filter),
                Pairing.Of("skip", skip == null ? null : skip.ToString()),
                Pairing.Of("take", take == null ? null : take.ToString()));

            // The same success check and error mapping as the other calls apply; only the result
            // type differs.
            using (HttpResponseMessage response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new IdentityException(reason, message, response.StatusCode);
                }

                return await ReadContentAsync<ApiGetSitesResult>(response, token).ConfigureAwait(false);
            }
        }

        /// <see cref="IIdentityClient.GetForestSite" />
        public async Task<ApiGetSiteResult> GetForestSite(string forest, string nameOrId, IdentityProvider provider, string admin = null, string key = null, CancellationToken? cancellationToken = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            // Both values are required because they form the path
            // forests/{forest}/sites/{nameOrId}, which has no trailing slash.
            ThrowIfNullOrEmpty(nameOrId, "nameOrId");

            var token = cancellationToken ?? CancellationToken.None;
            // Only provider and credentials are sent; no filter or paging applies to a single
            // site.
            string uri = UriHelper.BuildUri(
                String.Format("forests/{0}/sites/{1}", forest, nameOrId),
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key));

            using (var response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new IdentityException(reason, message, response.StatusCode);
                }

                return await ReadContentAsync<ApiGetSiteResult>(response, token).ConfigureAwait(false);
            }
        }

        /// <see cref="IIdentityClient.GetForestDomainSites" />
        public async Task<ApiGetSitesResult> GetForestDomainSites(string forest, string domain, IdentityProvider provider, string admin = null, string key = null, string filter = null, int? skip = null, int? take = null, CancellationToken? cancellationToken = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");

            var token = cancellationToken ?? CancellationToken.None;
            // Domain-scoped form of GetForestSites, with the same optional filter and paging pairs
            // and the domain added to the path, e.g. forests/corp/domains/eu/sites/.
            string uri = UriHelper.BuildUri(
                String.Format("forests/{0}/domains/{1}/sites/", forest, domain),
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key),
                Pairing.Of("filter", filter),
                Pairing.Of("skip", skip == null ? null : skip.ToString()),
                Pairing.Of("take", take == null ? null : take.ToString()));

            using (var response = await RawGetAsync(token, uri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    throw new IdentityException(reason, message, response.StatusCode);
                }

                // Returns the same result type as the forest-wide site listing, so callers can
                // handle both results alike.
                return await ReadContentAsync<ApiGetSitesResult>(response, token).ConfigureAwait(false);
            }
        }
    }
}
