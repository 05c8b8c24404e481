using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// The group, user, computer and container calls of <see cref="IIdentityClient"/>, on the same
    /// routes, query pairs and error handling as the calls beside them.
    /// </summary>
    public sealed partial class IdentityClient
    {
        /// <see cref="IIdentityClient.GetForestDomainDynamicGroup" />
        public async Task<EntityGroup> GetForestDomainDynamicGroup(string forest, string domain, string nameOrId, EntityRequest requestParams, CancellationToken? cancellationToken = null)
        {
            ThrowIfNullOrEmpty(nameOrId, "nameOrId");
            return await PostEntityRequest<EntityGroup>(forest, domain, $"entitygroups/{nameOrId}", requestParams, cancellationToken).ConfigureAwait(false);
        }

        /// <see cref="IIdentityClient.GetForestDomainDynamicGroups" />
        public Task<EntityGroupsResult> GetForestDomainDynamicGroups(string forest, string domain, EntityEnumerationRequest requestParams, CancellationToken? cancellationToken = null)
        {
            return PostEntityRequest<EntityGroupsResult>(forest, domain, "entitygroups", requestParams, cancellationToken);
        }

        /// <see cref="IIdentityClient.GetForestDomainDynamicGroupMembers" />
        public async Task<EntityGroupMembersResult> GetForestDomainDynamicGroupMembers(string forest, string domain, string nameOrId, EntityGroupMembersRequest requestParams, CancellationToken? cancellationToken = null)
        {
            ThrowIfNullOrEmpty(nameOrId, "nameOrId");
            return await PostEntityRequest<EntityGroupMembersResult>(forest, domain, $"entitygroups/{nameOrId}/members", requestParams, cancellationToken).ConfigureAwait(false);
        }

        /// <see cref="IIdentityClient.GetForestDomainDynamicUser" />
        public async Task<EntityUser> GetForestDomainDynamicUser(string forest, string domain, string nameOrId, EntityRequest requestParams, CancellationToken? cancellationToken = null)
        {
            ThrowIfNullOrEmpty(nameOrId, "nameOrId");
            return await PostEntityRequest<EntityUser>(forest, domain, $"entityusers/{nameOrId}", requestParams, cancellationToken).ConfigureAwait(false);
        }

        /// <see cref="IIdentityClient.GetForestDomainDynamicUsers" />
        public Task<EntityUsersResult> GetForestDomainDynamicUsers(string forest, string domain, EntityEnumerationRequest requestParams, CancellationToken? cancellationToken = null)
        {
            return PostEntityRequest<EntityUsersResult>(forest, domain, "entityusers", requestParams, cancellationToken);
        }

        /// <see cref="IIdentityClient.ForestCreateDomainGroup" />
        public Task<ApiCreateGroupResult> ForestCreateDomainGroup(IdentityProvider provider, string forest, string domain, ApiCreateDomainGroupRequest request, string server = null, string resourceLocationId = null)
        {
            return ForestCreateDomainGroup(provider, forest, domain, request, CancellationToken.None, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestCreateDomainGroup" />
        public async Task<ApiCreateGroupResult> ForestCreateDomainGroup(IdentityProvider provider, string forest, string domain, ApiCreateDomainGroupRequest request, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNull(request, "request");

            // The request carries its own credentials; where it has none, the client's are sent.
            request.Provider = provider.ToString().ToUpper();
            request.Admin = request.Admin ?? Admin;
            request.AdminPasswordKey = request.AdminPasswordKey ?? Key;
            var uri = UriHelper.BuildUri($"{GetBasePathForForestController(forest, domain, server, resourceLocationId)}/groups");
            return await ReadResult<ApiCreateGroupResult>(RawPostJsonAsync(cancellationToken, uri, request), cancellationToken).ConfigureAwait(false);
        }

        /// <see cref="IIdentityClient.ForestDeleteDomainGroup" />
        public Task<ApiGenericResult> ForestDeleteDomainGroup(IdentityProvider provider, string forest, string domain, string groupId, string server = null, string resourceLocationId = null)
        {
            return ForestDeleteDomainGroup(provider, forest, domain, groupId, Admin, Key, CancellationToken.None, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestDeleteDomainGroup" />
        public Task<ApiGenericResult> ForestDeleteDomainGroup(IdentityProvider provider, string forest, string domain, string groupId, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
        {
            return DeleteDomainObject(provider, forest, domain, "groups", groupId, "groupId", adminUser, adminPasswordKey, cancellationToken, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestDomainUserGroupJoin" />
        public Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupJoin(string forest, string domain, string userId, IdentityProvider provider, IEnumerable<EntityIdentifierModel> groups, string server = null, string resourceLocationId = null)
        {
            return ForestDomainUserGroupJoin(forest, domain, userId, Admin, Key, provider, groups, CancellationToken.None, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestDomainUserGroupJoin" />
        public Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupJoin(string forest, string domain, string userId, string admin, string key, IdentityProvider provider, IEnumerable<EntityIdentifierModel> groups, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
        {
            return ChangeUserGroups(GroupMembershipAction.JoinGroup, forest, domain, userId, admin, key, provider, groups, cancellationToken, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestDomainUserGroupLeave" />
        public Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupLeave(string forest, string domain, string userId, IdentityProvider provider, IEnumerable<EntityIdentifierModel> groups, string server = null, string resourceLocationId = null)
        {
            return ForestDomainUserGroupLeave(forest, domain, userId, Admin, Key, provider, groups, CancellationToken.None, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestDomainUserGroupLeave" />
        public Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupLeave(string forest, string domain, string userId, string admin, string key, IdentityProvider provider, IEnumerable<EntityIdentifierModel> groups, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
        {
            return ChangeUserGroups(GroupMembershipAction.LeaveGroup, forest, domain, userId, admin, key, provider, groups, cancellationToken, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.GetForestDomainUserGroups" />
        public async Task<ApiGetForestDomainUserGroupsResult> GetForestDomainUserGroups(string forest, string domain, string admin, string key, IdentityProvider provider, string userId, CancellationToken? cancellationToken = null, string groupCategory = "Security", string groupScope = "All")
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(userId, "userId");

            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri($"forests/{forest}/domains/{domain}/users/{userId}/groups",
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key),
                Pairing.Of("groupCategory", groupCategory),
                Pairing.Of("groupScope", groupScope));
            return await ReadResult<ApiGetForestDomainUserGroupsResult>(RawGetAsync(token, uri), token).ConfigureAwait(false);
        }

        /// <see cref="IIdentityClient.GetForestDomainUser" />
        public Task<ApiGetUsersResult> GetForestDomainUser(string forest, string domain, string admin, string key, IdentityProvider provider, string userId, CancellationToken? cancellationToken = null, string server = null, string resourceLocationId = null)
        {
            return GetDomainObject<ApiGetUsersResult>(forest, domain, "users", userId, "userId", admin, key, provider, null, cancellationToken, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.GetForestDomainUsers" />
        public Task<ApiGetForestDomainUsersResult> GetForestDomainUsers(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
        {
            return GetDomainObjects<ApiGetForestDomainUsersResult>(forest, domain, "users", admin, key, provider, queryOptions, cancellationToken, null, null);
        }

        /// <see cref="IIdentityClient.ForestCreateDomainUser" />
        public Task<ApiCreateUserResult> ForestCreateDomainUser(IdentityProvider provider, string forest, string domain, ApiCreateDomainUserRequest request, string server = null, string resourceLocationId = null)
        {
            return ForestCreateDomainUser(provider, forest, domain, request, CancellationToken.None, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestCreateDomainUser" />
        public async Task<ApiCreateUserResult> ForestCreateDomainUser(IdentityProvider provider, string forest, string domain, ApiCreateDomainUserRequest request, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNull(request, "request");

            request.Provider = provider.ToString().ToUpper();
            request.Admin = request.Admin ?? Admin;
            request.AdminPasswordKey = request.AdminPasswordKey ?? Key;
            var uri = UriHelper.BuildUri($"{GetBasePathForForestController(forest, domain, server, resourceLocationId)}/users");
            return await ReadResult<ApiCreateUserResult>(RawPostJsonAsync(cancellationToken, uri, request), cancellationToken).ConfigureAwait(false);
        }

        /// <see cref="IIdentityClient.ForestDeleteDomainUser" />
        public Task<ApiGenericResult> ForestDeleteDomainUser(IdentityProvider provider, string forest, string domain, string userId, string server = null, string resourceLocationId = null)
        {
            return ForestDeleteDomainUser(provider, forest, domain, userId, Admin, Key, CancellationToken.None, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestDeleteDomainUser" />
        public Task<ApiGenericResult> ForestDeleteDomainUser(IdentityProvider provider, string forest, string domain, string userId, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
        {
            return DeleteDomainObject(provider, forest, domain, "users", userId, "userId", adminUser, adminPasswordKey, cancellationToken, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.GetForestUser" />
        public Task<ApiGetUsersResult> GetForestUser(string forest, string admin, string key, IdentityProvider provider, string userId, string filter = null, CancellationToken? cancellationToken = null)
        {
            return GetForestObject<ApiGetUsersResult>(forest, "users", userId, "userId", admin, key, provider, filter, cancellationToken);
        }

        /// <see cref="IIdentityClient.GetForestUsers" />
        public Task<IEnumerable<ApiGetUsersResult>> GetForestUsers(string forest, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
        {
            return GetForestObjects<ApiGetUsersResult>(forest, "users", admin, key, provider, queryOptions, cancellationToken);
        }

        /// <see cref="IIdentityClient.ForestEnableDisableDomainComputer" />
        public Task<ApiGenericResult> ForestEnableDisableDomainComputer(IdentityProvider provider, string forest, string domain, string computerId, bool setEnabled, string server = null, string resourceLocationId = null)
        {
            return ForestEnableDisableDomainComputer(provider, forest, domain, computerId, setEnabled, Admin, Key, CancellationToken.None, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestEnableDisableDomainComputer" />
        public async Task<ApiGenericResult> ForestEnableDisableDomainComputer(IdentityProvider provider, string forest, string domain, string computerId, bool setEnabled, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(computerId, "computerId");

            // One route for both directions: the last segment says which.
            var basePath = GetBasePathForForestController(forest, domain, server, resourceLocationId);
            var uri = UriHelper.BuildUri($"{basePath}/computers/{computerId}/{(setEnabled ? "Enable" : "Disable")}",
                Pairing.Of("provider", provider.ToString().ToUpper()));
            var body = new { admin = adminUser, key = adminPasswordKey };
            return await ReadResult<ApiGenericResult>(RawPostJsonAsync(cancellationToken, uri, body), cancellationToken).ConfigureAwait(false);
        }

        /// <see cref="IIdentityClient.ForestCreateDomainComputer" />
        public Task<ApiCreateComputerResult> ForestCreateDomainComputer(IdentityProvider provider, string forest, string domain, string container, string computerName, string computerAccountName, string passwordKey, string displayName = null, string dnsHostName = null, IEnumerable<string> servicePrincipleNames = null, string server = null, string resourceLocationId = null)
        {
            return ForestCreateDomainComputer(provider, forest, domain, container, computerName, computerAccountName, passwordKey, Admin, Key, CancellationToken.None,
                displayName, dnsHostName, servicePrincipleNames, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestCreateDomainComputer" />
        public async Task<ApiCreateComputerResult> ForestCreateDomainComputer(IdentityProvider provider, string forest, string domain, string container, string computerName, string computerAccountName, string passwordKey, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string displayName = null, string dnsHostName = null, IEnumerable<string> servicePrincipleNames = null, string server = null, string resourceLocationId = null)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(computerName, "computerName");
            ThrowIfNullOrEmpty(passwordKey, "passwordKey");

            var uri = UriHelper.BuildUri($"{GetBasePathForForestController(forest, domain, server, resourceLocationId)}/computers");
            var request = new ApiCreateDomainComputerRequest
            {
                Container = container,
                Name = computerName,
                AccountName = computerAccountName,
                DisplayName = displayName,
                DnsHostName = dnsHostName,
                ServicePrincipalNames = servicePrincipleNames,
                PasswordKey = passwordKey,
                Provider = provider.ToString().ToUpper(),
                Admin = adminUser,
                AdminPasswordKey = adminPasswordKey
            };
            return await ReadResult<ApiCreateComputerResult>(RawPostJsonAsync(cancellationToken, uri, request), cancellationToken).ConfigureAwait(false);
        }

        /// <see cref="IIdentityClient.ForestDeleteDomainComputer" />
        public Task<ApiGenericResult> ForestDeleteDomainComputer(IdentityProvider provider, string forest, string domain, string computerId, string server = null, string resourceLocationId = null)
        {
            return ForestDeleteDomainComputer(provider, forest, domain, computerId, Admin, Key, CancellationToken.None, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.ForestDeleteDomainComputer" />
        public Task<ApiGenericResult> ForestDeleteDomainComputer(IdentityProvider provider, string forest, string domain, string computerId, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
        {
            return DeleteDomainObject(provider, forest, domain, "computers", computerId, "computerId", adminUser, adminPasswordKey, cancellationToken, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.GetForestDomainComputers" />
        public Task<ApiGetForestDomainComputersResult> GetForestDomainComputers(string forest, string domain, IdentityProvider provider, RequestQueryOptions requestQueryOptions, string server = null, CancellationToken? cancellationToken = null, string resourceLocationId = null)
        {
            return GetForestDomainComputers(forest, domain, Admin, Key, provider, requestQueryOptions, server, cancellationToken, resourceLocationId);
        }

        /// <see cref="IIdentityClient.GetForestDomainComputers" />
        public Task<ApiGetForestDomainComputersResult> GetForestDomainComputers(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions requestQueryOptions, string server = null, CancellationToken? cancellationToken = null, string resourceLocationId = null)
        {
            return GetDomainObjects<ApiGetForestDomainComputersResult>(forest, domain, "computers", admin, key, provider, requestQueryOptions, cancellationToken, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.GetForestDomainComputer" />
        public Task<ApiGetComputersResult> GetForestDomainComputer(string forest, string domain, string id, IdentityProvider provider, string filter = null, string server = null, CancellationToken? cancellationToken = null, string resourceLocationId = null)
        {
            return GetForestDomainComputer(forest, domain, Admin, Key, id, provider, filter, server, cancellationToken, resourceLocationId);
        }

        /// <see cref="IIdentityClient.GetForestDomainComputer" />
        public Task<ApiGetComputersResult> GetForestDomainComputer(string forest, string domain, string admin, string key, string id, IdentityProvider provider, string filter = null, string server = null, CancellationToken? cancellationToken = null, string resourceLocationId = null)
        {
            return GetDomainObject<ApiGetComputersResult>(forest, domain, "computers", id, "id", admin, key, provider, filter, cancellationToken, server, resourceLocationId);
        }

        /// <see cref="IIdentityClient.GetForestComputer" />
        public Task<ApiGetComputersResult> GetForestComputer(string forest, string admin, string key, IdentityProvider provider, string id, string filter = null, CancellationToken? cancellationToken = null)
        {
            return GetForestObject<ApiGetComputersResult>(forest, "computers", id, "id", admin, key, provider, filter, cancellationToken);
        }

        /// <see cref="IIdentityClient.GetForestComputers" />
        public Task<IEnumerable<ApiGetComputersResult>> GetForestComputers(string nameOrId, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
        {
            return GetForestObjects<ApiGetComputersResult>(nameOrId, "computers", admin, key, provider, queryOptions, cancellationToken);
        }

        /// <see cref="IIdentityClient.GetForestDomainContainers" />
        public Task<ApiGetForestDomainContainersResult> GetForestDomainContainers(string forest, string domain, IdentityProvider provider, string filter = null, int? skip = null, int? take = null, string container = null, bool? recursive = null, CancellationToken? cancellationToken = null)
        {
            return GetForestDomainContainers(forest, domain, Admin, Key, provider, filter, skip, take, container, recursive, cancellationToken);
        }

        /// <see cref="IIdentityClient.GetForestDomainContainers" />
        public Task<ApiGetForestDomainContainersResult> GetForestDomainContainers(string forest, string domain, string admin, string key, IdentityProvider provider, string filter = null, int? skip = null, int? take = null, string container = null, bool? recursive = null, CancellationToken? cancellationToken = null)
        {
            // What the caller leaves out keeps its default.
            var queryOptions = new RequestQueryOptions();
            queryOptions.Filter = filter ?? queryOptions.Filter;
            queryOptions.Skip = skip ?? queryOptions.Skip;
            queryOptions.Take = take ?? queryOptions.Take;
            queryOptions.Container = container ?? queryOptions.Container;
            queryOptions.Recursive = recursive ?? queryOptions.Recursive;
            return GetForestDomainContainers(queryOptions, forest, domain, admin, key, provider, cancellationToken);
        }

        private async Task<T> PostEntityRequest<T>(string forest, string domain, string path, EntityRequest requestParams, CancellationToken? cancellationToken)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNull(requestParams, "requestParams");

            // The request object, with its provider, credentials and query options, is the body.
            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri($"forests/{forest}/domains/{domain}/{path}");
            return await ReadResult<T>(RawPostJsonAsync(token, uri, requestParams), token).ConfigureAwait(false);
        }

        private async Task<ApiForestDomainUserGroupResult> ChangeUserGroups(GroupMembershipAction action, string forest, string domain, string userId, string admin, string key, IdentityProvider provider, IEnumerable<EntityIdentifierModel> groups, CancellationToken cancellationToken, string server, string resourceLocationId)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(userId, "userId");
            ThrowIfNull(groups, "groups");

            var basePath = GetBasePathForForestController(forest, domain, server, resourceLocationId);
            var uri = UriHelper.BuildUri($"{basePath}/users/{userId}/groups",
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key));
            var body = new UserGroupRequest { Action = action.ToString(), GroupIdentifiers = groups };
            return await ReadResult<ApiForestDomainUserGroupResult>(RawPostJsonAsync(cancellationToken, uri, body), cancellationToken).ConfigureAwait(false);
        }

        private async Task<ApiGenericResult> DeleteDomainObject(IdentityProvider provider, string forest, string domain, string collection, string id, string idName, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server, string resourceLocationId)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(id, idName);

            var basePath = GetBasePathForForestController(forest, domain, server, resourceLocationId);
            var uri = UriHelper.BuildUri($"{basePath}/{collection}/{id}/",
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", adminUser),
                Pairing.Of("key", adminPasswordKey));
            return await ReadResult<ApiGenericResult>(RawDeleteAsync(cancellationToken, uri), cancellationToken).ConfigureAwait(false);
        }

        private async Task<T> GetDomainObject<T>(string forest, string domain, string collection, string id, string idName, string admin, string key, IdentityProvider provider, string filter, CancellationToken? cancellationToken, string server, string resourceLocationId)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");
            ThrowIfNullOrEmpty(id, idName);

            var token = cancellationToken ?? CancellationToken.None;
            var basePath = GetBasePathForForestController(forest, domain, server, resourceLocationId);
            var uri = UriHelper.BuildUri($"{basePath}/{collection}/{id}/",
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key),
                Pairing.Of("filter", filter));
            return await ReadResult<T>(RawGetAsync(token, uri), token).ConfigureAwait(false);
        }

        private async Task<T> GetDomainObjects<T>(string forest, string domain, string collection, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions, CancellationToken? cancellationToken, string server, string resourceLocationId)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(domain, "domain");

            var token = cancellationToken ?? CancellationToken.None;
            var basePath = GetBasePathForForestController(forest, domain, server, resourceLocationId);
            var uri = UriHelper.BuildUri($"{basePath}/{collection}", QueryPairs(provider, admin, key, queryOptions));
            return await ReadResult<T>(RawGetAsync(token, uri), token).ConfigureAwait(false);
        }

        private async Task<T> GetForestObject<T>(string forest, string collection, string id, string idName, string admin, string key, IdentityProvider provider, string filter, CancellationToken? cancellationToken)
        {
            ThrowIfNullOrEmpty(forest, "forest");
            ThrowIfNullOrEmpty(id, idName);

            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri($"forests/{forest}/{collection}/{id}/",
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key),
                Pairing.Of("filter", filter));
            return await ReadResult<T>(RawGetAsync(token, uri), token).ConfigureAwait(false);
        }

        private async Task<IEnumerable<T>> GetForestObjects<T>(string forest, string collection, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions, CancellationToken? cancellationToken)
        {
            ThrowIfNullOrEmpty(forest, "forest");

            var token = cancellationToken ?? CancellationToken.None;
            var uri = UriHelper.BuildUri($"forests/{forest}/{collection}", QueryPairs(provider, admin, key, queryOptions));
            return await ReadResult<IList<T>>(RawGetAsync(token, uri), token).ConfigureAwait(false);
        }

        /// <summary>
        /// The query of a listing: provider, credentials and the paging, filter and search options.
        /// </summary>
        private static KeyValuePair<string, string>[] QueryPairs(IdentityProvider provider, string admin, string key, RequestQueryOptions queryOptions)
        {
            var options = queryOptions ?? new RequestQueryOptions();
            return new[]
            {
                Pairing.Of("provider", provider.ToString().ToUpper()),
                Pairing.Of("admin", admin),
                Pairing.Of("key", key),
                Pairing.Of("filter", options.Filter),
                Pairing.Of("skip", options.Skip.ToString()),
                Pairing.Of("take", options.Take.ToString()),
                Pairing.Of("recursive", options.Recursive.ToString()),
                Pairing.Of("container", options.Container),
                Pairing.Of("searchtype", options.SearchType.ToString().ToUpper()),
                Pairing.Of("groupCategory", options.GroupCategory),
                Pairing.Of("groupScope", options.GroupScope)
            };
        }

        /// <summary>
        /// Reads the answer to a request: a failed status becomes an <see cref="IdentityException"/>
        /// with the reason phrase, the raw body and the status; a success is read as <typeparamref name="T"/>.
        /// </summary>
        private async Task<T> ReadResult<T>(Task<HttpResponseMessage> request, CancellationToken token)
        {
            using (var response = await request.ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new IdentityException(reason, content, response.StatusCode);
                }

                return await ReadContentAsync<T>(response, token).ConfigureAwait(false);
            }
        }
    }
}
