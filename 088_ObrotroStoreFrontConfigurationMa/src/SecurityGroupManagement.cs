namespace Obrotro.StoreFront.ConfigurationManager
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.Runtime.InteropServices;

    using Obrotro.StoreFront.ConfigurationManager.Interfaces;

    /// <summary>
    /// Manages the members of this machine's local groups through the WinNT directory provider.
    /// </summary>
    public class SecurityGroupManagement : ISecurityGroupManagement
    {
        public bool AddMemberToGroup(string account, string groupName, bool ignoreAlreadyPresent)
        {
            using (var group = FindGroup(groupName))
            {
                if (IsMember(group, account))
                {
                    return ignoreAlreadyPresent ? false : throw new InvalidOperationException(string.Format("{0} is already a member of {1}", account, groupName));
                }

                group.Invoke("Add", MemberPath(account));
                return true;
            }
        }

        public void RemoveMemberFromGroup(string account, string groupName, bool ignoreNotPresent = true)
        {
            using (var group = FindGroup(groupName))
            {
                if (!IsMember(group, account))
                {
                    if (ignoreNotPresent)
                    {
                        return;
                    }

                    throw new InvalidOperationException(string.Format("{0} is not a member of {1}", account, groupName));
                }

                group.Invoke("Remove", MemberPath(account));
            }
        }

        public List<string> GetMembersOfGroup(string groupName)
        {
            var members = new List<string>();
            using (var group = FindGroup(groupName))
            {
                foreach (var member in (System.Collections.IEnumerable)group.Invoke("Members"))
                {
                    using (var entry = new DirectoryEntry(member))
                    {
                        members.Add(entry.Path.Replace("WinNT://", string.Empty).Replace('/', '\\'));
                    }
                }
            }

            return members;
        }

        private static DirectoryEntry FindGroup(string groupName)
        {
            return new DirectoryEntry(string.Format("WinNT://{0}/{1},group", Environment.MachineName, groupName));
        }

        private static bool IsMember(DirectoryEntry group, string account)
        {
            return (bool)group.Invoke("IsMember", MemberPath(account));
        }

        // DOMAIN\name (or a local name) becomes WinNT://DOMAIN/name.
        private static string MemberPath(string account)
        {
            return "WinNT://" + (account.Contains("\\") ? account.Replace('\\', '/') : Environment.MachineName + "/" + account);
        }
    }
}
