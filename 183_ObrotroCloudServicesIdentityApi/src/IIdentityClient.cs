/*
 * Declares the asynchronous operations a client offers over forests and their domains: reads of
 * forests, domains, servers, users, groups, computers, containers and sites, and writes that
 * create, delete, enable, unlock, reset passwords and change group membership. It also covers
 * authentication and logon, subscription and federated domain management, and provider pings and
 * versions. Most calls name an IdentityProvider and a forest, and many take an admin and key pair
 * in addition to the client-level Admin and Key properties. Write operations come in overload
 * pairs: one form has no token, and the other takes a required CancellationToken. Query operations
 * instead take a nullable token that defaults to null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Extends IDisposable, so the code that creates an implementation owns it and should dispose
    /// it when its calls are done.
    /// </summary>
    public interface IIdentityClient : IDisposable
    {
        /// <summary>
        /// Read-only credential name held by the client; it is separate from the admin or adminUser
        /// arguments that many methods below accept per call.
        /// </summary>
        string Admin { get; }

        /// <summary>
        /// Read-only counterpart to Admin; methods that take their own key or adminPasswordKey
        /// argument receive that value alongside this one.
        /// </summary>
        string Key { get; }
        /// <summary>
        /// Only a getter is declared, so callers cannot change the address through this interface.
        /// </summary>
        Uri BaseAddress { get; }

        /// <summary>
        /// Takes nothing but an optional token: no provider, forest or credentials, unlike
        /// GetForest below.
        /// </summary>
        Task<ApiGetForestsResult> GetForests(CancellationToken? cancellationToken = null);

        /// <summary>
        /// Selects one forest by forestId and provider; there are no admin or key arguments.
        /// </summary>
        Task<ApiGetForestResult> GetForest(string forestId, IdentityProvider provider, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Narrows the agent list through an ApiGetForestAgentsFilter object instead of separate
        /// optional parameters.
        /// </summary>
        Task<ApiGetAllForestAgentsResult> GetForestAgents(ApiGetForestAgentsFilter filter, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Returns a sequence of domain results; parentDomain and queryOptions both default to
        /// null, so the shortest call passes forest, admin, key and provider.
        /// </summary>
        Task<IEnumerable<ApiGetDomainsResult>> GetForestDomains(string forest, string admin, string key, IdentityProvider provider, string parentDomain = null, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Returns the same result type as each item of GetForestDomains, selected by nameOrId.
        /// </summary>
        Task<ApiGetDomainsResult> GetForestDomain(string forest, string nameOrId, string admin, string key, IdentityProvider provider, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Has no token parameter. With exactly six positional arguments a call binds here; admin,
        /// key, server and resourceLocationId are optional and default to null.
        /// </summary>
        Task<ApiResetPasswordResult> ForestDomainComputerChangePassword(
            IdentityProvider provider,
            string forest,
            string domain,
            string account,
            string oldKey,
            string newKey,
            string server = null,
            string admin = null,
            string key = null,
            string resourceLocationId = null);
        /// <summary>
        /// The token sits in seventh position, ahead of the optional arguments. A call that passes
        /// a string there instead binds to the overload above, with that string taken as server.
        /// </summary>
        Task<ApiResetPasswordResult> ForestDomainComputerChangePassword(
            IdentityProvider provider,
            string forest,
            string domain,
            string account,
            string oldKey,
            string newKey,
            CancellationToken cancellationToken,
            string server = null,
            string admin = null,
            string key = null,
            string resourceLocationId = null);

        /// <summary>
        /// Same parameter shape as ForestDomainComputerChangePassword, but the target is named user
        /// instead of account; both return ApiResetPasswordResult.
        /// </summary>
        Task<ApiResetPasswordResult> ForestDomainChangePassword(
            IdentityProvider provider,
            string forest,
            string domain,
            string user,
            string oldKey,
            string newKey,
            string server = null,
            string admin = null,
            string key = null,
            string resourceLocationId = null);
        /// <summary>
        /// Cancellable form of ForestDomainChangePassword; the token again precedes server, admin,
        /// key and resourceLocationId.
        /// </summary>
        Task<ApiResetPasswordResult> ForestDomainChangePassword(
            IdentityProvider provider,
            string forest,
            string domain,
            string user,
            string oldKey,
            string newKey,
            CancellationToken cancellationToken,
            string server = null,
            string admin = null,
            string key = null,
            string resourceLocationId = null);

        /// <summary>
        /// Takes the same oldKey and newKey pair as the change-password calls and returns the same
        /// ApiResetPasswordResult type.
        /// </summary>
        Task<ApiResetPasswordResult> ForestDomainComputerResetPassword(
            IdentityProvider provider,
            string forest,
            string domain,
            string account,
            string oldKey,
            string newKey,
            string server = null,
            string admin = null,
            string key = null,
            string resourceLocationId = null);
        /// <summary>
        /// Cancellable form; apart from the token in seventh position, its parameters match the
        /// overload above.
        /// </summary>
        Task<ApiResetPasswordResult> ForestDomainComputerResetPassword(
            IdentityProvider provider,
            string forest,
            string domain,
            string account,
            string oldKey,
            string newKey,
            CancellationToken cancellationToken,
            string server = null,
            string admin = null,
            string key = null,
            string resourceLocationId = null);

        /// <summary>
        /// Reset for a user target, mirroring ForestDomainComputerResetPassword with user in place
        /// of account.
        /// </summary>
        Task<ApiResetPasswordResult> ForestDomainResetPassword(
            IdentityProvider provider,
            string forest,
            string domain,
            string user,
            string oldKey,
            string newKey,
            string server = null,
            string admin = null,
            string key = null,
            string resourceLocationId = null);

        /// <summary>
        /// Cancellable form; passing the token positionally requires all six leading arguments
        /// first.
        /// </summary>
        Task<ApiResetPasswordResult> ForestDomainResetPassword(
            IdentityProvider provider,
            string forest,
            string domain,
            string user,
            string oldKey,
            string newKey,
            CancellationToken cancellationToken,
            string server = null,
            string admin = null,
            string key = null,
            string resourceLocationId = null);

        /// <summary>
        /// Unlike the password calls, admin and key are required here. type defaults to
        /// CredentialType.UserObject, so callers pass a different CredentialType only for other
        /// account kinds.
        /// </summary>
        Task<ApiUnlockAccountResult> ForestDomainUnlockAccount(
            IdentityProvider provider,
            string forest,
            string domain,
            string user,
            string admin,
            string key,
            string server = null,
            CredentialType type = CredentialType.UserObject,
            string resourceLocationId = null);

        /// <summary>
        /// The token follows key, so server, type and resourceLocationId can still be omitted after
        /// it.
        /// </summary>
        Task<ApiUnlockAccountResult> ForestDomainUnlockAccount(
            IdentityProvider provider,
            string forest,
            string domain,
            string user,
            string admin,
            string key,
            CancellationToken cancellationToken,
            string server = null,
            CredentialType type = CredentialType.UserObject,
            string resourceLocationId = null);

        /// <summary>
        /// Reduces the provider check for one forest to a bool, in contrast to GetProviderPings,
        /// which returns a result object.
        /// </summary>
        Task<bool> GetForestProviderPing(string forest, IdentityProvider provider, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Per-forest, per-provider version; GetVersion below takes only the provider.
        /// </summary>
        Task<ApiGetVersionResult> GetForestProviderVersion(string forest, IdentityProvider provider, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Chooses a server for a domain without explicit credentials; the overload below adds
        /// admin and key.
        /// </summary>
        Task<ApiGetServerDetailResult> GetPreferredForestDomainServer(string forest, string domain, IdentityProvider provider, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Same result type as the overload above, with admin and key supplied per call.
        /// </summary>
        Task<ApiGetServerDetailResult> GetPreferredForestDomainServer(string forest, string domain, string admin, string key, IdentityProvider provider, CancellationToken? cancellationToken = null);
        
        /// <summary>
        /// The Obsolete attribute has no error flag, so callers still compile and receive a
        /// warning. The suggested V2 returns ApiGetForestDomainServersResult instead of the Detail
        /// result type.
        /// </summary>
        [Obsolete("Use GetForestDomainServersV2, which will replace this call in a future client.")]
        Task<ApiGetForestDomainServersDetailResult> GetForestDomainServers(string forest, string domain, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Credentialed form of the obsolete call, carrying the same warning; its V2 counterpart
        /// takes the same arguments.
        /// </summary>
        [Obsolete("Use GetForestDomainServersV2, which will replace this call in a future client.")]
        Task<ApiGetForestDomainServersDetailResult> GetForestDomainServers(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Replacement for GetForestDomainServers with an identical parameter list, so switching
        /// needs only the name and result type changed.
        /// </summary>
        Task<ApiGetForestDomainServersResult> GetForestDomainServersV2(string forest, string domain, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Credentialed V2 form; queryOptions and the token remain optional.
        /// </summary>
        Task<ApiGetForestDomainServersResult> GetForestDomainServersV2(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The dynamic calls take no provider or credentials; the lookup details travel in the
        /// EntityRequest object.
        /// </summary>
        Task<EntityGroup> GetForestDomainDynamicGroup(string forest, string domain, string nameOrId, EntityRequest requestParams, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Enumerates groups through an EntityEnumerationRequest and returns an EntityGroupsResult.
        /// </summary>
        Task<EntityGroupsResult> GetForestDomainDynamicGroups(string forest, string domain, EntityEnumerationRequest requestParams, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Members of one group, identified by nameOrId, with paging or selection carried by
        /// EntityGroupMembersRequest.
        /// </summary>
        Task<EntityGroupMembersResult> GetForestDomainDynamicGroupMembers(string forest, string domain, string nameOrId, EntityGroupMembersRequest requestParams, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Group details travel in ApiCreateDomainGroupRequest. This form has neither a token nor
        /// admin and key parameters.
        /// </summary>
        Task<ApiCreateGroupResult> ForestCreateDomainGroup(
            IdentityProvider provider,
            string forest,
            string domain,
            ApiCreateDomainGroupRequest request,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Adds only a required token; unlike ForestDeleteDomainGroup's cancellable form, no
        /// adminUser and adminPasswordKey are taken.
        /// </summary>
        Task<ApiCreateGroupResult> ForestCreateDomainGroup(
            IdentityProvider provider,
            string forest,
            string domain,
            ApiCreateDomainGroupRequest request,
            CancellationToken cancellationToken,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Deletes by groupId and returns the generic result type shared by the other delete calls.
        /// </summary>
        Task<ApiGenericResult> ForestDeleteDomainGroup(
            IdentityProvider provider,
            string forest,
            string domain,
            string groupId,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// The cancellable form also requires adminUser and adminPasswordKey, placed before the
        /// token.
        /// </summary>
        Task<ApiGenericResult> ForestDeleteDomainGroup(
            IdentityProvider provider,
            string forest,
            string domain,
            string groupId,
            string adminUser,
            string adminPasswordKey,
            CancellationToken cancellationToken,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Argument order differs from the Forest-prefixed write calls: forest, domain and userId
        /// come before provider. groups is a sequence of EntityIdentifierModel.
        /// </summary>
        Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupJoin(
            string forest,
            string domain,
            string userId,
            IdentityProvider provider,
            IEnumerable<EntityIdentifierModel> groups,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Credentialed form; admin and key sit between userId and provider, and the token is
        /// required.
        /// </summary>
        Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupJoin(
            string forest,
            string domain,
            string userId,
            string admin,
            string key,
            IdentityProvider provider,
            IEnumerable<EntityIdentifierModel> groups,
            CancellationToken cancellationToken,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Mirror of ForestDomainUserGroupJoin with the same parameters and result type.
        /// </summary>
        Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupLeave(
            string forest,
            string domain,
            string userId,
            IdentityProvider provider,
            IEnumerable<EntityIdentifierModel> groups,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Cancellable, credentialed form of the leave call, ordered exactly like its join
        /// counterpart.
        /// </summary>
        Task<ApiForestDomainUserGroupResult> ForestDomainUserGroupLeave(
            string forest,
            string domain,
            string userId,
            string admin,
            string key,
            IdentityProvider provider,
            IEnumerable<EntityIdentifierModel> groups,
            CancellationToken cancellationToken,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// groupCategory defaults to "Security" and groupScope to "All". Because the token precedes
        /// them, overriding either without a token needs named arguments.
        /// </summary>
        Task<ApiGetForestDomainUserGroupsResult> GetForestDomainUserGroups(
            string forest,
            string domain,
            string admin,
            string key,
            IdentityProvider provider,
            string userId,
            CancellationToken? cancellationToken = null,
            string groupCategory = "Security",
            string groupScope = "All");

        /// <summary>
        /// Returns ApiGetUsersResult, the same type as GetForestUser and the items of
        /// GetForestUsers. server and resourceLocationId follow the token.
        /// </summary>
        Task<ApiGetUsersResult> GetForestDomainUser(
            string forest,
            string domain,
            string admin,
            string key,
            IdentityProvider provider,
            string userId,
            CancellationToken? cancellationToken = null,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Lists users in one domain with credentials required; queryOptions and the token are
        /// optional.
        /// </summary>
        Task<ApiGetForestDomainUsersResult> GetForestDomainUsers(string forest, string domain, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Dynamic lookup of a single user by nameOrId, with no provider or credentials, like the
        /// dynamic group calls.
        /// </summary>
        Task<EntityUser> GetForestDomainDynamicUser(string forest, string domain, string nameOrId, EntityRequest requestParams, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Enumerates users through an EntityEnumerationRequest.
        /// </summary>
        Task<EntityUsersResult> GetForestDomainDynamicUsers(string forest, string domain, EntityEnumerationRequest requestParams, CancellationToken? cancellationToken = null);

        /// <summary>
        /// User details travel in ApiCreateDomainUserRequest; there are no admin or key parameters
        /// in either form.
        /// </summary>
        Task<ApiCreateUserResult> ForestCreateDomainUser(
            IdentityProvider provider,
            string forest,
            string domain,
            ApiCreateDomainUserRequest request,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Adds only the required token before server and resourceLocationId.
        /// </summary>
        Task<ApiCreateUserResult> ForestCreateDomainUser(
            IdentityProvider provider,
            string forest,
            string domain,
            ApiCreateDomainUserRequest request,
            CancellationToken cancellationToken,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Deletes by userId without per-call credentials.
        /// </summary>
        Task<ApiGenericResult> ForestDeleteDomainUser(
            IdentityProvider provider,
            string forest,
            string domain,
            string userId,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// The cancellable form requires adminUser and adminPasswordKey, following the delete-group
        /// pattern.
        /// </summary>
        Task<ApiGenericResult> ForestDeleteDomainUser(
            IdentityProvider provider,
            string forest,
            string domain,
            string userId,
            string adminUser,
            string adminPasswordKey,
            CancellationToken cancellationToken,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Looks up a user across the forest with no domain argument; filter is an optional string
        /// defaulting to null.
        /// </summary>
        Task<ApiGetUsersResult> GetForestUser(string forest, string admin, string key, IdentityProvider provider, string userId, string filter = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Forest-wide user list returned as a sequence, not a wrapper result as
        /// GetForestDomainUsers returns.
        /// </summary>
        Task<IEnumerable<ApiGetUsersResult>> GetForestUsers(string forest, string admin, string key, IdentityProvider provider, RequestQueryOptions queryOptions = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// One method covers both states: setEnabled true enables the computer and false disables
        /// it.
        /// </summary>
        Task<ApiGenericResult> ForestEnableDisableDomainComputer(
            IdentityProvider provider,
            string forest,
            string domain,
            string computerId,
            bool setEnabled,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Cancellable form, which also requires adminUser and adminPasswordKey before the token.
        /// </summary>
        Task<ApiGenericResult> ForestEnableDisableDomainComputer(
            IdentityProvider provider,
            string forest,
            string domain,
            string computerId,
            bool setEnabled,
            string adminUser,
            string adminPasswordKey,
            CancellationToken cancellationToken,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// container, computerName, computerAccountName and passwordKey are required. displayName,
        /// dnsHostName and the servicePrincipleNames sequence may be omitted as null.
        /// </summary>
        Task<ApiCreateComputerResult> ForestCreateDomainComputer(
            IdentityProvider provider,
            string forest,
            string domain,
            string container,
            string computerName,
            string computerAccountName,
            string passwordKey,
            string displayName = null,
            string dnsHostName = null,
            IEnumerable<string> servicePrincipleNames = null,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// adminUser, adminPasswordKey and the token come before all optional arguments, so
        /// displayName onward keeps its null default.
        /// </summary>
        Task<ApiCreateComputerResult> ForestCreateDomainComputer(
            IdentityProvider provider,
            string forest,
            string domain,
            string container,
            string computerName,
            string computerAccountName,
            string passwordKey,
            string adminUser,
            string adminPasswordKey,
            CancellationToken cancellationToken,
            string displayName = null,
            string dnsHostName = null,
            IEnumerable<string> servicePrincipleNames = null,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Deletes by computerId without per-call credentials.
        /// </summary>
        Task<ApiGenericResult> ForestDeleteDomainComputer(
            IdentityProvider provider,
            string forest,
            string domain,
            string computerId,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Cancellable delete requiring adminUser and adminPasswordKey, like the user and group
        /// deletes.
        /// </summary>
        Task<ApiGenericResult> ForestDeleteDomainComputer(
            IdentityProvider provider,
            string forest,
            string domain,
            string computerId,
            string adminUser,
            string adminPasswordKey,
            CancellationToken cancellationToken,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// requestQueryOptions has no default and must be passed, even as null. server precedes the
        /// token and resourceLocationId follows it.
        /// </summary>
        Task<ApiGetForestDomainComputersResult> GetForestDomainComputers(string forest,
            string domain,
                                                                         IdentityProvider provider,
                                                                         RequestQueryOptions requestQueryOptions,
                                                                         string server = null,
                                                                         CancellationToken? cancellationToken = null,
            string resourceLocationId = null);

        /// <summary>
        /// Same ordering as above, with admin and key inserted after domain.
        /// </summary>
        Task<ApiGetForestDomainComputersResult> GetForestDomainComputers(string forest,
            string domain,
            string admin,
            string key,
            IdentityProvider provider,
            RequestQueryOptions requestQueryOptions,
            string server = null,
            CancellationToken? cancellationToken = null,
            string resourceLocationId = null);

        /// <summary>
        /// Gets one computer by id; filter and server are optional strings placed before the
        /// nullable token.
        /// </summary>
        Task<ApiGetComputersResult> GetForestDomainComputer(string forest,
                                                    string domain,
                                                    string id,
                                                    IdentityProvider provider,
                                                    string filter = null,
                                                    string server = null,
                                                    CancellationToken? cancellationToken = null,
            string resourceLocationId = null);

        /// <summary>
        /// Credentialed form, where id follows admin and key instead of domain.
        /// </summary>
        Task<ApiGetComputersResult> GetForestDomainComputer(string forest,
            string domain,
            string admin,
            string key,
            string id,
            IdentityProvider provider,
            string filter = null,
            string server = null,
            CancellationToken? cancellationToken = null,
            string resourceLocationId = null);

        /// <summary>
        /// Forest-wide computer lookup with no domain, taking id after provider.
        /// </summary>
        Task<ApiGetComputersResult> GetForestComputer(string forest,
                                               string admin,
                                               string key,
                                               IdentityProvider provider,
                                               string id,
                                               string filter = null,
                                               CancellationToken? cancellationToken = null);

        /// <summary>
        /// Its first argument is named nameOrId; it returns a sequence of the same item type as
        /// GetForestComputer.
        /// </summary>
        Task<IEnumerable<ApiGetComputersResult>> GetForestComputers(string nameOrId,
                                                             string admin,
                                                             string key,
                                                             IdentityProvider provider,
                                                             RequestQueryOptions queryOptions = null,
                                                             CancellationToken? cancellationToken = null);

        /// <summary>
        /// filter, skip, take, container and recursive are each optional and default to null,
        /// letting a caller page with skip and take alone.
        /// </summary>
        Task<ApiGetForestDomainContainersResult> GetForestDomainContainers(string forest,
            string domain,
            IdentityProvider provider,
            string filter = null,
            int? skip = null,
            int? take = null,
            string container = null,
            bool? recursive = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Credentialed form with the same optional filters after provider.
        /// </summary>
        Task<ApiGetForestDomainContainersResult> GetForestDomainContainers(string forest,
            string domain,
            string admin,
            string key,
            IdentityProvider provider,
            string filter = null,
            int? skip = null,
            int? take = null,
            string container = null,
            bool? recursive = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Leading with RequestQueryOptions separates this overload from the two above, which spell
        /// out the filters as separate parameters.
        /// </summary>
        Task<ApiGetForestDomainContainersResult> GetForestDomainContainers(
            RequestQueryOptions queryOptions,
            string forest,
            string domain,
            string admin,
            string key,
            IdentityProvider provider,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Has a filter parameter; the token comes before server and resourceLocationId.
        /// </summary>
        Task<ApiGetContainersResult> GetForestDomainContainer(string forest,
                                                  string domain,
                                                  string id,
                                                  IdentityProvider provider,
                                                  string filter = null,
                                                  CancellationToken? cancellationToken = null,
                                                  string server = null,
                                                  string resourceLocationId = null);

        /// <summary>
        /// Credentialed form with no filter parameter, unlike the overload above.
        /// </summary>
        Task<ApiGetContainersResult> GetForestDomainContainer(string forest,
                                                      string domain,
                                                      string admin,
                                                      string key,
                                                      string id,
                                                      IdentityProvider provider,
                                                      CancellationToken? cancellationToken = null,
                                                      string server = null,
                                                      string resourceLocationId = null);

        /// <summary>
        /// Forest-wide container lookup by nameOrId, with credentials required.
        /// </summary>
        Task<ApiGetContainersResult> GetForestContainer(string forest,
                                                 string nameOrId,
                                                 string admin,
                                                 string key,
                                                 IdentityProvider provider,
                                                 CancellationToken? cancellationToken = null);

        /// <summary>
        /// Returns a sequence of container results for the forest given as nameOrId.
        /// </summary>
        Task<IEnumerable<ApiGetContainersResult>> GetForestContainers(string nameOrId,
                                                               string admin,
                                                               string key,
                                                               IdentityProvider provider,
                                                               RequestQueryOptions queryOptions = null,
                                                               CancellationToken? cancellationToken = null);

        /// <summary>
        /// parentContainer and containerName are required; isDemoContainer defaults to false.
        /// </summary>
        Task<ApiCreateContainerResult> ForestCreateDomainContainer(
            IdentityProvider provider,
            string forest,
            string domain,
            string parentContainer,
            string containerName,
            string server = null,
            bool isDemoContainer = false,
            string resourceLocationId = null);

        /// <summary>
        /// Cancellable form needing adminUser and adminPasswordKey; isDemoContainer still defaults
        /// to false after the token.
        /// </summary>
        Task<ApiCreateContainerResult> ForestCreateDomainContainer(
            IdentityProvider provider,
            string forest,
            string domain,
            string parentContainer,
            string containerName,
            string adminUser,
            string adminPasswordKey,
            CancellationToken cancellationToken,
            string server = null,
            bool isDemoContainer = false,
            string resourceLocationId = null);

        /// <summary>
        /// Removes the container named by container, without per-call credentials.
        /// </summary>
        Task<ApiGenericResult> ForestDeleteDomainContainer(
            IdentityProvider provider,
            string forest,
            string domain,
            string container,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// Cancellable delete, which also requires adminUser and adminPasswordKey.
        /// </summary>
        Task<ApiGenericResult> ForestDeleteDomainContainer(
            IdentityProvider provider,
            string forest,
            string domain,
            string container,
            string adminUser,
            string adminPasswordKey,
            CancellationToken cancellationToken,
            string server = null,
            string resourceLocationId = null);

        /// <summary>
        /// For sites, admin and key are optional and default to null, unlike most other
        /// credentialed reads.
        /// </summary>
        Task<ApiGetSitesResult> GetForestSites(
            string forest,
            IdentityProvider provider,
            string admin = null,
            string key = null,
            string filter = null,
            int? skip = null,
            int? take = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Single site by nameOrId; credentials are optional here too.
        /// </summary>
        Task<ApiGetSiteResult> GetForestSite(
            string forest,
            string nameOrId,
            IdentityProvider provider,
            string admin = null,
            string key = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Domain-scoped site list with the same optional filter, skip and take as GetForestSites.
        /// </summary>
        Task<ApiGetSitesResult> GetForestDomainSites(
            string forest,
            string domain,
            IdentityProvider provider,
            string admin = null,
            string key = null,
            string filter = null,
            int? skip = null,
            int? take = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Domain-scoped single site, with optional credentials.
        /// </summary>
        Task<ApiGetSiteResult> GetForestDomainSite(
            string forest,
            string domain,
            string nameOrId,
            IdentityProvider provider,
            string admin = null,
            string key = null,
            CancellationToken? cancellationToken = null);

#pragma warning disable 1591
        Task<ApiAuthenticateUserResult> ForestDomainAuthenticateUser(
            IdentityProvider provider,
            string forest,
            string domain,
            string user,
            string key);
        /// <summary>
        /// Adds a required token; key here is the credential of the user being authenticated.
        /// </summary>
        Task<ApiAuthenticateUserResult> ForestDomainAuthenticateUser(
            IdentityProvider provider,
            string forest,
            string domain,
            string user,
            string key,
            CancellationToken cancellationToken);
        /// <summary>
        /// Forest-level form with no domain argument.
        /// </summary>
        Task<ApiAuthenticateUserResult> ForestAuthenticate(
            IdentityProvider provider,
            string forest,
            string user,
            string key);
        /// <summary>
        /// Cancellable forest-level authentication.
        /// </summary>
        Task<ApiAuthenticateUserResult> ForestAuthenticate(
            IdentityProvider provider,
            string forest,
            string user,
            string key,
            CancellationToken cancellationToken);
        /// <summary>
        /// Logon returns ApiLogonUserResult instead of the authenticate result type, with otherwise
        /// matching parameters.
        /// </summary>
        Task<ApiLogonUserResult> ForestDomainLogonUser(
            IdentityProvider provider,
            string forest,
            string domain,
            string user,
            string key);
        /// <summary>
        /// Cancellable domain logon.
        /// </summary>
        Task<ApiLogonUserResult> ForestDomainLogonUser(
            IdentityProvider provider,
            string forest,
            string domain,
            string user,
            string key,
            CancellationToken cancellationToken);
        /// <summary>
        /// Forest-level logon, with no domain argument.
        /// </summary>
        Task<ApiLogonUserResult> ForestLogonUser(
            IdentityProvider provider,
            string forest,
            string user,
            string key);
        /// <summary>
        /// Cancellable forest-level logon; the plain restore after it re-enables the warning
        /// disabled above.
        /// </summary>
        Task<ApiLogonUserResult> ForestLogonUser(
            IdentityProvider provider,
            string forest,
            string user,
            string key,
            CancellationToken cancellationToken);
        #pragma warning restore

        /// <summary>
        /// The subscription domain calls take no forest, provider or credentials.
        /// </summary>
        Task<ApiGetSubscriptionDomainsResult> GetSubscriptionDomains(CancellationToken? cancellationToken = null);

        /// <summary>
        /// Returns the created domain as ApiSubscriptionDomainModel.
        /// </summary>
        Task<ApiSubscriptionDomainModel> CreateSubscriptionDomain(ApiCreateSubscriptionDomainModel domain, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Returns a Task with no result, so success is seen only as completion without an
        /// exception.
        /// </summary>
        Task DeleteSubscriptionDomain(string domainId, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Identifies the domain by domainId and passes the changes in
        /// ApiUpdateSubscriptionDomainModel; it produces no result value.
        /// </summary>
        Task UpdateSubscriptionDomain(string domainId, ApiUpdateSubscriptionDomainModel domain, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Returns the same ApiSubscriptionDomainModel type as CreateSubscriptionDomain.
        /// </summary>
        Task<ApiSubscriptionDomainModel> CreateFederatedDomain(ApiCreateFederatedDomainModel domain, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Unlike DeleteSubscriptionDomain, this also needs a targetCustomer with the domainId.
        /// </summary>
        Task DeleteFederatedDomain(string targetCustomer, string domainId, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Provider-wide ping that needs no forest, in contrast to GetForestProviderPing.
        /// </summary>
        Task<bool> GetPing(IdentityProvider provider, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Provider-wide version that needs no forest.
        /// </summary>
        Task<ApiGetVersionResult> GetVersion(IdentityProvider provider, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Takes no provider and returns one combined ApiProviderPingsResult.
        /// </summary>
        Task<ApiProviderPingsResult> GetProviderPings(CancellationToken? cancellationToken = null);

        /// <summary>
        /// Takes no provider and returns one combined ApiProviderVersionsResult.
        /// </summary>
        Task<ApiProviderVersionsResult> GetProviderVersions(CancellationToken? cancellationToken = null);
    }
}
