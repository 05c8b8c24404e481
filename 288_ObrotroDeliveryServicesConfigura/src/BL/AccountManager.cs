/*
 * Reads and rewrites the membership of a local Windows group, and lines up IIS application pools
 * with it. GetAccountsForGroup queries the machine's WinNT directory for the group's members. It
 * sorts them into user and service accounts and into application pool identities, then matches
 * those identities against the pools and site applications the IIS manager reports.
 * SynchroniseUserAccounts removes members that are not in a wanted list and adds the wanted ones
 * through LocalGroupManager. SynchroniseApplicationPools makes sure a named pool exists, stops it,
 * adds its identity to the group and points its recorded applications at it.
 */
using System.Collections;
using System.DirectoryServices;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.BL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
    using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;

    /// <summary>
    /// The account manager.
    /// </summary>
    public class AccountManager : IAccountManager
    {
        /// <summary>
        /// The directory path.
        /// </summary>
        private const string DirectoryPath = "WinNT://";

        /// <summary>
        /// The group key.
        /// </summary>
        private const string GroupKey = "group";

        /// <summary>
        /// The members key.
        /// </summary>
        private const string MembersKey = "members";

        /// <summary>
        /// The IIS Manager.
        /// </summary>
        private readonly IIISManager iisManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountManager"/> class.
        /// </summary>
        /// <param name="manager">
        /// The manager.
        /// </param>
        public AccountManager(IIISManager manager)
        {
            this.iisManager = manager;
        }

        /// <summary>
        /// The get accounts for group.
        /// </summary>
        /// <param name="groupName">
        /// The group name.
        /// </param>
        /// <returns>
        /// The <see cref="AccountsForReplication"/>.
        /// </returns>
        public AccountsForReplication GetAccountsForGroup(string groupName)
        {
            AccountsForReplication accountSet = new AccountsForReplication();
            List<AppPoolInfo> appPools = new List<AppPoolInfo>();

            // Binds to the local machine's WinNT root; the group's existence is checked at a path
            // beneath it, and the using block disposes this root entry.
            using (DirectoryEntry entry = new DirectoryEntry(DirectoryPath + Environment.MachineName))
            {
                DirectoryEntry group = null;
                // Maps the name of each member found under the IIS APPPOOL parent to its string
                // SID; it is later intersected with the pools IIS reports and used to filter site
                // applications.
                Dictionary<string, string> appPoolNames = new Dictionary<string, string>();
                try
                {
                    // Perform an ADSI query and return all members of the specified group.

                    if (DirectoryEntry.Exists(entry.Path + "/" + groupName))
                    {
                        // Find with the group schema class returns the group entry itself, whose
                        // members are read next.
                        group = entry.Children.Find(groupName, GroupKey);

                        // Invoking members returns a COM collection; each item is wrapped in a new
                        // DirectoryEntry so its name, schema class, parent and properties can be
                        // read.
                        object members = group.Invoke(MembersKey, null);

                        var directoryEntries =
                            ((IEnumerable)members).Cast<object>().Select(groupMember => new DirectoryEntry(groupMember)).
                                ToList();
                        foreach (var directoryEntry in directoryEntries)
                        {
                            // Members whose name begins with S-, in any case, are skipped: no SID
                            // is read and nothing is recorded for them.
                            if (!directoryEntry.Name.StartsWith("S-", StringComparison.OrdinalIgnoreCase))
                            {
                                // The raw objectSid bytes are turned into text by
                                // ConvertByteToStringSid, which returns an empty string when the
                                // bytes are too short for the layout it reads.
                                var sid = ConvertByteToStringSid((byte[])directoryEntry.Properties["objectSid"].Value);
                                switch (directoryEntry.SchemaClassName)
                                {
                                    case "Group":
                                        ConfigurationReplicationTracer.Tracer.WriteVerbose(
                                            "AccountManager::GetAccountsForGroup: Found pseudo-user {0} [{1} {2}]",
                                            directoryEntry.Name,
                                            directoryEntry.Path,
                                            directoryEntry.Parent.Name);
                                        // A group-class member under the IIS APPPOOL parent is
                                        // kept only by name and SID here; it becomes an
                                        // AppPoolInfo below only if IIS also lists a pool of that
                                        // name. Group-class members under any parent other than
                                        // IIS APPPOOL or NT SERVICE are only traced.
                                        if (directoryEntry.Parent.Name == "IIS APPPOOL")
                                        {
                                            appPoolNames.Add(directoryEntry.Name, sid);
                                        }
                                        else if (directoryEntry.Parent.Name == "NT SERVICE")
                                        {
                                            // Members under NT SERVICE are recorded like users,
                                            // with Account built as parent and name joined by a
                                            // backslash, for example NT SERVICE\SomeService.
                                            accountSet.UserAccounts.Add(
                                                new AccountInfo
                                                    {
                                                        Name = directoryEntry.Name,
                                                        Domain = directoryEntry.Parent.Name,
                                                        Path = directoryEntry.Path,
                                                        Sid = sid,
                                                        Account = string.Format(
                                                            "{0}\\{1}",
                                                            directoryEntry.Parent.Name,
                                                            directoryEntry.Name)
                                                    });
                                        }

                                        break;
                                    case "User":
                                        ConfigurationReplicationTracer.Tracer.WriteVerbose(
                                            "AccountManager::GetAccountsForGroup: Found user {0}",
                                            directoryEntry.Name);
                                        // Users are recorded with the same fields; Domain and the
                                        // first part of Account both come from the parent entry's
                                        // name.
                                        accountSet.UserAccounts.Add(
                                            new AccountInfo
                                                {
                                                    Name = directoryEntry.Name,
                                                    Domain = directoryEntry.Parent.Name,
                                                    Path = directoryEntry.Path,
                                                    Sid = sid,
                                                    Account = string.Format(
                                                        "{0}\\{1}",
                                                        directoryEntry.Parent.Name,
                                                        directoryEntry.Name)
                                                });
                                        break;
                                    default:
                                        // Any other schema class is traced and not recorded.
                                        ConfigurationReplicationTracer.Tracer.WriteVerbose(
                                            "AccountManager::GetAccountsForGroup: Found unrecognised account type {0}",
                                            directoryEntry.SchemaClassName);
                                        break;
                                }
                            }
                        }
                    }

                    // Get the application pools that are actually in use from the list of local app pools
                    foreach (var appPool in iisManager.ApplicationPools)
                    {
                        // Pools are emitted in the order IIS lists them, and only for names also
                        // found in the group. A pool identity in the group with no matching IIS
                        // pool therefore yields no AppPoolInfo.
                        if (appPoolNames.Keys.Contains(appPool.Name))
                        {
                            var sid = appPoolNames[appPool.Name];
                            // Account is rebuilt from the pool name as IIS APPPOOL\name, and the
                            // SID is taken from the group member of that name.
                            appPools.Add(new AppPoolInfo(appPool.Name)
                                             {
                                                 Account = string.Format("IIS APPPOOL\\{0}", appPool.Name), Sid = sid
                                             });
                        }
                    }

                    // Get the web sites that use the app pools and store that information in the AppPoolInfo
                    foreach (var site in iisManager.Sites)
                    {
                        // Each site application whose pool name is a group member has its site id
                        // and virtual path appended to the matching AppPoolInfo.
                        // SynchroniseApplicationPools later uses this list to reassign those
                        // applications.
                        foreach (var webapp in site.Applications.Where(ap => appPoolNames.ContainsKey(ap.AppPool)))
                        {
                            AppPoolInfo appPool = appPools.Where(u => u.Name == webapp.AppPool).FirstOrDefault();
                            appPool.SitesInfo.Add(AppPoolSiteInfo.Create(site.Id, webapp.VirtualPath));
                        }
                    }
                }
                catch (Exception)
                {
                    // On any failure the found group entry is disposed, and the exception is then
                    // rethrown unchanged.
                    if (group != null)
                    {
                        group.Dispose();
                    }

                    throw;
                }
            }

            // This is assigned only after the query completes. When the group does not exist,
            // appPoolNames stays empty, so this list is empty.
            accountSet.ApplicationPools = appPools;

            return accountSet;
        }

        /// <summary>
        /// The start application pool.
        /// </summary>
        /// <param name="appPoolName">
        /// The app pool name.
        /// </param>
        public void StartApplicationPool(string appPoolName)
        {
            iisManager.StartApplicationPool(appPoolName);
        }

        /// <summary>
        /// The synchronise application pools.
        /// </summary>
        /// <param name="groupName">The group name.</param>
        /// <param name="appPool">The application pool.</param>
        public void SynchroniseApplicationPools(string groupName, AppPoolInfo appPool)
        {
            // Uses the existing pool of this name, or creates one running as the pool's Account;
            // localAppPool is the pool that applications are moved to below.
            var localAppPool = iisManager.FindAppPool(appPool.Name) ??
                               iisManager.CreateAppPool(appPool.Name, appPool.Account, null);

            // The pool is stopped whether it was found or just created, and IsStopped records this
            // on the caller's object. StartApplicationPool is the member here that starts a pool
            // again.
            iisManager.StopApplicationPool(appPool.Name);
            appPool.IsStopped = true;

            ConfigurationReplicationTracer.Tracer.WriteVerbose("AccountManager::SynchroniseApplicationPools: Add {0} to group {1}", appPool.Account, groupName);
            // The pool identity, IIS APPPOOL\name as built by GetAccountsForGroup, is added to the
            // target group.
            LocalGroupManager.AddMember(appPool.Account, groupName, true);

            // Each application recorded for the pool is looked up by site id and virtual path.
            // Ones not found are skipped, and only those using a differently named pool are
            // reassigned.
            foreach (var site in appPool.SitesInfo)
            {
                IWebApplication service = iisManager.FindApplication(site.SiteId, site.VirtualPath);
                if (service != null && service.AppPool != appPool.Name)
                {
                    iisManager.SetApplicationPool(service, localAppPool);
                }
            }
        }

        /// <summary>
        /// The synchronise user accounts.
        /// </summary>
        /// <param name="groupName">
        /// The group name.
        /// </param>
        /// <param name="accounts">
        /// The accounts.
        /// </param>
        public void SynchroniseUserAccounts(string groupName, List<AccountInfo> accounts)
        {
            // Except yields current members that are not in the wanted list, judged by
            // AccountInfo's equality. GetAccountsForGroup puts only users and NT SERVICE accounts
            // in UserAccounts, so application pool identities are never removed here.
            IEnumerable<AccountInfo> result = this.GetAccountsForGroup(groupName).UserAccounts.Except(accounts);
            foreach (AccountInfo accountInfo in result)
            {
                ConfigurationReplicationTracer.Tracer.WriteVerbose("AccountManager::SynchroniseUserAccounts: Remove {0} from group {1}", accountInfo.Account, groupName);
                // The removal set is computed from the wanted names as passed in, before
                // CheckAndReplaceAccounts rewrites any of them below.
                LocalGroupManager.RemoveMember(accountInfo.Account, groupName, true);
            }

            foreach (AccountInfo account in accounts)
            {
                // Only for the group named exactly ObrotroStoreFrontAdministrators
                // (case-sensitive) is each name rewritten against ObrotroClusterMembers, and the
                // new name is written back into the caller's AccountInfo.
                if (groupName.Equals("ObrotroStoreFrontAdministrators"))
                {
                    ConfigurationReplicationTracer.Tracer.WriteVerbose(
                        "AccountManager::SynchroniseUserAccounts: Will check account name {0}",
                        account.Account);
                    account.Account = CheckAndReplaceAccounts(account.Account, "ObrotroClusterMembers");
                }

                ConfigurationReplicationTracer.Tracer.WriteVerbose(
                    "AccountManager::SynchroniseUserAccounts: Add {0} to group {1}",
                    account.Account,
                    groupName);
                // Every wanted account is added, including accounts already in the group.
                LocalGroupManager.AddMember(account.Account, groupName, true);
            }
        }

        /// <summary>
        /// Checks the and replace accounts.
        /// </summary>
        /// <param name="accountName">Name of the account.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns>Replaced account name</returns>
        public string CheckAndReplaceAccounts(string accountName, string groupName)
        {
            // Names without a backslash come back unchanged. For NODE1\svc on a machine whose user
            // domain is CORP, it checks whether CORP\NODE1$ is a member of groupName, ignoring
            // case. If so it returns the local machine name followed by \svc; otherwise it returns
            // NODE1\svc.
            int yindex = accountName.IndexOf("\\");

            if (yindex != -1)
            {
                string machine = Environment.UserDomainName + "\\" + accountName.Substring(0, yindex) + "$";
                ConfigurationReplicationTracer.Tracer.WriteVerbose("Will check name {0} is memeber of {1}", machine, groupName);
                // The group's members are fetched on every call, so each rewritten account costs
                // one membership lookup.
                IList<string> test = LocalGroupManager.GetMembers(groupName);
                if (test.Contains(machine, StringComparer.OrdinalIgnoreCase))
                {
                    var siteId = accountName.Substring(yindex + 1);
                    accountName = Environment.MachineName + "\\" + siteId;
                }
            }

            ConfigurationReplicationTracer.Tracer.WriteVerbose("AccountManager::CheckAndReplaceAccounts: Will return name {0}", accountName);
            return accountName;
        }

        /// <summary>
        /// The synchronise user accounts.
        /// </summary>
        /// <param name="groupName">
        /// The group name.
        /// </param>
        /// <param name="accounts">
        /// The accounts.
        /// </param>
        /// <param name="appPools">
        /// The app pools.
        /// </param>
        public void SynchroniseUserAccounts(
            string groupName,
            List<AccountInfo> accounts,
            List<AppPoolInfo> appPools)
        {
            // Each pool becomes an AccountInfo carrying only Account and Name. These are appended
            // to the caller's own list, so that list grows by one entry per pool before the other
            // overload adds and removes against it.
            List<AccountInfo> poolAccount =
                appPools.Select(
                    appPool => new AccountInfo { Account = appPool.Account, Name = appPool.Name }).ToList();
            accounts.AddRange(poolAccount);
            this.SynchroniseUserAccounts(groupName, accounts);
        }

        /// <summary>
        /// Converts a byte array to a string Sid.
        /// </summary>
        /// <param name="sidBytes">
        /// The Sid bytes to convert.
        /// </param>
        /// <returns>
        /// The string Sid.
        /// </returns>
        private static string ConvertByteToStringSid(byte[] sidBytes)
        {
            // Builds S-, then byte 0, then an authority part, then a count of 32-bit values read
            // from byte 7. Any index past the end of the array, or a null array, falls into the
            // catch and yields an empty string.
            StringBuilder strSid = new StringBuilder();
            strSid.Append("S-");

            try
            {
                // Next byte is the revision.
                strSid.Append(sidBytes[0].ToString());

                // When byte 5 or byte 6 is non-zero, the part is formatted from bytes 1 to 6
                // through the format string below. Otherwise bytes 1 to 4 are combined low byte
                // first: 5,0,0,0 gives 5 and 0,1,0,0 gives 256.
                if (sidBytes[6] != 0 || sidBytes[5] != 0)
                {
                    string rid =
                        string.Format(
                            "0x{0:2x}{1:2x}{2:2x}{3:2x}{4:2x}{5:2x}",
                            (short)sidBytes[1],
                            (short)sidBytes[2],
                            (short)sidBytes[3],
                            (short)sidBytes[4],
                            (short)sidBytes[5],
                            (short)sidBytes[6]);
                    strSid.Append("-");
                    strSid.Append(rid);
                }
                else
                {
                    long rid = sidBytes[1] + (sidBytes[2] << 8) + (sidBytes[3] << 16) + (sidBytes[4] << 24);
                    strSid.Append("-");
                    strSid.Append(rid.ToString());
                }

                // Byte 7 gives how many values follow. For a count of 2 the loop reads four bytes
                // at offsets 8 and 12, so the array needs at least 16 bytes.
                int subAuthorityCount = Convert.ToInt32(sidBytes[7]);

                // Iterate the remainder of the SID and append; they are 32 bit quantities
                for (int j = 0; j < subAuthorityCount; j++)
                {
                    int i = 8 + (j * 4);
                    // BitConverter reads the four bytes in the machine's byte order.
                    uint subAuthority = BitConverter.ToUInt32(sidBytes, i);
                    strSid.Append("-");
                    strSid.Append(subAuthority.ToString());
                }
            }
            catch
            {
                // Any failure, such as too few bytes for the count, returns an empty string rather
                // than a partly built SID.
                return string.Empty;
            }

            return strSid.ToString();
        }
    }
}
