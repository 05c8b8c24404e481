using System.Collections.Generic;

namespace Obrotro.StoreFront.ConfigurationManager.Interfaces
{
    /// <summary>
    /// Local security group management.
    /// </summary>
    public interface ISecurityGroupManagement
    {
        /// <summary>
        /// Adds the member to group.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="ignoreAlreadyPresent">if set to <c>true</c> [ignore already present].</param>
        /// <returns>true if added as a new member else false</returns>
        bool AddMemberToGroup(string account, string groupName, bool ignoreAlreadyPresent);

        /// <summary>
        /// Removes the member from group.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="ignoreNotPresent">if set to <c>true</c> [ignore not present].</param>
        void RemoveMemberFromGroup(string account, string groupName, bool ignoreNotPresent = true);

        /// <summary>
        /// Gets the members of group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <returns>List of members</returns>
        List<string> GetMembersOfGroup(string groupName);
    }
}
