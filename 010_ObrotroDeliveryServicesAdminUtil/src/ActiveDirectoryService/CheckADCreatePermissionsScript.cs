/*
 * Decides whether the current Windows user may create child objects in one Active Directory
 * container by reading that container's access rules. The container is given either as a
 * distinguished name, bound over LDAP, or as an existing ADDirectoryEntryModel. Run calls
 * GetRefreshedDirectoryEntry to get a freshly loaded entry, then walks its rules. Only rules
 * granting CreateChild or GenericAll to the user's own SID, or to a group the user is in that is
 * outside the builtin set, affect the answer. Failures are logged and rethrown; a normal finish
 * returns the computed flag.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    public sealed class CheckADCreatePermissionsScript
    {
        /// <summary>
        /// Filled once by the static constructor and read by Run to spot builtin well-known SIDs,
        /// whose rules are ignored.
        /// </summary>
        private static readonly List<WellKnownSidType> BuiltinSids;
                                                               
        /// <summary>
        /// Exactly one of these two fields is set, depending on which constructor ran, and
        /// GetRefreshedDirectoryEntry branches on whether the model is null.
        /// </summary>
        private readonly string _containerDn;            
        private readonly ADDirectoryEntryModel _directoryEntry;

        static CheckADCreatePermissionsScript()
        {
            BuiltinSids = new List<WellKnownSidType>();
            // Adds every WellKnownSidType value in two contiguous ranges of the enum. The loops
            // rely on the enum's numeric order, so values lying between the two ranges are left
            // out.
            for (var sidType = WellKnownSidType.BuiltinAdministratorsSid; sidType <= WellKnownSidType.BuiltinNetworkConfigurationOperatorsSid; sidType++)
            {
                BuiltinSids.Add(sidType);
            }

            for (var sidType = WellKnownSidType.BuiltinIncomingForestTrustBuildersSid; sidType <= WellKnownSidType.WinBuiltinTerminalServerLicenseServersSid; sidType++)
            {
                BuiltinSids.Add(sidType);
            }
        }

        public CheckADCreatePermissionsScript(string containerDN)
        {
            // An empty string is rejected as well as null, and both raise ArgumentNullException.
            if (string.IsNullOrEmpty(containerDN))
            {
                throw new ArgumentNullException("containerDN");
            }
            _containerDn = containerDN;
        }

        public CheckADCreatePermissionsScript(ADDirectoryEntryModel directoryEntry)
        {
            if (directoryEntry == null)
            {
                throw new ArgumentNullException("directoryEntry");
            }
            _directoryEntry = directoryEntry;
        }

        public bool Run()
        {
            bool privilege = false;

            try
            {
                Logger.TraceInfo("Start of check for create AD account permissions");

                // The using block disposes the returned entry at the end, and that includes the
                // entry held by a passed-in ADDirectoryEntryModel.
                using (var container = GetRefreshedDirectoryEntry())
                {
                    Logger.TraceInfo("Obtaining current user details");
                    WindowsIdentity currentUserIdentity = WindowsIdentity.GetCurrent();
                    if (currentUserIdentity == null)
                    {
                        throw new InvalidOperationException("WindowsIdentity.GetCurrent() returned null");
                    }
                    Logger.TraceInfo("User id: {0}", currentUserIdentity.Name);

                    var sidUser = currentUserIdentity.User;
                    if (sidUser == null)
                    {
                        throw new InvalidOperationException("currentUserIdentity.User is null");
                    }
                    Logger.TraceInfo("SID: {0}", sidUser.Value);

                    var windowsPrincipal = new WindowsPrincipal(currentUserIdentity);

                    Logger.TraceInfo("Enumerating rules for container");
                    // Requests both explicit and inherited rules, with identities as
                    // SecurityIdentifier, so each one can be compared with the user's SID and
                    // group memberships.
                    AuthorizationRuleCollection accessRules = container.ObjectSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));
                    Logger.TraceInfo("Obtained {0} rules", accessRules.Count);

                    // Rules are read in the order returned. A relevant Allow only sets the flag
                    // and keeps looping, while the first relevant Deny ends the loop with false. A
                    // relevant Allow followed by a relevant Deny gives false; a Deny first stops
                    // at once, also with false; and when no rule is relevant, the initial false
                    // stands.
                    foreach (ActiveDirectoryAccessRule accessRule in accessRules)
                    {
                        ActiveDirectoryRights adRights = accessRule.ActiveDirectoryRights;

                        // Either right is enough. A rule holding neither, such as ReadProperty
                        // alone, is skipped without any logging.
                        if ((adRights & ActiveDirectoryRights.CreateChild) == ActiveDirectoryRights.CreateChild ||
                            (adRights & ActiveDirectoryRights.GenericAll) == ActiveDirectoryRights.GenericAll)
                        {
                            Logger.TraceInfo("Found GenericAll or CreateChild rule. Checking if relevent to current user");
                            Logger.TraceInfo("Rights: {0}", adRights.ToString());
                            Logger.TraceInfo("Access type: {0}", accessRule.AccessControlType);

                            var identifier = new SecurityIdentifier(accessRule.IdentityReference.Value);
                            Logger.TraceInfo("Applies to: {0}", identifier.Value);
                            // isLocal is true when the SID matches any of the builtin types
                            // collected in the static constructor.
                            var isLocal = BuiltinSids.Any(sid => identifier.IsWellKnown(sid));
                            var isInRole = windowsPrincipal.IsInRole(identifier);

                            // Covers a rule that names the user's own SID rather than a group.
                            var isUser = identifier.Value.Equals(sidUser.Value, StringComparison.OrdinalIgnoreCase);

                            Logger.TraceInfo("Local: {0}, InRole: {1}, User: {2}", isLocal, isInRole, isUser);

                            //Rule is relevent to current user because :
                            // - the identity is not well known meaning it is
                            //    a user or group and the user is part of that group
                            // - the identity is the current user
                            bool isRelevent = !isLocal && (isInRole || isUser);
                            if (isRelevent)
                            {
                                Logger.TraceInfo("Rule is relevent to current user");


                                var isAllow = accessRule.AccessControlType == AccessControlType.Allow;

                                if (!isAllow)
                                {
                                    //If this rule denies permission then we know the result
                                    //therefore we can stop the check
                                    privilege = false;
                                    Logger.TraceInfo("Rule denies privilege. Exiting rule check");
                                    break;
                                }

                                privilege = true;
                                Logger.TraceInfo("Rule allows privilege.");
                            }
                            else
                            {
                                Logger.TraceInfo("Rule not relevent");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at info level and rethrown unchanged, so callers see the original
                // exception and get no result.
                Logger.TraceInfo("An error occurred evaluating AD create object permission\n{0}", ex);
                throw;
            }

            Logger.TraceInfo("End of check for create AD permissions. User privilege: {0}", privilege);

            return privilege;
        }

        /// <summary>
        /// Both branches call RefreshCache, which loads the entry's attributes from the directory.
        /// A bad path or an unreachable server therefore fails here, inside Run's try block.
        /// </summary>
        private DirectoryEntry GetRefreshedDirectoryEntry()
        {
            DirectoryEntry entry;

            if (_directoryEntry == null)
            {
                Logger.TraceInfo("Binding to AD container: {0}", _containerDn);

                entry = new DirectoryEntry(("LDAP://" + _containerDn));
                entry.RefreshCache();

                Logger.TraceInfo("Binding successful");
            }
            else
            {
                entry = _directoryEntry.DirectoryEntry;
                entry.RefreshCache();
            }

            return entry;
        }
    }
}
