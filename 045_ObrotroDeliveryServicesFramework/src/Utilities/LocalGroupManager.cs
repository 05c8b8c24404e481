using System;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    /// <summary>
    /// Wrapper for Native API LocalGroup
    /// </summary>
    public static class LocalGroupManager
    {
        /// <summary>
        /// Api was successful
        /// </summary>
        public const int NERR_Success = 0;

        /// <summary>
        /// "The Group does not exist"
        /// </summary>
        public const int NERR_GroupNotFound = 2220;

        /// <summary>
        /// Access is denied.
        /// </summary>
        public const int ERROR_ACCESS_DENIED = 5;

        /// <summary>
        /// "This computer name is invalid."
        /// </summary>
        public const int NERR_InvalidComputer = 2351;

        /// <summary>
        /// "This operation must be performed on the primary domain controller of the domain to which <server-name> belongs,
        /// but that computer is not available."
        /// </summary>
        public const int NERR_NotPrimary = 2226;

        /// <summary>
        /// Alias does not exist.
        /// </summary>
        public const int ERROR_NO_SUCH_ALIAS = 1376;

        /// <summary>
        /// Specified sid is not located in the account database.
        /// </summary>
        public const int ERROR_MEMBER_NOT_IN_ALIAS = 1377;

        /// <summary>
        /// Specified sid is already a member of the alias.
        /// </summary>
        public const int ERROR_MEMBER_IN_ALIAS = 1378;

        /// <summary>
        /// An attempt was made to create an alias with a name that already exists.
        /// </summary>
        public const int ERROR_ALIAS_EXISTS = 1379;

        /// <summary>
        /// No such member exists.
        /// </summary>
        public const int ERROR_NO_SUCH_MEMBER = 1387;

        /// <summary>
        /// Cannot change built-in administrator's group membership.
        /// </summary>
        public const int ERROR_INVALID_MEMBER = 1388;

        /// <summary>
        /// Level 1 takes a LOCALGROUP_INFO_1, name plus comment. A null servername targets the
        /// local machine.
        /// </summary>
        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupAdd(
            [MarshalAs(UnmanagedType.LPWStr)] string servername,
            Int32 level,
            ref LOCALGROUP_INFO_1 buf,
            out UInt32 param_err);

        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupDel([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string groupname);

        /// <summary>
        /// The ref struct passes a single entry, so totalentries must be 1 for these calls.
        /// </summary>
        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupAddMembers(
              [MarshalAs(UnmanagedType.LPWStr)] string servername,
              [MarshalAs(UnmanagedType.LPWStr)] string groupname,
              Int32 level,
              ref LOCALGROUP_MEMBERS_INFO_3 buf,
              Int32 totalentries);

        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupDelMembers(
            [MarshalAs(UnmanagedType.LPWStr)] string servername,
            [MarshalAs(UnmanagedType.LPWStr)] string groupname,
            Int32 level,
            ref LOCALGROUP_MEMBERS_INFO_3 buf,
            Int32 totalentries);

        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupGetMembers(
            [MarshalAs(UnmanagedType.LPWStr)] string servername,
            [MarshalAs(UnmanagedType.LPWStr)] string localgroupname,
            Int32 level, 
            out IntPtr bufptr,
            int prefmaxlen,
            out Int32 entriesread,
            out Int32 totalentries,
            ref Int32 resume_handle);

        /// <summary>
        /// Buffers returned by NetLocalGroupGetMembers must be released with this call, not with
        /// Marshal.FreeHGlobal.
        /// </summary>
        [DllImport("NetAPI32.dll", SetLastError = true)]
        public static extern Int32 NetApiBufferFree(IntPtr Buffer);

        /// <summary>
        /// Get the members of a group
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public static System.Collections.Generic.IList<string> GetMembers(string groupName)
        {
            System.Collections.Generic.List<String> members = new System.Collections.Generic.List<string>();

            IntPtr resultBuffer = IntPtr.Zero;
            try
            {
                Int32 entriesRead;
                Int32 totalEntries;
                // Only one call is made and resumeHandle is never passed back in. This works
                // because prefmaxlen -1 asks for the whole list in one buffer; the code does not
                // check for ERROR_MORE_DATA.
                Int32 resumeHandle = 0;
                // Retrieve the restricted local group members length by level 3.
                int status = NetLocalGroupGetMembers(
                    null, //server name
                    groupName, //group name
                    3, //level
                    out resultBuffer, //member buffer
                    -1, //defaults to the max length
                    out entriesRead, //retrieved count
                    out totalEntries, //total count
                    ref resumeHandle);  //resume

                // Any failure, including a group that does not exist, gives an empty list, so
                // callers cannot tell a missing group from an empty one.
                if (status != NERR_Success)
                {
                    Trace.WriteLine(String.Format("[GetLocalGroupMembers] NetLocalGroupGetMembers returned: {0}", status));
                    return members;
                }

                // Query local group members by level 3.
                if (entriesRead > 0)
                {
                    var iter = resultBuffer;
                    for (var i = 0; i < entriesRead; i += 1)
                    {
                        // Each entry holds a pointer to a string inside the same buffer, so the
                        // names must be copied out before the finally block frees it.
                        members.Add(iter.ElementAt<LOCALGROUP_MEMBERS_INFO_3>(i).DomainAndUser);
                    }
                }
                return members;
            }
            finally
            {
                // Freed even when status is an error, since the API may still have given back a
                // buffer.
                if (resultBuffer != IntPtr.Zero)
                    NetApiBufferFree(resultBuffer);
            }
        }

        /// <summary>
        /// Lookup the group to see if our account is a member
        /// </summary>
        /// <param name="account"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public static Boolean IsMemberOfLocalGroup(string account, string groupName)
        {
            // Null and empty are both reported as ArgumentNullException.
            if (string.IsNullOrEmpty(account))
            {
                throw new ArgumentNullException("account");
            }

            // Get the SID for our account.  In the case the account is a Domain account our group members
            // that are Local users or Domain Users will be expressed in Domain\User language 
            // but our account _might_ actually be expressed in UPN language.  This means we cannot
            // just compare the Domain\User strings as they are different texts refering to the same user.
            // So we lookup the SID for the account and compare the GROUP members to that SID.
            IdentityReference accountSID = new NTAccount(account).Translate(typeof(SecurityIdentifier));
            Trace.WriteLine(String.Format("[IsMemberOfLocalGroup] Searching Group: {0} for member: {1} [{2}]", groupName, account, accountSID));

            System.Collections.Generic.IList<string> members = GetMembers(groupName);
            // GetMembers never returns null in the code shown; a missing group shows up as an
            // empty list and so as false.
            if (members == null)
            {
                return false;
            }

            // This compares IdentityReference values, which compare equal by SID. One orphaned
            // member that cannot be translated throws and stops the whole check.
            return members.Any(member => new NTAccount(member).Translate(typeof(SecurityIdentifier)) == accountSID);
        }

        /// <summary>
        /// Create a new local group.
        /// </summary>
        /// <param name="groupName"> Particular group name.</param>
        /// <param name="description">Description for new local group.</param>
        /// <param name="ignoreAlreadyExists">If true then creating a group that already exists is not an error</param>
        /// <returns>Return the success state.</returns>
        public static Boolean CreateGroup(String groupName, String description, Boolean ignoreAlreadyExists)
        {
            if (String.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }
            // A null comment is replaced with an empty string before it is passed to the native
            // call.
            description = description ?? string.Empty;

            LOCALGROUP_INFO_1 info = new LOCALGROUP_INFO_1();
            info.Name = groupName;
            info.Comment = description;

            UInt32 parameterErr;
            // parameterErr is ignored; only the status code is reported, in the trace.
            int status = NetLocalGroupAdd(null, 1, ref info, out parameterErr);
            Trace.WriteLine(String.Format("[CreateGroup] NetLocalGroupAdd returned: {0}", status));
            // Any other failure, such as access denied, returns false, and only the trace shows
            // the code.
            return status == NERR_Success || (ignoreAlreadyExists && (status == ERROR_ALIAS_EXISTS));
        }

        /// <summary>
        /// Remove a specified Local group.
        /// </summary>
        /// <param name="groupName">Group to be removed.</param>
        /// <param name="ignoreNotExists">If true then deleting a group that doesn't exist is not an error</param>
        /// <returns>Return the success sate.</returns>
        public static Boolean DeleteGroup(String groupName, Boolean ignoreNotExists)
        {
            if (String.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }

            int status = NetLocalGroupDel(null, groupName);
            Trace.WriteLine(String.Format("[DeleteGroup] NetLocalGroupDel returned: {0}", status));
            // ERROR_NO_SUCH_ALIAS is the code tolerated here; NERR_GroupNotFound is not, so that
            // case returns false even with ignoreNotExists.
            return status == NERR_Success || (ignoreNotExists && (status == ERROR_NO_SUCH_ALIAS));
        }

        /// <summary>
        /// Add a user to a specified local group.
        /// </summary>
        /// <param name="account">Account to be added in SID or NTAccount (domain\user) form.</param>
        /// <param name="groupName">Group to which user will be added.</param>
        /// <param name="ignoreAlreadyPresent">If true then adding an account that is already present is not an error</param>
        /// <returns>bool for success</returns>
        public static Boolean AddMember(String account, String groupName, Boolean ignoreAlreadyPresent)
        {
            if (String.IsNullOrEmpty(account))
            {
                throw new ArgumentNullException("account");
            }

            if (String.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }

            LOCALGROUP_MEMBERS_INFO_3 info = new LOCALGROUP_MEMBERS_INFO_3();
            info.DomainAndUser = account;

            // Level 3 takes the name as text, and the API resolves it to a SID itself.
            int status = NetLocalGroupAddMembers(null, groupName, 3, ref info, 1);
            Trace.WriteLine(String.Format("[AddMember] NetLocalGroupAddMembers returned: {0}", status));
            return status == NERR_Success || (ignoreAlreadyPresent && (status == ERROR_MEMBER_IN_ALIAS));
        }

        /// <summary>
        /// Remove an user from a specified group.
        /// </summary>
        /// <param name="account">Account to be removed in SID or NTAccount (domain\user) form.</param>
        /// <param name="groupName">Group name.</param>
        /// <param name="ignoreNotPresent">If true then removing a user that isn't a member is not an error</param>
        /// <returns>bool for success</returns>
        public static Boolean RemoveMember(String account, String groupName, Boolean ignoreNotPresent)
        {
            if (String.IsNullOrEmpty(account))
            {
                throw new ArgumentNullException("account");
            }

            if (String.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }

            LOCALGROUP_MEMBERS_INFO_3 info = new LOCALGROUP_MEMBERS_INFO_3();
            info.DomainAndUser = account;

            int status = NetLocalGroupDelMembers(null, groupName, 3, ref info, 1);
            Trace.WriteLine(String.Format("NetLocalGroupDelMembers returned: {0}", status));
            // ERROR_MEMBER_NOT_IN_ALIAS is the only code tolerated. An account that cannot be
            // resolved gives a different code and returns false.
            return status == NERR_Success || (ignoreNotPresent && (status == ERROR_MEMBER_NOT_IN_ALIAS));
        }

        /// <summary>
        /// Check whether the group is in local machine.
        /// </summary>
        /// <param name="groupName">Group name.</param>
        /// <returns>True if group existed. false if not.</returns>
        public static Boolean GroupExists(String groupName)
        {
            // The Machine context searches only the local account database, not the domain. A null
            // or empty name is not checked here, unlike the Net API wrappers.
            using (PrincipalContext machineContext = new PrincipalContext(ContextType.Machine))
            {
                return GroupPrincipal.FindByIdentity(machineContext, IdentityType.Name, groupName) != null;
            }
        }

        /// <summary>
        /// Local group properties structure.
        /// </summary>
        public struct LOCALGROUP_INFO_1
        {
            /// <summary>
            /// name of group
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)] 
            public String Name;
            /// <summary>
            /// group description
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public String Comment;
        }

        /// <summary>
        /// User of Level 3 API
        /// </summary>
        public struct LOCALGROUP_MEMBERS_INFO_3
        {
            /// <summary>
            /// UPN or Down Level Logon name
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public String DomainAndUser;
        }
    }
}
