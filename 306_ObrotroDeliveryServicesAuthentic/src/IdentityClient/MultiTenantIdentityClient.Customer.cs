// The rest of IIdentityClient for the per-customer view: the identity client's other operations, handed on to the
// identity client (183) on the customer's address (the service URL, then the customer id) with the same service key.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using CustomerIdentityClient = Obrotro.CloudServices.Identity.Api.IdentityClient;

namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityClient
{
    public partial class MultiTenantIdentityClient
    {
        private readonly ServiceKeyParameters serviceKeyParameters;

        private partial class IdentityClientImpl
        {
            private CustomerIdentityClient scoped;

            private CustomerIdentityClient Scoped
            {
                get
                {
                    return scoped ?? (scoped = new CustomerIdentityClient(new Uri(client.BaseAddress, customerId + "/"), client.serviceKeyParameters));
                }
            }

            public string Admin => Scoped.Admin;
            public string Key => Scoped.Key;
            public Uri BaseAddress => Scoped.BaseAddress;

            public Task<ApiGetForestResult> GetForest(string forestId, IdentityProvider provider, CancellationToken? cancellationToken = null)
                => Scoped.GetForest(forestId, provider, cancellationToken);

            public Task<ApiGetAllForestAgentsResult> GetForestAgents(ApiGetForestAgentsFilter filter, CancellationToken? cancellationToken = null)
                => Scoped.GetForestAgents(filter, cancellationToken);

            public Task<ApiGetDomainsResult> GetForestDomain(string forest, string nameOrId, string admin, string key, IdentityProvider provider, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomain(forest, nameOrId, admin, key, provider, cancellationToken);

            public Task<ApiResetPasswordResult> ForestDomainComputerChangePassword(IdentityProvider provider, string forest, string domain, string account, string oldKey, string newKey, string server = null, string admin = null, string key = null, string resourceLocationId = null)
                => Scoped.ForestDomainComputerChangePassword(provider, forest, domain, account, oldKey, newKey, server, admin, key, resourceLocationId);

            public Task<ApiResetPasswordResult> ForestDomainComputerChangePassword(IdentityProvider provider, string forest, string domain, string account, string oldKey, string newKey, CancellationToken cancellationToken, string server = null, string admin = null, string key = null, string resourceLocationId = null)
                => Scoped.ForestDomainComputerChangePassword(provider, forest, domain, account, oldKey, newKey, cancellationToken, server, admin, key, resourceLocationId);

            public Task<ApiResetPasswordResult> ForestDomainChangePassword(IdentityProvider provider, string forest, string domain, string user, string oldKey, string newKey, string server = null, string admin = null, string key = null, string resourceLocationId = null)
                => Scoped.ForestDomainChangePassword(provider, forest, domain, user, oldKey, newKey, server, admin, key, resourceLocationId);

            public Task<ApiResetPasswordResult> ForestDomainChangePassword(IdentityProvider provider, string forest, string domain, string user, string oldKey, string newKey, CancellationToken cancellationToken, string server = null, string admin = null, string key = null, string resourceLocationId = null)
                => Scoped.ForestDomainChangePassword(provider, forest, domain, user, oldKey, newKey, cancellationToken, server, admin, key, resourceLocationId);

            public Task<ApiResetPasswordResult> ForestDomainComputerResetPassword(IdentityProvider provider, string forest, string domain, string account, string oldKey, string newKey, string server = null, string admin = null, string key = null, string resourceLocationId = null)
                => Scoped.ForestDomainComputerResetPassword(provider, forest, domain, account, oldKey, newKey, server, admin, key, resourceLocationId);

            public Task<ApiResetPasswordResult> ForestDomainComputerResetPassword(IdentityProvider provider, string forest, string domain, string account, string oldKey, string newKey, CancellationToken cancellationToken, string server = null, string admin = null, string key = null, string resourceLocationId = null)
                => Scoped.ForestDomainComputerResetPassword(provider, forest, domain, account, oldKey, newKey, cancellationToken, server, admin, key, resourceLocationId);

            public Task<ApiResetPasswordResult> ForestDomainResetPassword(IdentityProvider provider, string forest, string domain, string user, string oldKey, string newKey, string server = null, string admin = null, string key = null, string resourceLocationId = null)
                => Scoped.ForestDomainResetPassword(provider, forest, domain, user, oldKey, newKey, server, admin, key, resourceLocationId);

            public Task<ApiResetPasswordResult> ForestDomainResetPassword(IdentityProvider provider, string forest, string domain, string user, string oldKey, string newKey, CancellationToken cancellationToken, string server = null, string admin = null, string key = null, string resourceLocationId = null)
                => Scoped.ForestDomainResetPassword(provider, forest, domain, user, oldKey, newKey, cancellationToken, server, admin, key, resourceLocationId);

            public Task<ApiUnlockAccountResult> ForestDomainUnlockAccount(IdentityProvider provider, string forest, string domain, string user, string admin, string key, string server = null, CredentialType type = CredentialType.UserObject, string resourceLocationId = null)
                => Scoped.ForestDomainUnlockAccount(provider, forest, domain, user, admin, key, server, type, resourceLocationId);

            public Task<ApiUnlockAccountResult> ForestDomainUnlockAccount(IdentityProvider provider, string forest, string domain, string user, string admin, string key, CancellationToken cancellationToken, string server = null, CredentialType type = CredentialType.UserObject, string resourceLocationId = null)
                => Scoped.ForestDomainUnlockAccount(provider, forest, domain, user, admin, key, cancellationToken, server, type, resourceLocationId);

            public Task<bool> GetForestProviderPing(string forest, IdentityProvider provider, CancellationToken? cancellationToken = null)
                => Scoped.GetForestProviderPing(forest, provider, cancellationToken);

            public Task<ApiGetVersionResult> GetForestProviderVersion(string forest, IdentityProvider provider, CancellationToken? cancellationToken = null)
                => Scoped.GetForestProviderVersion(forest, provider, cancellationToken);

            public Task<ApiGetServerDetailResult> GetPreferredForestDomainServer(string forest, string domain, IdentityProvider provider, CancellationToken? cancellationToken = null)
                => Scoped.GetPreferredForestDomainServer(forest, domain, provider, cancellationToken);

            public Task<ApiGetServerDetailResult> GetPreferredForestDomainServer(string forest, string domain, string admin, string key, IdentityProvider provider, CancellationToken? cancellationToken = null)
                => Scoped.GetPreferredForestDomainServer(forest, domain, admin, key, provider, cancellationToken);

            public Task<ApiGetForestDomainServersDetailResult> GetForestDomainServers(string forest, string domain, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainServers(forest, domain, provider, queryOptions, cancellationToken);

            public Task<ApiGetForestDomainServersDetailResult> GetForestDomainServers(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainServers(forest, domain, admin, key, provider, queryOptions, cancellationToken);

            public Task<ApiGetForestDomainServersResult> GetForestDomainServersV2(string forest, string domain, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainServersV2(forest, domain, provider, queryOptions, cancellationToken);

            public Task<ApiGetForestDomainServersResult> GetForestDomainServersV2(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainServersV2(forest, domain, admin, key, provider, queryOptions, cancellationToken);

            public Task<EntityGroup> GetForestDomainDynamicGroup(string forest, string domain, string nameOrId, EntityRequest requestParams, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainDynamicGroup(forest, domain, nameOrId, requestParams, cancellationToken);

            public Task<EntityGroupsResult> GetForestDomainDynamicGroups(string forest, string domain, EntityEnumerationRequest requestParams, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainDynamicGroups(forest, domain, requestParams, cancellationToken);

            public Task<EntityGroupMembersResult> GetForestDomainDynamicGroupMembers(string forest, string domain, string nameOrId, EntityGroupMembersRequest requestParams, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainDynamicGroupMembers(forest, domain, nameOrId, requestParams, cancellationToken);

            public Task<ApiCreateGroupResult> ForestCreateDomainGroup(IdentityProvider provider, string forest, string domain, ApiCreateDomainGroupRequest request, string server = null, string resourceLocationId = null)
                => Scoped.ForestCreateDomainGroup(provider, forest, domain, request, server, resourceLocationId);

            public Task<ApiCreateGroupResult> ForestCreateDomainGroup(IdentityProvider provider, string forest, string domain, ApiCreateDomainGroupRequest request, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
                => Scoped.ForestCreateDomainGroup(provider, forest, domain, request, cancellationToken, server, resourceLocationId);

            public Task<ApiGenericResult> ForestDeleteDomainGroup(IdentityProvider provider, string forest, string domain, string groupId, string server = null, string resourceLocationId = null)
                => Scoped.ForestDeleteDomainGroup(provider, forest, domain, groupId, server, resourceLocationId);

            public Task<ApiGenericResult> ForestDeleteDomainGroup(IdentityProvider provider, string forest, string domain, string groupId, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
                => Scoped.ForestDeleteDomainGroup(provider, forest, domain, groupId, adminUser, adminPasswordKey, cancellationToken, server, resourceLocationId);

            public Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupJoin(string forest, string domain, string userId, IdentityProvider provider, IEnumerable<EntityIdentifierModel> groups, string server = null, string resourceLocationId = null)
                => Scoped.ForestDomainUserGroupJoin(forest, domain, userId, provider, groups, server, resourceLocationId);

            public Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupJoin(string forest, string domain, string userId, string admin, string key, IdentityProvider provider, IEnumerable<EntityIdentifierModel> groups, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
                => Scoped.ForestDomainUserGroupJoin(forest, domain, userId, admin, key, provider, groups, cancellationToken, server, resourceLocationId);

            public Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupLeave(string forest, string domain, string userId, IdentityProvider provider, IEnumerable<EntityIdentifierModel> groups, string server = null, string resourceLocationId = null)
                => Scoped.ForestDomainUserGroupLeave(forest, domain, userId, provider, groups, server, resourceLocationId);

            public Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupLeave(string forest, string domain, string userId, string admin, string key, IdentityProvider provider, IEnumerable<EntityIdentifierModel> groups, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
                => Scoped.ForestDomainUserGroupLeave(forest, domain, userId, admin, key, provider, groups, cancellationToken, server, resourceLocationId);

            public Task<ApiGetForestDomainUserGroupsResult> GetForestDomainUserGroups(string forest, string domain, string admin, string key, IdentityProvider provider, string userId, CancellationToken? cancellationToken = null, string groupCategory = "Security", string groupScope = "All")
                => Scoped.GetForestDomainUserGroups(forest, domain, admin, key, provider, userId, cancellationToken, groupCategory, groupScope);

            public Task<ApiGetUsersResult> GetForestDomainUser(string forest, string domain, string admin, string key, IdentityProvider provider, string userId, CancellationToken? cancellationToken = null, string server = null, string resourceLocationId = null)
                => Scoped.GetForestDomainUser(forest, domain, admin, key, provider, userId, cancellationToken, server, resourceLocationId);

            public Task<ApiGetForestDomainUsersResult> GetForestDomainUsers(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainUsers(forest, domain, admin, key, provider, queryOptions, cancellationToken);

            public Task<EntityUser> GetForestDomainDynamicUser(string forest, string domain, string nameOrId, EntityRequest requestParams, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainDynamicUser(forest, domain, nameOrId, requestParams, cancellationToken);

            public Task<EntityUsersResult> GetForestDomainDynamicUsers(string forest, string domain, EntityEnumerationRequest requestParams, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainDynamicUsers(forest, domain, requestParams, cancellationToken);

            public Task<ApiCreateUserResult> ForestCreateDomainUser(IdentityProvider provider, string forest, string domain, ApiCreateDomainUserRequest request, string server = null, string resourceLocationId = null)
                => Scoped.ForestCreateDomainUser(provider, forest, domain, request, server, resourceLocationId);

            public Task<ApiCreateUserResult> ForestCreateDomainUser(IdentityProvider provider, string forest, string domain, ApiCreateDomainUserRequest request, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
                => Scoped.ForestCreateDomainUser(provider, forest, domain, request, cancellationToken, server, resourceLocationId);

            public Task<ApiGenericResult> ForestDeleteDomainUser(IdentityProvider provider, string forest, string domain, string userId, string server = null, string resourceLocationId = null)
                => Scoped.ForestDeleteDomainUser(provider, forest, domain, userId, server, resourceLocationId);

            public Task<ApiGenericResult> ForestDeleteDomainUser(IdentityProvider provider, string forest, string domain, string userId, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
                => Scoped.ForestDeleteDomainUser(provider, forest, domain, userId, adminUser, adminPasswordKey, cancellationToken, server, resourceLocationId);

            public Task<ApiGetUsersResult> GetForestUser(string forest, string admin, string key, IdentityProvider provider, string userId, string filter = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestUser(forest, admin, key, provider, userId, filter, cancellationToken);

            public Task<IEnumerable<ApiGetUsersResult>> GetForestUsers(string forest, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestUsers(forest, admin, key, provider, queryOptions, cancellationToken);

            public Task<ApiGenericResult> ForestEnableDisableDomainComputer(IdentityProvider provider, string forest, string domain, string computerId, bool setEnabled, string server = null, string resourceLocationId = null)
                => Scoped.ForestEnableDisableDomainComputer(provider, forest, domain, computerId, setEnabled, server, resourceLocationId);

            public Task<ApiGenericResult> ForestEnableDisableDomainComputer(IdentityProvider provider, string forest, string domain, string computerId, bool setEnabled, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
                => Scoped.ForestEnableDisableDomainComputer(provider, forest, domain, computerId, setEnabled, adminUser, adminPasswordKey, cancellationToken, server, resourceLocationId);

            public Task<ApiCreateComputerResult> ForestCreateDomainComputer(IdentityProvider provider, string forest, string domain, string container, string computerName, string computerAccountName, string passwordKey, string displayName = null, string dnsHostName = null, IEnumerable<string> servicePrincipleNames = null, string server = null, string resourceLocationId = null)
                => Scoped.ForestCreateDomainComputer(provider, forest, domain, container, computerName, computerAccountName, passwordKey, displayName, dnsHostName, servicePrincipleNames, server, resourceLocationId);

            public Task<ApiCreateComputerResult> ForestCreateDomainComputer(IdentityProvider provider, string forest, string domain, string container, string computerName, string computerAccountName, string passwordKey, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string displayName = null, string dnsHostName = null, IEnumerable<string> servicePrincipleNames = null, string server = null, string resourceLocationId = null)
                => Scoped.ForestCreateDomainComputer(provider, forest, domain, container, computerName, computerAccountName, passwordKey, adminUser, adminPasswordKey, cancellationToken, displayName, dnsHostName, servicePrincipleNames, server, resourceLocationId);

            public Task<ApiGenericResult> ForestDeleteDomainComputer(IdentityProvider provider, string forest, string domain, string computerId, string server = null, string resourceLocationId = null)
                => Scoped.ForestDeleteDomainComputer(provider, forest, domain, computerId, server, resourceLocationId);

            public Task<ApiGenericResult> ForestDeleteDomainComputer(IdentityProvider provider, string forest, string domain, string computerId, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
                => Scoped.ForestDeleteDomainComputer(provider, forest, domain, computerId, adminUser, adminPasswordKey, cancellationToken, server, resourceLocationId);

            public Task<ApiGetForestDomainComputersResult> GetForestDomainComputers(string forest, string domain, IdentityProvider provider, RequestQueryOptions requestQueryOptions, string server = null, CancellationToken? cancellationToken = null, string resourceLocationId = null)
                => Scoped.GetForestDomainComputers(forest, domain, provider, requestQueryOptions, server, cancellationToken, resourceLocationId);

            public Task<ApiGetForestDomainComputersResult> GetForestDomainComputers(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions requestQueryOptions, string server = null, CancellationToken? cancellationToken = null, string resourceLocationId = null)
                => Scoped.GetForestDomainComputers(forest, domain, admin, key, provider, requestQueryOptions, server, cancellationToken, resourceLocationId);

            public Task<ApiGetComputersResult> GetForestDomainComputer(string forest, string domain, string id, IdentityProvider provider, string filter = null, string server = null, CancellationToken? cancellationToken = null, string resourceLocationId = null)
                => Scoped.GetForestDomainComputer(forest, domain, id, provider, filter, server, cancellationToken, resourceLocationId);

            public Task<ApiGetComputersResult> GetForestDomainComputer(string forest, string domain, string admin, string key, string id, IdentityProvider provider, string filter = null, string server = null, CancellationToken? cancellationToken = null, string resourceLocationId = null)
                => Scoped.GetForestDomainComputer(forest, domain, admin, key, id, provider, filter, server, cancellationToken, resourceLocationId);

            public Task<ApiGetComputersResult> GetForestComputer(string forest, string admin, string key, IdentityProvider provider, string id, string filter = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestComputer(forest, admin, key, provider, id, filter, cancellationToken);

            public Task<IEnumerable<ApiGetComputersResult>> GetForestComputers(string nameOrId, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestComputers(nameOrId, admin, key, provider, queryOptions, cancellationToken);

            public Task<ApiGetForestDomainContainersResult> GetForestDomainContainers(string forest, string domain, IdentityProvider provider, string filter = null, int? skip = null, int? take = null, string container = null, bool? recursive = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainContainers(forest, domain, provider, filter, skip, take, container, recursive, cancellationToken);

            public Task<ApiGetForestDomainContainersResult> GetForestDomainContainers(string forest, string domain, string admin, string key, IdentityProvider provider, string filter = null, int? skip = null, int? take = null, string container = null, bool? recursive = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainContainers(forest, domain, admin, key, provider, filter, skip, take, container, recursive, cancellationToken);

            public Task<ApiGetForestDomainContainersResult> GetForestDomainContainers(RequestQueryOptions queryOptions, string forest, string domain, string admin, string key, IdentityProvider provider, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainContainers(queryOptions, forest, domain, admin, key, provider, cancellationToken);

            public Task<ApiGetContainersResult> GetForestDomainContainer(string forest, string domain, string id, IdentityProvider provider, string filter = null, CancellationToken? cancellationToken = null, string server = null, string resourceLocationId = null)
                => Scoped.GetForestDomainContainer(forest, domain, id, provider, filter, cancellationToken, server, resourceLocationId);

            public Task<ApiGetContainersResult> GetForestDomainContainer(string forest, string domain, string admin, string key, string id, IdentityProvider provider, CancellationToken? cancellationToken = null, string server = null, string resourceLocationId = null)
                => Scoped.GetForestDomainContainer(forest, domain, admin, key, id, provider, cancellationToken, server, resourceLocationId);

            public Task<ApiGetContainersResult> GetForestContainer(string forest, string nameOrId, string admin, string key, IdentityProvider provider, CancellationToken? cancellationToken = null)
                => Scoped.GetForestContainer(forest, nameOrId, admin, key, provider, cancellationToken);

            public Task<IEnumerable<ApiGetContainersResult>> GetForestContainers(string nameOrId, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestContainers(nameOrId, admin, key, provider, queryOptions, cancellationToken);

            public Task<ApiCreateContainerResult> ForestCreateDomainContainer(IdentityProvider provider, string forest, string domain, string parentContainer, string containerName, string server = null, bool isDemoContainer = false, string resourceLocationId = null)
                => Scoped.ForestCreateDomainContainer(provider, forest, domain, parentContainer, containerName, server, isDemoContainer, resourceLocationId);

            public Task<ApiCreateContainerResult> ForestCreateDomainContainer(IdentityProvider provider, string forest, string domain, string parentContainer, string containerName, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, bool isDemoContainer = false, string resourceLocationId = null)
                => Scoped.ForestCreateDomainContainer(provider, forest, domain, parentContainer, containerName, adminUser, adminPasswordKey, cancellationToken, server, isDemoContainer, resourceLocationId);

            public Task<ApiGenericResult> ForestDeleteDomainContainer(IdentityProvider provider, string forest, string domain, string container, string server = null, string resourceLocationId = null)
                => Scoped.ForestDeleteDomainContainer(provider, forest, domain, container, server, resourceLocationId);

            public Task<ApiGenericResult> ForestDeleteDomainContainer(IdentityProvider provider, string forest, string domain, string container, string adminUser, string adminPasswordKey, CancellationToken cancellationToken, string server = null, string resourceLocationId = null)
                => Scoped.ForestDeleteDomainContainer(provider, forest, domain, container, adminUser, adminPasswordKey, cancellationToken, server, resourceLocationId);

            public Task<ApiGetSitesResult> GetForestSites(string forest, IdentityProvider provider, string admin = null, string key = null, string filter = null, int? skip = null, int? take = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestSites(forest, provider, admin, key, filter, skip, take, cancellationToken);

            public Task<ApiGetSiteResult> GetForestSite(string forest, string nameOrId, IdentityProvider provider, string admin = null, string key = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestSite(forest, nameOrId, provider, admin, key, cancellationToken);

            public Task<ApiGetSitesResult> GetForestDomainSites(string forest, string domain, IdentityProvider provider, string admin = null, string key = null, string filter = null, int? skip = null, int? take = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainSites(forest, domain, provider, admin, key, filter, skip, take, cancellationToken);

            public Task<ApiGetSiteResult> GetForestDomainSite(string forest, string domain, string nameOrId, IdentityProvider provider, string admin = null, string key = null, CancellationToken? cancellationToken = null)
                => Scoped.GetForestDomainSite(forest, domain, nameOrId, provider, admin, key, cancellationToken);

            public Task<ApiAuthenticateUserResult> ForestDomainAuthenticateUser(IdentityProvider provider, string forest, string domain, string user, string key)
                => Scoped.ForestDomainAuthenticateUser(provider, forest, domain, user, key);

            public Task<ApiAuthenticateUserResult> ForestDomainAuthenticateUser(IdentityProvider provider, string forest, string domain, string user, string key, CancellationToken cancellationToken)
                => Scoped.ForestDomainAuthenticateUser(provider, forest, domain, user, key, cancellationToken);

            public Task<ApiAuthenticateUserResult> ForestAuthenticate(IdentityProvider provider, string forest, string user, string key)
                => Scoped.ForestAuthenticate(provider, forest, user, key);

            public Task<ApiAuthenticateUserResult> ForestAuthenticate(IdentityProvider provider, string forest, string user, string key, CancellationToken cancellationToken)
                => Scoped.ForestAuthenticate(provider, forest, user, key, cancellationToken);

            public Task<ApiGetSubscriptionDomainsResult> GetSubscriptionDomains(CancellationToken? cancellationToken = null)
                => Scoped.GetSubscriptionDomains(cancellationToken);

            public Task<ApiSubscriptionDomainModel> CreateSubscriptionDomain(ApiCreateSubscriptionDomainModel domain, CancellationToken? cancellationToken = null)
                => Scoped.CreateSubscriptionDomain(domain, cancellationToken);

            public Task DeleteSubscriptionDomain(string domainId, CancellationToken? cancellationToken = null)
                => Scoped.DeleteSubscriptionDomain(domainId, cancellationToken);

            public Task UpdateSubscriptionDomain(string domainId, ApiUpdateSubscriptionDomainModel domain, CancellationToken? cancellationToken = null)
                => Scoped.UpdateSubscriptionDomain(domainId, domain, cancellationToken);

            public Task<ApiSubscriptionDomainModel> CreateFederatedDomain(ApiCreateFederatedDomainModel domain, CancellationToken? cancellationToken = null)
                => Scoped.CreateFederatedDomain(domain, cancellationToken);

            public Task DeleteFederatedDomain(string targetCustomer, string domainId, CancellationToken? cancellationToken = null)
                => Scoped.DeleteFederatedDomain(targetCustomer, domainId, cancellationToken);

            public Task<bool> GetPing(IdentityProvider provider, CancellationToken? cancellationToken = null)
                => Scoped.GetPing(provider, cancellationToken);

            public Task<ApiGetVersionResult> GetVersion(IdentityProvider provider, CancellationToken? cancellationToken = null)
                => Scoped.GetVersion(provider, cancellationToken);

            public Task<ApiProviderPingsResult> GetProviderPings(CancellationToken? cancellationToken = null)
                => Scoped.GetProviderPings(cancellationToken);

            public Task<ApiProviderVersionsResult> GetProviderVersions(CancellationToken? cancellationToken = null)
                => Scoped.GetProviderVersions(cancellationToken);
        }
    }
}
