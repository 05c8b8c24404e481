using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// This control plane client exposes methods to allow for communication with service runtimes.
    /// </summary>
    public sealed partial class IdentityClient : ServiceClient, IIdentityClient
    {
        /// <summary>
        /// Gets the site for the specified forest and domain.
        /// </summary>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="nameOrId">the name or id of the site</param>
        /// <param name="provider">The provider to use</param>
        /// <param name="admin">The optional admin user for the site collection.</param>
        /// <param name="key">The *optional* key of the admin user or the *required* key of the site collection.</param>
        /// <param name="cancellationToken">Request cancellation token</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiGetSiteResult> GetForestDomainSite(string forest, string domain, string nameOrId, IdentityProvider provider, string admin = null, string key = null, CancellationToken? cancellationToken = null)
        {
            // Validation runs before any request is built, so an empty forest, domain or nameOrId
            // fails locally instead of producing a URI with an empty path segment such as
            // "forests//domains".
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(nameOrId, "nameOrId");
            // A missing token is replaced with CancellationToken.None, which means the request
            // cannot be cancelled. Every other method takes a non-nullable token instead.
            var token = cancellationToken ?? CancellationToken.None;
            // The provider enum is sent by name in upper case, so a value named Ldap becomes
            // "LDAP". Renaming an IdentityProvider member therefore changes what goes over the
            // wire. Admin and key are optional here, unlike on the authenticate and logon calls,
            // and are passed to BuildUri even when null.
            var relativeUri = UriHelper.BuildUri(string.Format("forests/{0}/domains/{1}/sites/{2}", forest, domain, nameOrId), Pairing.Of("provider", provider.ToString().ToUpper()), Pairing.Of("admin", admin), Pairing.Of("key", key));

            using (var response = await RawGetAsync(token, relativeUri).ConfigureAwait(false))
            {
                // Any status outside the 2xx range becomes an IdentityException. The reason phrase
                // and raw body text are kept alongside the status code so callers can inspect the
                // server's message, and the body is not parsed in that case.
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    // The error body is read before the response is disposed by the using block.
                    // Reading it after the block ends would fail.
                    var reasonMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, reasonMessage, response.StatusCode);
                }
                // The result is deserialized only after a success status, so a null or unexpected
                // success body is handled entirely by ReadContentAsync.
                return await this.ReadContentAsync<ApiGetSiteResult>(response, token).ConfigureAwait(false);
            }        
        }

        /// <summary>
        /// Authenticate a user in the scope of a specific domain
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="user">The name of the user</param>
        /// <param name="key">The key for the user</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiAuthenticateUserResult> ForestDomainAuthenticateUser(IdentityProvider provider, string forest, string domain, string user, string key)
        {
            // This overload uses CancellationToken.None, so the call runs until the HTTP client
            // itself completes or times out.
            return await ForestDomainAuthenticateUser(provider, forest, domain, user, key, CancellationToken.None);
        }

        /// <summary>
        /// Authenticate a user in the scope of a specific domain
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="user">The name of the user</param>
        /// <param name="key">The key for the user</param>
        /// <param name="cancellationToken">Request cancellation token</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiAuthenticateUserResult> ForestDomainAuthenticateUser(IdentityProvider provider, string forest, string domain, string user, string key, CancellationToken cancellationToken)
        {
            // All four values are required here, and an empty key is rejected before any request
            // is made.
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(user, "user");
            ThrowIfNullOrEmpty(key, "key");
            // Unlike the change and reset calls, the user's key is sent as a query parameter of a
            // GET request. The trailing slash after "authenticate" is part of the route and is
            // kept as written.
            var relativeUri = UriHelper.BuildUri(string.Format("forests/{0}/domains/{1}/users/{2}/authenticate/", forest, domain, user), Pairing.Of("provider", provider.ToString().ToUpper()), Pairing.Of("key", key));

            using (var response = await RawGetAsync(cancellationToken, relativeUri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var reasonMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, reasonMessage, response.StatusCode);
                }
                return await this.ReadContentAsync<ApiAuthenticateUserResult>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Authenticate a user in the scope of a specific forest
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="user">The name of the user</param>
        /// <param name="key">The key for the user</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiAuthenticateUserResult> ForestAuthenticate(IdentityProvider provider, string forest, string user, string key)
        {
            // The overload without a token delegates with CancellationToken.None, so validation
            // happens only in the full overload.
            return await ForestAuthenticate(provider, forest, user, key, CancellationToken.None);
        }

        /// <summary>
        /// Authenticate a user in the scope of a specific forest
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="user">The name of the user</param>
        /// <param name="key">The key for the user</param>
        /// <param name="cancellationToken">Request cancellation token</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiAuthenticateUserResult> ForestAuthenticate(IdentityProvider provider, string forest, string user, string key, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(user, "user");
            ThrowIfNullOrEmpty(key, "key");
            // The forest-level route leaves out the domains segment, so the server resolves the
            // user across the whole forest rather than in a single domain.
            var relativeUri = UriHelper.BuildUri(string.Format("forests/{0}/users/{1}/authenticate/", forest, user), Pairing.Of("provider", provider.ToString().ToUpper()), Pairing.Of("key", key));

            using (var response = await RawGetAsync(cancellationToken, relativeUri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var reasonMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, reasonMessage, response.StatusCode);
                }
                return await this.ReadContentAsync<ApiAuthenticateUserResult>(response, cancellationToken).ConfigureAwait(false);
            }           
        }

        /// <summary>
        /// Logon user in the scope of a specific domain
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="user">The name of the user</param>
        /// <param name="key">The key for the user</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiLogonUserResult> ForestDomainLogonUser(IdentityProvider provider, string forest, string domain, string user, string key)
        {
            return await ForestDomainLogonUser(provider, forest, domain, user, key, CancellationToken.None);
        }

        /// <summary>
        /// Logon user in the scope of a specific domain
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="user">The name of the user</param>
        /// <param name="key">The key for the user</param>
        /// <param name="cancellationToken">Request cancellation token</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiLogonUserResult> ForestDomainLogonUser(IdentityProvider provider, string forest, string domain, string user, string key, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(user, "user");
            ThrowIfNullOrEmpty(key, "key");
            // This method uses the same validation and query shape as
            // ForestDomainAuthenticateUser; only the "logonuser" segment and the result type
            // differ.
            var relativeUri = UriHelper.BuildUri(string.Format("forests/{0}/domains/{1}/users/{2}/logonuser/", forest, domain, user), Pairing.Of("provider", provider.ToString().ToUpper()), Pairing.Of("key", key));

            using (var response = await RawGetAsync(cancellationToken, relativeUri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var reasonMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, reasonMessage, response.StatusCode);
                }
                return await this.ReadContentAsync<ApiLogonUserResult>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Logon user in the scope of a specific forest
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="user">The name of the user</param>
        /// <param name="key">The key for the user</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiLogonUserResult> ForestLogonUser(IdentityProvider provider, string forest, string user, string key)
        {
            return await ForestLogonUser(provider, forest, user, key, CancellationToken.None);
        }

        /// <summary>
        /// Logon user in the scope of a specific forest
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="user">The name of the user</param>
        /// <param name="key">The key for the user</param>
        /// <param name="cancellationToken">Request cancellation token</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiLogonUserResult> ForestLogonUser(IdentityProvider provider, string forest, string user, string key, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(user, "user");
            ThrowIfNullOrEmpty(key, "key");
            // This is the forest-scoped logon route, with no domain segment, and its key is passed
            // in the query string just as it is for authenticate.
            var relativeUri = UriHelper.BuildUri(string.Format("forests/{0}/users/{1}/logonuser/", forest, user), Pairing.Of("provider", provider.ToString().ToUpper()), Pairing.Of("key", key));

            using (var response = await RawGetAsync(cancellationToken, relativeUri).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var reasonMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, reasonMessage, response.StatusCode);
                }
                return await this.ReadContentAsync<ApiLogonUserResult>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Changes a computer's password.
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="account">The name of the computer</param>
        /// <param name="oldKey">The key for the computer</param>
        /// <param name="newKey">The new key for the computer</param>
        /// <param name="server">The optional target server</param>
        /// <param name="admin">The optional name of the admin user to impersonate</param>
        /// <param name="key">The key for impersonating the user</param>
        /// <param name="resourceLocationId">The optional uid of the resource location</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiResetPasswordResult> ForestDomainComputerChangePassword(IdentityProvider provider, string forest, string domain, string account, string oldKey, string newKey, string server = null, string admin = null, string key = null, string resourceLocationId = null)
        {
            // Arguments are forwarded by position, so the order of server, admin, key and
            // resourceLocationId must stay aligned with the overload that takes a token.
            return await ForestDomainComputerChangePassword(provider, forest, domain, account, oldKey, newKey, CancellationToken.None , server  , admin , key, resourceLocationId);
        }

        /// <summary>
        /// Changes a computer's password.
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="account">The name of the computer</param>
        /// <param name="oldKey">The key for the computer</param>
        /// <param name="newKey">The new key for the computer</param>
        /// <param name="cancellationToken">Request cancellation token</param>
        /// <param name="server">The optional target server</param>
        /// <param name="admin">The optional name of the admin user to impersonate</param>
        /// <param name="key">The key for impersonating the user</param>
        /// <param name="resourceLocationId">The optional uid of the resource location</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiResetPasswordResult> ForestDomainComputerChangePassword(IdentityProvider provider, string forest, string domain, string account, string oldKey, string newKey, CancellationToken cancellationToken, string server = null, string admin = null, string key = null, string resourceLocationId = null)
        {
            // Both the old and new keys must be non-empty for a change. The reset call relaxes
            // this for oldKey only.
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(account, "account");
            ThrowIfNullOrEmpty(oldKey, "oldKey");
            ThrowIfNullOrEmpty(newKey, "newKey");

            // The forest, domain, server and resource location are combined into one base path so
            // that the optional target server and resource location select where the request is
            // routed; the path format belongs to GetBasePathForForestController, and null server
            // or resourceLocationId values are passed to it unchanged.
            var base_path = GetBasePathForForestController(forest, domain, server, resourceLocationId);

            var relative_uri = UriHelper.BuildUri(string.Format("{0}/computers/{1}/ChangePassword" , base_path , account),  
                Pairing.Of("provider", provider.ToString().ToUpper()));
            // The keys travel in the JSON body of a POST rather than in the query string as the
            // GET calls do. AdminUser and AdminUserKey are optional, so a caller without an admin
            // account sends them as null.
            var json = new
            {
                OldKey = oldKey,
                NewKey = newKey,
                AdminUser = admin,
                AdminUserKey = key
            };

            // RawPostJsonAsync serializes the anonymous object, so its property names OldKey,
            // NewKey, AdminUser and AdminUserKey form the wire contract and must not be renamed.
            using (var response = await RawPostJsonAsync(cancellationToken, relative_uri, json).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var reasonMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, reasonMessage, response.StatusCode);
                }
                return await this.ReadContentAsync<ApiResetPasswordResult>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Changes the password for the given user.
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="user">The name of the user</param>
        /// <param name="oldKey">The old password</param>
        /// <param name="newKey">The new password</param>
        /// <param name="server">The optional target server</param>
        /// <param name="admin">The optional name of the admin user to impersonate</param>
        /// <param name="key">The key for impersonating the user</param>
        /// <param name="resourceLocationId">The optional uid of the resource location</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiResetPasswordResult> ForestDomainChangePassword(IdentityProvider provider, string forest, string domain, string user, string oldKey, string newKey, string server = null, string admin = null, string key = null, string resourceLocationId = null)
        {
            // The optional arguments are forwarded by position after CancellationToken.None, so
            // reordering parameters in either overload would silently swap server, admin, key or
            // resourceLocationId.
            return await ForestDomainChangePassword(provider, forest, domain, user, oldKey, newKey, CancellationToken.None , server , admin , key , resourceLocationId);
        }

        /// <summary>
        /// Changes the password for the given user.
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="user">The name of the user</param>
        /// <param name="oldKey">The old password</param>
        /// <param name="newKey">The new password</param>
        /// <param name="cancellationToken">Request cancellation token</param>
        /// <param name="server">The optional target server</param>
        /// <param name="admin">The optional name of the admin user to impersonate</param>
        /// <param name="key">The key for impersonating the user</param>
        /// <param name="resourceLocationId">The optional uid of the resource location</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiResetPasswordResult> ForestDomainChangePassword(IdentityProvider provider, string forest, string domain, string user, string oldKey,  string newKey,  CancellationToken cancellationToken , string server = null, string admin = null, string key = null, string resourceLocationId = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(user, "user");
            ThrowIfNullOrEmpty(oldKey, "oldKey");
            ThrowIfNullOrEmpty(newKey, "newKey");

            var base_path = GetBasePathForForestController(forest, domain, server, resourceLocationId);

            var relative_uri = UriHelper.BuildUri(string.Format("{0}/users/{1}/ChangePassword" , base_path , user),  
                Pairing.Of("provider", provider.ToString().ToUpper()));
            // The body has the same shape as the computer change-password body; only the "users"
            // path segment differs, so the server tells users and computers apart by path alone.
            var json = new
            {
                OldKey = oldKey,
                NewKey = newKey,
                AdminUser = admin,
                AdminUserKey = key
            };

            using (var response = await RawPostJsonAsync(cancellationToken, relative_uri , json).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var reasonMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, reasonMessage, response.StatusCode);
                }
                return await this.ReadContentAsync<ApiResetPasswordResult>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Resets a computer's password.
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="account">The name of the computer</param>
        /// <param name="oldKey">The current key for impersonating the user</param>
        /// <param name="newKey">The new password for the computer</param>
        /// <param name="server">The optional target server</param>
        /// <param name="admin">The optional name of the admin user to impersonate</param>
        /// <param name="key">The key for impersonating the user</param>
        /// <param name="resourceLocationId">The optional uid of the resource location</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiResetPasswordResult> ForestDomainComputerResetPassword(IdentityProvider provider, string forest, string domain, string account, string oldKey, string newKey, string server = null, string admin = null, string key = null, string resourceLocationId = null)
        {
            // The optional arguments are forwarded by position after CancellationToken.None, so
            // the parameter order of both overloads must match exactly.
            return await ForestDomainComputerResetPassword(provider, forest, domain, account, oldKey, newKey, CancellationToken.None , server , admin  , key  , resourceLocationId);

        }

        /// <summary>
        /// Resets a computer's password.
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="account">The name of the computer</param>
        /// <param name="oldKey">The current key for impersonating the user</param>
        /// <param name="newKey">The new password for the computer</param>
        /// <param name="cancellationToken">Request cancellation token</param>
        /// <param name="server">The optional target server</param>
        /// <param name="admin">The optional name of the admin user to impersonate</param>
        /// <param name="key">The key for impersonating the user</param>
        /// <param name="resourceLocationId">The optional uid of the resource location</param>
        /// <returns>Result from the invocation</returns>
        public async Task<ApiResetPasswordResult> ForestDomainComputerResetPassword(IdentityProvider provider, string forest, string domain, string account, string oldKey, string newKey, CancellationToken cancellationToken, string server = null, string admin = null, string key = null, string resourceLocationId = null)
        {
            // Unlike the change-password calls, oldKey is not validated here, so a reset may be
            // sent with a null or empty old key. Only forest, domain, account and newKey must be
            // non-empty.
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(account, "account");
            ThrowIfNullOrEmpty(newKey, "newKey");

            var base_path = GetBasePathForForestController(forest, domain, server, resourceLocationId);

            // The route differs from the change route only in the final segment, ResetPassword
            // instead of ChangePassword, and the provider stays a query parameter while the
            // credentials go in the body.
            var relative_uri = UriHelper.BuildUri(string.Format("{0}/computers/{1}/ResetPassword" , base_path , account),  
                Pairing.Of("provider", provider.ToString().ToUpper()));
            // The body carries OldKey as given, including null, together with the optional admin
            // credentials. Null AdminUser and AdminUserKey are still included as properties rather
            // than left out.
            var json = new
            {
                OldKey = oldKey,
                NewKey = newKey,
                AdminUser = admin,
                AdminUserKey = key
            };
            using (var response = await RawPostJsonAsync(cancellationToken, relative_uri, json).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var reasonMessage = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, reasonMessage, response.StatusCode);
                }
                return await this.ReadContentAsync<ApiResetPasswordResult>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Resets the password for the given user.
        /// </summary>
        /// <param name="provider">A <see cref="IdentityProvider"/></param>
        /// <param name="forest">The name of the forest</param>
        /// <param name="domain">The name of the domain</param>
        /// <param name="user">The name of the user</param>
        /// <param name="oldKey">The current key</param>
        /// <param name="newKey">The new key</param>
        /// <param name="server">The optional target server</param>
        /// <param name="admin">The optional name of the admin user to impersonate</param>
        /// <param name="key">The key for impersonating the user</param>
        /// <param name="resourceLocationId">The optional uid of the resource location</param>
        public async Task<ApiResetPasswordResult> ForestDomainResetPassword(IdentityProvider provider, string forest, string domain, string user, string oldKey, string newKey, string server = null, string admin = null, string key = null, string resourceLocationId = null)
        {
            // The optional arguments are forwarded by position after CancellationToken.None,
            // matching the order of the other reset and change overloads.
            return await ForestDomainResetPassword(provider, forest, domain, user, oldKey, newKey, CancellationToken.None , server , admin  , key  , resourceLocationId);
        }
    }
}
