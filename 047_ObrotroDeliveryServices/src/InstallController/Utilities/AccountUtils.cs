/*
 * Lists the local machine's members of a named group as qualified account names, and copies one
 * file's access rules onto another. GetAccountsForGroup reads the group through the WinNT
 * directory provider and turns each kept member into a "Parent\Name" string. CopyFilePermissions
 * shares no state with it.
 */
namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.DirectoryServices;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Cryptography;

    internal static class AccountUtils
    {
        private const string DirectoryPath = "WinNT://";
        private const string GroupKey = "group";
        private const string MembersKey = "members";

        /// <summary>
        /// Returns an empty list and an empty description when the group does not exist. Directory
        /// errors go to the caller after the found group entry is disposed.
        /// </summary>
        public static List<String> GetAccountsForGroup(String groupName, out String groupDescription)
        {
            var accounts = new List<string>();
            groupDescription = string.Empty;
            using (var root = new DirectoryEntry(String.Concat(DirectoryPath, Environment.MachineName)))
            {
                DirectoryEntry group = null;
                try
                {
                    if (DirectoryEntry.Exists(root.Path + "/" + groupName))
                    {
                        group = root.Children.Find(groupName, GroupKey);
                        groupDescription = group.Properties["Description"].Value as string;
                        // Invoking the ADSI "members" method yields an enumerable of member
                        // objects, each wrapped below in its own DirectoryEntry.
                        var onBeInvokedDest = group.Invoke(MembersKey, null);
                        var theGroupsMembers =
                            ((System.Collections.IEnumerable) onBeInvokedDest).Cast<object>().Select(
                                groupMember => new DirectoryEntry(groupMember)).ToList();

                        foreach (var m in theGroupsMembers)
                        {
                            // Members whose name begins with "S-" are left out of the result.
                            if (m.Name.StartsWith("S-", StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }

                            switch (m.SchemaClassName)
                            {
                                case "Group":
                                    // Nested groups are kept only under IIS APPPOOL or NT SERVICE;
                                    // for example, member "Svc" under "NT SERVICE" gives "NT
                                    // SERVICE\Svc". Any other nested group is dropped.
                                    if (m.Parent.Name == "IIS APPPOOL")
                                    {
                                        accounts.Add(string.Format(CultureInfo.InvariantCulture, @"IIS APPPOOL\{0}", m.Name));
                                    }
                                    else if (m.Parent.Name == "NT SERVICE")
                                    {
                                        accounts.Add(string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", m.Parent.Name, m.Name));
                                    }
                                    break;

                                case "User":
                                    accounts.Add(string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", m.Parent.Name, m.Name));
                                    break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    if (group != null)
                    {
                        group.Dispose();
                    }
                    throw;
                }
            }

            return accounts;
        }

        public static void CopyFilePermissions(FileInfo fiSourcePermissions, FileInfo fiDestPermissions)
        {
            FileSecurity fs = fiSourcePermissions.GetAccessControl();
            // Protects the rule set from inheritance and keeps the currently inherited rules as
            // explicit ones. The destination then gets the source's effective rules, not rules
            // inherited from its own folder.
            fs.SetAccessRuleProtection(true, true);
            fiDestPermissions.SetAccessControl(fs);

        }
    }
}
