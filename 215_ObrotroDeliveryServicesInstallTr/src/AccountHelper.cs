/*
 * Runs install-time tasks that manage Windows local groups and look up the localized names of
 * built-in security principals. Each public task takes only the engine, reads its inputs from
 * string keys in engine.PropertyStore and calls LocalGroupManager. It writes a string result code
 * under its own result key instead of returning a value or letting exceptions escape. Any
 * exception is caught, logged with its stack trace and turned into "-1". The two name-lookup tasks
 * depend on the SID-translating properties at the end of the class, which resolve well-known SIDs
 * into account names in the machine's own language.
 */
using System;
using System.Security.Principal;
using Obrotro.Cxmi.Core;
using Obrotro.Cxmi.Common;
using Obrotro.DeliveryServices.Framework.Utilities;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    /// <summary>
    /// Stateless: all data passes through the engine's property store, so callers chain tasks by
    /// setting input keys before a call and reading result keys after it.
    /// </summary>
    public static class AccountHelper
    {
        /// <summary>
        /// Every failure constant is "-1". Each task writes its own constant to its own result key,
        /// so the result key, not the value, tells which task failed.
        /// </summary>
        const string CREATE_ACCOUNTGROUP_ERROR = "-1";
        const string DELETE_ACCOUNTGROUP_ERROR = "-1";
        const string ADD_ACCOUNTGROUP_ERROR = "-1";
        const string COPYMEMBERS_SRCGROUP_DESTGROUP_ERROR = "-1";
        const string GETLOCNAME_OF_ADMINSGROUP_ERROR = "-1";
        const string GETLOCNAME_OF_LOCALSYSTEMACCOUNT_ERROR = "-1";

        // Input Parameters
        const string GroupName = "AccountHelper.GroupName";
        /// <summary>
        /// GroupName above is read by CreateAccountGroup, DeleteAccountGroup and
        /// AddAccountToLocalGroup. A value set for one task stays in the store and is seen by the
        /// next one unless it is reassigned.
        /// </summary>
        const string GroupDescription = "AccountHelper.GroupDesc";
        /// <summary>
        /// Public, unlike the other keys, so code outside this class can put the account name into
        /// the store under the same key.
        /// </summary>
        public const string AccountName = "AccountHelper.AccountName";
        const string SourceGroup = "AccountHelper.SourceGroup";
        const string DestGroup = "AccountHelper.DestGroup";
        /// <summary>
        /// This key and LocalSystemAccountName are written, not read, by the lookup tasks below.
        /// Later steps read the resolved names from them.
        /// </summary>
        const string AdministratorsGroupName = "AccountHelper.AdministratorsGroupName";
        const string LocalSystemAccountName = "AccountHelper.LocalSystemAccountName";

        // Output Values
        const string ResultCreateAccountGroup = "AccountHelper.CreateAccountGroupResult";
        /// <summary>
        /// Result values are decimal strings. Besides "0" and "-1", the create and add tasks have
        /// their own "already done" codes, 1379 and 1378.
        /// </summary>
        const string ResultDeleteAccountGroup = "AccountHelper.DeleteAccountGroupResult";
        const string ResultAddAccountToLocalGroup = "AccountHelper.AddAccountToLocalGroupResult";
        const string ResultAddMembersfromAnotherGroup = "AccountHelper.AddMembersfromAnotherGroupResult";
        const string ResultGetLocNameOfAdministratorsGroup = "AccountHelper.GetLocNameOfAdministratorsGroupResult";
        const string ResultGetLocNameOfLocalSystemAccount = "AccountHelper.GetLocNameOfLocalSystemAccountResult";
        /// <summary>
        /// This flag and ResultDestGroupNotPresent hold "0" or "1". They are separate from
        /// ResultAddMembersfromAnotherGroup, which a missing group leaves at "".
        /// </summary>
        const string ResultSrcGroupNotPresent = "AccountHelper.ResultSrcGroupNotPresent";
        const string ResultDestGroupNotPresent = "AccountHelper.ResultDestGroupNotPresent";

        /// <summary>
        /// Creates an account group if it does not exists.
        /// Input Parameters: Group Name, Group Description.
        /// Return values: 0: Success, -1: Failure
        /// </summary>
        public static void CreateAccountGroup(Obrotro.Cxmi.Core.Engine engine)
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, "CreateAccountGroup:starts");
            string groupName = engine.PropertyStore[GroupName];
            string groupDesc = engine.PropertyStore[GroupDescription];
            // Cleared before any work so a code from an earlier call is never read as this call's
            // outcome. Every path below then overwrites it.
            engine.PropertyStore[ResultCreateAccountGroup] = "";
            CxmiLog.Instance.Write(LogCategory.Verbose, "CreateAccountGroup:GroupName={0} GroupDesc={1}", groupName, groupDesc);
            try
            {
                // Only null is rejected here, and the throw is caught below and becomes "-1". An
                // empty string passes on to LocalGroupManager.
                if (null == groupName)
                    throw new ArgumentNullException("groupName is empty.");

                if (LocalGroupManager.GroupExists(groupName))
                {
                    CxmiLog.Instance.Write(LogCategory.Verbose, "CreateAccountGroup: Group: {0} already exists, do nothing...", groupName);
                    // An existing group yields 1379 rather than 0, so callers can tell "already
                    // there" from "just created". The early return skips the "ends" log line.
                    engine.PropertyStore[ResultCreateAccountGroup] = 1379.ToString();
                    return;
                }
                else
                {
                    // A false return from CreateGroup becomes "-1" without an exception. An
                    // exception from it becomes "-1" through the catch block.
                    if (LocalGroupManager.CreateGroup(groupName, groupDesc, true))
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, "CreateAccountGroup: Created Group: {0} [{1}]", groupName, groupDesc);
                        engine.PropertyStore[ResultCreateAccountGroup] = 0.ToString();
                    }
                    else
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, "CreateAccountGroup: Error creating group: {0} [{1}]. Group was not created!", groupName, groupDesc);
                        engine.PropertyStore[ResultCreateAccountGroup] = CREATE_ACCOUNTGROUP_ERROR;
                    }
                }
            }
            catch (Exception ex)
            {
                // Null input, a failed existence check and an exception thrown while creating all
                // end here with the same "-1".
                engine.PropertyStore[ResultCreateAccountGroup] = CREATE_ACCOUNTGROUP_ERROR;
                CxmiLog.Instance.Write(LogCategory.Error, "[AccountHelper::CreateAccountGroup] Exception caught creating account group: {0} [{1}: {2}{3}{4}{5}]",
                                       groupName, groupDesc, Environment.NewLine, ex.Message, Environment.NewLine, ex.StackTrace);
            }
            CxmiLog.Instance.Write(LogCategory.Verbose, "CreateAccountGroup:ends");
        }

        /// <summary>
        /// Deletes an account group if it exists.
        /// Input Parameters: Group Name.
        /// Return values: 0: Success, -1: Failure
        /// </summary>
        public static void DeleteAccountGroup(Obrotro.Cxmi.Core.Engine engine)
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, "DeleteAccountGroup:starts");
            string groupName = engine.PropertyStore[GroupName];
            // Cleared at entry. If the group does not exist, no later step writes to it, so it
            // stays "".
            engine.PropertyStore[ResultDeleteAccountGroup] = "";
            CxmiLog.Instance.Write(LogCategory.Verbose, "DeleteAccountGroup:GroupName={0}", groupName);
            try
            {
                if (null == groupName)
                    throw new ArgumentNullException("groupName is empty.");

                // Deletes only a group that is present. A missing group is not treated as an
                // error.
                if (LocalGroupManager.GroupExists(groupName))
                {
                    CxmiLog.Instance.Write(LogCategory.Verbose, "DeleteAccountGroup: Group: {0} exists, Will delete it.", groupName);
                    if (LocalGroupManager.DeleteGroup(groupName, true))
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, "DeleteAccountGroup: Deleted Group: {0}", groupName);
                        engine.PropertyStore[ResultDeleteAccountGroup] = 0.ToString();
                    }
                    else
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, "DeleteAccountGroup: Error deleting group: {0}. Group was not deleted!", groupName);
                        engine.PropertyStore[ResultDeleteAccountGroup] = DELETE_ACCOUNTGROUP_ERROR;
                    }
                }
                else
                {
                    // On this path the result key stays "" rather than "0" or "-1". Callers
                    // testing for "0" will not see success here.
                    CxmiLog.Instance.Write(LogCategory.Verbose, "DeleteAccountGroup:GroupName={0} does not exist. Nothing to do!!!", groupName);
                }
            }
            catch (Exception ex)
            {
                engine.PropertyStore[ResultDeleteAccountGroup] = DELETE_ACCOUNTGROUP_ERROR;
                CxmiLog.Instance.Write(LogCategory.Error, "[AccountHelper::DeleteAccountGroup] Exception caught deleting account group: {0}: {1}{2}{3}{4}",
                                       groupName, Environment.NewLine, ex.Message, Environment.NewLine, ex.StackTrace);
            }
            CxmiLog.Instance.Write(LogCategory.Verbose, "DeleteAccountGroup:ends");
        }

        /// <summary>
        /// Adds an account to the local group if not already present.
        /// Input Parameters: Account Name, Group Name.
        /// Return values: 0: Success, -1: Failure
        /// </summary>
        public static void AddAccountToLocalGroup(Obrotro.Cxmi.Core.Engine engine)
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, "AddAccountToLocalGroup:starts");
            string accountName = engine.PropertyStore[AccountName];
            string groupName = engine.PropertyStore[GroupName];
            // Cleared so that an early return or exception can't leave a previous call's code in
            // place.
            engine.PropertyStore[ResultAddAccountToLocalGroup] = "";
            CxmiLog.Instance.Write(LogCategory.Verbose, "AddAccountToLocalGroup:AccountName={0} GroupName={1}", accountName, groupName);
            try
            {
                // Both inputs are checked before any group call, so a null in either one makes no
                // change and yields "-1".
                if (null == accountName)
                    throw new ArgumentNullException("accountName is empty.");
                if (null == groupName)
                    throw new ArgumentNullException("groupName is empty.");

                if (LocalGroupManager.IsMemberOfLocalGroup(accountName, groupName))
                {
                    CxmiLog.Instance.Write(LogCategory.Verbose, "AddAccountToLocalGroup: Account:{0} already exists in the group: {1}, do nothing...", accountName, groupName);
                    // An account that is already a member yields 1378, so callers can tell it
                    // apart from a fresh add ("0"). The method returns before the "ends" log.
                    engine.PropertyStore[ResultAddAccountToLocalGroup] = 1378.ToString();
                    return;
                }
                else
                {
                    // Membership is checked first, so AddMember is only called for accounts not
                    // yet in the group.
                    if (LocalGroupManager.AddMember(accountName, groupName, true))
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, "AddAccountToLocalGroup: Added account: {0} to group: {1} ]", accountName, groupName);
                        engine.PropertyStore[ResultAddAccountToLocalGroup] = 0.ToString();
                    }
                    else
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, "AddAccountToLocalGroup: Error adding account: {0} to group: {1}!", accountName, groupName);
                        engine.PropertyStore[ResultAddAccountToLocalGroup] = ADD_ACCOUNTGROUP_ERROR;
                    }
                }
            }
            catch (Exception ex)
            {
                engine.PropertyStore[ResultAddAccountToLocalGroup] = ADD_ACCOUNTGROUP_ERROR;
                CxmiLog.Instance.Write(LogCategory.Error, "[AccountHelper::AddAccountToLocalGroup] Exception caught adding account: {0} to group: {1}: {2}{3}{4}{5}",
                                       accountName, groupName, Environment.NewLine, ex.Message, Environment.NewLine, ex.StackTrace);
            }
            CxmiLog.Instance.Write(LogCategory.Verbose, "AddAccountToLocalGroup:ends");
        }

        /// <summary>
        /// Copies users of one group to another account group if not already present.
        /// Input Parameters: Source Group Name, Dest Group Name.
        /// Return values: 0: Success, -1: Failure
        /// </summary>
        public static void AddMembersfromAnotherGroup(Obrotro.Cxmi.Core.Engine engine)
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, "AddMembersfromAnotherGroup:starts");
            string sourceGroup = engine.PropertyStore[SourceGroup];
            string destGroup = engine.PropertyStore[DestGroup];
            engine.PropertyStore[ResultAddMembersfromAnotherGroup] = "";
            // Both flags are reset to "0" on every call, so a "1" left by an earlier run can't be
            // mistaken for this run's result.
            engine.PropertyStore[ResultSrcGroupNotPresent] = "0";
            engine.PropertyStore[ResultDestGroupNotPresent] = "0";
            CxmiLog.Instance.Write(LogCategory.Verbose, "AddMembersfromAnotherGroup:sourceGroup={0} destGroup={1}", sourceGroup, destGroup);
            try
            {
                if (null == sourceGroup)
                    throw new ArgumentNullException("sourceGroup is empty.");
                if (null == destGroup)
                    throw new ArgumentNullException("destGroup is empty.");

                // The source group is checked before the destination. If both are missing, only
                // ResultSrcGroupNotPresent becomes "1" and the destination is never checked.
                if (!LocalGroupManager.GroupExists(sourceGroup))
                {
                    CxmiLog.Instance.Write(LogCategory.Verbose, "AddMembersfromAnotherGroup: Source group:{0} does not exist, do nothing...", sourceGroup);
                    // The method returns with the main result still "". Callers must read this
                    // flag to learn why nothing was copied.
                    engine.PropertyStore[ResultSrcGroupNotPresent] = "1";
                    return;
                }
                else if (!LocalGroupManager.GroupExists(destGroup))
                {
                    CxmiLog.Instance.Write(LogCategory.Verbose, "AddMembersfromAnotherGroup: Destination group:{0} does not exist, do nothing...", destGroup);
                    engine.PropertyStore[ResultDestGroupNotPresent] = "1";
                    return;
                }
                else
                {
                    Boolean isSuccess = false;
                    // The member list is taken once before the loop. Accounts already in the
                    // destination are skipped one at a time rather than filtered out beforehand.
                    IList<string> accountlist = LocalGroupManager.GetMembers(sourceGroup);
                    if (accountlist.Count > 0)
                    {
                        foreach (string account in accountlist)
                        {
                            CxmiLog.Instance.Write(LogCategory.Verbose, "AddMembersfromAnotherGroup: Attempting to add account:{0} to group:{1}", account, destGroup);
                            // Checked per account so that members already in the destination are
                            // left alone and not re-added.
                            if (!LocalGroupManager.IsMemberOfLocalGroup(account, destGroup))
                            {
                                LocalGroupManager.AddMember(account, destGroup, true);
                                CxmiLog.Instance.Write(LogCategory.Verbose, "AddMembersfromAnotherGroup: Account:{0} was successfully added to the group:{1}",
                                                              account, destGroup);
                                // Tracks whether at least one account was added in this call.
                                isSuccess = true;
                            }
                            else
                            {
                                CxmiLog.Instance.Write(LogCategory.Verbose, "AddMembersfromAnotherGroup: Account:{0} already exists in the group: {1}, do nothing...",
                                                              account, destGroup);
                            }
                        }
                        // "0" is written only if at least one account was added. For example, with
                        // source {A, B} and destination {A}, B is added and the result is "0".
                        // With destination {A, B} nothing is added and the result stays "".
                        if (isSuccess)
                        {
                            engine.PropertyStore[ResultAddMembersfromAnotherGroup] = 0.ToString();
                        }
                    }
                    else
                    {
                        // An empty source group also leaves the result at "", just as when every
                        // member was already present.
                        CxmiLog.Instance.Write(LogCategory.Verbose, "AddMembersfromAnotherGroup: Source group:{0} does not contain any members, do nothing...", sourceGroup);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception partway through the loop keeps the accounts already added to the
                // destination, yet the whole call reports "-1".
                engine.PropertyStore[ResultAddMembersfromAnotherGroup] = COPYMEMBERS_SRCGROUP_DESTGROUP_ERROR;
                CxmiLog.Instance.Write(LogCategory.Error, "[AccountHelper::AddMembersfromAnotherGroup] Exception caught adding members of group: {0} to group: {1}: {2}{3}{4}{5}",
                                       sourceGroup, destGroup, Environment.NewLine, ex.Message, Environment.NewLine, ex.StackTrace);
            }
            CxmiLog.Instance.Write(LogCategory.Verbose, "AddMembersfromAnotherGroup:ends");
        }

        /// <summary>
        /// Get localized name of Administrators group
        /// </summary>
        public static void GetLocNameOfAdministratorsGroup(Obrotro.Cxmi.Core.Engine engine)
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, "GetLocNameOfAdministratorsGroup:starts");
            // Preset to "0" (success), unlike the group tasks, which start from "". Only the catch
            // block changes it.
            engine.PropertyStore[ResultGetLocNameOfAdministratorsGroup] = "0";
            try
            {
                // Each read of the property does a new SID-to-name translation. This is the call
                // that can throw, for example if the SID can't be mapped.
                String adminGroupName = AccountHelper.LocalAdministratorsGroup.Value;
                // The translated name has the form "DOMAIN\Name", for example
                // "BUILTIN\Administrators". Everything up to and including the first backslash is
                // dropped, giving "Administrators". A name with no backslash is kept whole.
                int index = adminGroupName.IndexOf("\\");
                if (-1 != index)
                {
                    adminGroupName = adminGroupName.Substring((index + 1));
                }
                CxmiLog.Instance.Write(LogCategory.Verbose, "GetLocNameOfAdministratorsGroup: Localized name of Administrators group is:{0}", adminGroupName);
                // Only the bare group name is stored, in the machine's language. Later tasks can
                // then pass it as a group name without depending on the English spelling.
                engine.PropertyStore[AdministratorsGroupName] = adminGroupName;
            }
            catch (Exception ex)
            {
                engine.PropertyStore[ResultGetLocNameOfAdministratorsGroup] = GETLOCNAME_OF_ADMINSGROUP_ERROR;
                CxmiLog.Instance.Write(LogCategory.Error, "[AccountHelper::GetLocNameOfAdministratorsGroup] Exception caught retrieving the localized name of Administrators group:{0}{1}{2}{3}",
                                       Environment.NewLine, ex.Message, Environment.NewLine, ex.StackTrace);
            }
            CxmiLog.Instance.Write(LogCategory.Verbose, "GetLocNameOfAdministratorsGroup:ends");
        }

        /// <summary>
        /// Get localized name of NT AUTHORITY\SYSTEM account
        /// </summary>
        public static void GetLocNameOfLocalSystemAccount(Obrotro.Cxmi.Core.Engine engine)
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, "GetLocNameOfLocalSystemAccount:starts");
            // Preset to "0" and overwritten with "-1" only if the lookup throws.
            engine.PropertyStore[ResultGetLocNameOfLocalSystemAccount] = "0";
            try
            {
                // Unlike the administrators lookup, no prefix is stripped. The full
                // "authority\name" form is stored as translated.
                String systemAccountName = AccountHelper.LocalSystemAccount.Value;
                CxmiLog.Instance.Write(LogCategory.Verbose, "GetLocNameOfLocalSystemAccount: Localized name of NT AUTHORITY\\SYSTEM account is:{0}", systemAccountName);
                // The name goes into the store under LocalSystemAccountName for later tasks. The
                // result key keeps its preset "0".
                engine.PropertyStore[LocalSystemAccountName] = systemAccountName;
            }
            catch (Exception ex)
            {
                engine.PropertyStore[ResultGetLocNameOfLocalSystemAccount] = GETLOCNAME_OF_LOCALSYSTEMACCOUNT_ERROR;
                CxmiLog.Instance.Write(LogCategory.Error, "[AccountHelper::GetLocNameOfLocalSystemAccount] Exception caught retrieving the localized name of NTAUTHORITY\\SYSTEM account:{0}{1}{2}{3}",
                                       Environment.NewLine, ex.Message, Environment.NewLine, ex.StackTrace);
            }
            CxmiLog.Instance.Write(LogCategory.Verbose, "GetLocNameOfLocalSystemAccount:ends");
        }

        /// <summary>
        /// Gets the locale name of the host machine's Administrators group
        /// </summary>
        public static NTAccount LocalAdministratorsGroup
        {
            // Builds the SID and translates it on every access, with no caching. A translation
            // failure surfaces as an exception in the caller.
            get
            {
                // The domain SID is null because the built-in Administrators SID is defined
                // outside any domain. The SID is the same on every machine, but its translated
                // name is localized.
                SecurityIdentifier administratorsGroup =
                    new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                // Translate returns an IdentityReference, and "as" narrows it to NTAccount so
                // callers can read Value.
                return administratorsGroup.Translate(typeof(NTAccount)) as NTAccount;
            }
        }

        /// <summary>
        /// Gets the host machine's LocalSystem account (NT AUTHORITY\SYSTEM)
        /// </summary>
        public static NTAccount LocalSystemAccount
        {
            // Like LocalAdministratorsGroup, this translates afresh on each access.
            get
            {
                // LocalSystemSid is a fixed well-known SID that needs no domain, hence the null
                // second argument. Only its display name varies by language.
                SecurityIdentifier systemAccount =
                    new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                // The Value returned keeps its authority prefix. GetLocNameOfLocalSystemAccount
                // stores it unchanged.
                return systemAccount.Translate(typeof(NTAccount)) as NTAccount;
            }
        }
    }
}
