using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// The outcome of creating a directory object.
    /// </summary>
    public class ApiCreateObjectResult : ApiGenericResult
    {
        /// <summary>
        /// The created object's distinguished name.
        /// </summary>
        public string DistinguishedName { get; set; }

        /// <summary>
        /// The created object's GUID.
        /// </summary>
        public Guid Guid { get; set; }
    }

    /// <summary>
    /// The outcome of creating a container.
    /// </summary>
    public class ApiCreateContainerResult : ApiCreateObjectResult
    {
    }

    /// <summary>
    /// The outcome of creating a group.
    /// </summary>
    public class ApiCreateGroupResult : ApiCreateObjectResult
    {
        /// <summary>
        /// The group's SID.
        /// </summary>
        public string SecurityId { get; set; }
    }

    /// <summary>
    /// The outcome of creating a user.
    /// </summary>
    public class ApiCreateUserResult : ApiCreateObjectResult
    {
        /// <summary>
        /// The user's SID.
        /// </summary>
        public string SecurityId { get; set; }
    }

    /// <summary>
    /// The outcome of creating a computer.
    /// </summary>
    public class ApiCreateComputerResult : ApiCreateObjectResult
    {
        /// <summary>
        /// The computer's SID.
        /// </summary>
        public string SecurityId { get; set; }
    }

    /// <summary>
    /// A container (organizational unit) of a domain.
    /// </summary>
    public class ApiGetContainersResult : AdBaseObject
    {
        /// <summary>
        /// The distinguished name of the parent container.
        /// </summary>
        public string ParentContainer { get; set; }
    }

    /// <summary>
    /// The containers of a domain.
    /// </summary>
    public class ApiGetForestDomainContainersResult
    {
        /// <summary>
        /// The containers.
        /// </summary>
        public IEnumerable<ApiGetContainersResult> Items { get; set; }
    }

    /// <summary>
    /// The computers of a domain.
    /// </summary>
    public class ApiGetForestDomainComputersResult
    {
        /// <summary>
        /// The computers.
        /// </summary>
        public IEnumerable<ApiGetComputersResult> Items { get; set; }
    }

    /// <summary>
    /// The users of a domain.
    /// </summary>
    public class ApiGetForestDomainUsersResult
    {
        /// <summary>
        /// The users.
        /// </summary>
        public IEnumerable<ApiGetUsersResult> Items { get; set; }
    }

    /// <summary>
    /// The groups a user belongs to.
    /// </summary>
    public class ApiGetForestDomainUserGroupsResult
    {
        /// <summary>
        /// The groups.
        /// </summary>
        public IEnumerable<ApiGetUsersResult> Items { get; set; }
    }

    /// <summary>
    /// The outcome of joining or leaving groups, with one result a group.
    /// </summary>
    public class ApiForestDomainUserGroupResult : ApiGenericResult
    {
        /// <summary>
        /// The result for each group.
        /// </summary>
        public IEnumerable<UserGroupsResult> Items { get; set; }
    }
}
