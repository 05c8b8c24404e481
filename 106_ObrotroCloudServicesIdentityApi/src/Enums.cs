using System;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Group category.
    /// </summary>
    public enum GroupCategory
    {
        /// <summary>
        /// Securty or Distribution group.
        /// </summary>
        All,

        /// <summary>
        /// Distribution group.
        /// </summary>
        Distribution,

        /// <summary>
        /// Security group.
        /// </summary>
        Security,
    }

    /// <summary>
    /// Group scope.
    /// </summary>
    public enum GroupScope
    {
        /// <summary>
        /// Any scope.
        /// </summary>
        All,

        /// <summary>
        /// Global scope.
        /// </summary>
        Global,

        /// <summary>
        /// Domain local scope.
        /// </summary>
        DomainLocal,

        /// <summary>
        /// Universal scope.
        /// </summary>
        Universal,
    }

    /// <summary>
    /// Credential Type Enum.
    /// </summary>
    public enum CredentialType
    {
        /// <summary>
        /// Ticketing
        /// </summary>
        Ticketing,

        /// <summary>
        /// Credential Wallet
        /// </summary>
        CredentialWallet,

        /// <summary>
        /// User Object
        /// </summary>
        UserObject,

        /// <summary>
        /// NTLM password
        /// </summary>
        NtlmPassword
    }

    /// <summary>
    /// Type of the enumerator response to client
    /// </summary>
    public enum CheckUserResponseEnum
    {
        
        /// <summary>
        /// Specifies that the user does not exist in cloud services
        /// </summary>
        DoesNotExist,
        
        /// <summary>
        /// Specifies that the user exist in cloud services
        /// </summary>
        Ok,
    }

    /// <summary>
    /// Enum of type Entitity that can be passed to API
    /// </summary>
    public enum EntityType
    {
        /// <summary>
        /// It can be given type query as user
        /// </summary>
        User,

        /// <summary>
        /// It can be given type query as group
        /// </summary>
        Group,

        /// <summary>
        /// It can be given type query as container
        /// </summary>
        Container,

        /// <summary>
        /// It can be given type query as domain
        /// </summary>
        Domain,

        /// <summary>
        /// It can be given type query as Server
        /// </summary>
        Server,

        /// <summary>
        /// It can be given type query as computer
        /// </summary>
        Computer,
    }

    /// <summary>
    /// Specifies the connectivity of the forest
    /// </summary>
    public enum ForestConnectivity
    {
        /// <summary>
        /// Direct is the zero value, so an unset ForestConnectivity reads as Direct.
        /// </summary>
        Direct,
        /// <summary>
        /// Members take the implicit values 0 and 1. Inserting a member earlier would renumber
        /// Trust for callers that send numbers.
        /// </summary>
        Trust
    }

    /// <summary>
    /// Specifies the type of identifier given
    /// </summary>
    public enum IdentifierType
    {
        /// <summary>
        /// Name is 0, so EntityIdentifierModel.EntityIdType defaults to Name when a request leaves
        /// it out. New members belong at the end; reordering would change the meaning of numeric
        /// values already stored or sent.
        /// </summary>
        Name,
        /// <summary>
        /// The samples identify entities by Guid, so the documentation shows this form.
        /// </summary>
        Guid,
        Sid,
    }

    /// <summary>
    /// specifies the idp's supported.
    /// </summary>
    public enum IdentityProvider
    {
        /// <summary>
        /// AD is 0 and therefore the default for an unset field. The upper-case spellings are what
        /// ToString emits and what Enum.Parse accepts by default, so renaming a member changes the
        /// text form.
        /// </summary>
        AD,
        CAS,
        AZUREAD,
    }

    /// <summary>
    /// Specifies group membership action
    /// </summary>
    public enum GroupMembershipAction
    {
        /// <summary>
        /// Specifies join group
        /// </summary>
        JoinGroup,

        /// <summary>
        /// Specifies leave group
        /// </summary>
        LeaveGroup
    }

    /// <summary>
    /// Specifies group membership type
    /// </summary>
    public enum GroupMembershipType
    {
        /// <summary>
        /// specifies a group type of members
        /// </summary>
        Members,

        /// <summary>
        /// specifies a group type of primary members
        /// </summary>
        PrimaryGroupMembers
    }

    /// <summary>
    /// User login error reasons.
    /// Needs to be in sync with the Obrotro.IdentityServices._CommonContracts.
    /// </summary>
    public enum LogonUserErrorReason
    {
        /// <summary>
        /// Login is successful.
        /// </summary>
        Success = 0,

        /// <summary>
        /// The reason is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Invalid username.
        /// </summary>
        InvalidUsername,

        /// <summary>
        /// Authentication was successfull. But logon failed.
        /// </summary>
        LogonFailure,

        /// <summary>
        /// User account is locked.
        /// </summary>
        AccountLocked,

        /// <summary>
        /// User account is disabled by the administrator.
        /// </summary>
        AccountDisabled,

        /// <summary>
        /// User account has time restrictions.
        /// </summary>
        AccountRestricted,

        /// <summary>
        /// User account has expired.
        /// </summary>
        AccountExpired,

        /// <summary>
        /// Password for the user has expired.
        /// </summary>
        PasswordExpired = 8,

        /// <summary>
        /// Password must be changed during next logon.
        /// </summary>
        PasswordChangeRequired
    }

    /// <summary>
    /// Enum to specify the type of search query
    /// </summary>
    public enum SearchType
    {
        /// <summary>
        /// Response search only for users.
        /// </summary>
        UserSearch = 0,

        /// <summary>
        /// Response search only for groups.
        /// </summary>
        GroupSearch = 1,

        /// <summary>
        /// Response search for both users and groups.
        /// </summary>
        UserOrGroupSearch = 2,
    }

}
