using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Authorization.Exceptions;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Security.Certificates.Configuration;
using Obrotro.DeliveryServices.Security.Diagnostics;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Authorization.Abstractions
{
    /// <summary>
    /// A role definition that exposes both Name and Security Identifier representation.
    /// </summary>
    public class RoleDefinitionBase : IRoleDefinition
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the windows group SID.
        /// </summary>
        /// <value>
        /// The windows group SID.
        /// </value>
        public string WindowsGroupSid { get; set; }

        /// <summary>
        /// Gets or sets the certificate thumbprints.
        /// </summary>
        /// <value>
        /// The certificate thumbprints.
        /// </value>
        public IList<byte[]> CertificateThumbprints { get; set; }

        /// <summary>
        /// Sets the name of the windows group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <exception cref="System.ArgumentNullException">If groupName is null.</exception>
        /// <exception cref="MissingWindowsGroupException">If the group can not be found.</exception>
        public void SetWindowsGroupName(string groupName)
        {
            // Null and empty names both raise ArgumentNullException.
            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }
            var groupAccount = new NTAccount(groupName);
            SecurityIdentifier groupSid;
            try
            {
                // The group name is resolved to a SID at the time it is set, so the role keeps the
                // SID and later renaming the group does not affect it.
                groupSid = ((SecurityIdentifier)groupAccount.Translate(typeof(SecurityIdentifier)));
            }
            catch (IdentityNotMappedException ex)
            {
                throw new MissingWindowsGroupException(string.Format(Resources.MissingGroupFormat, groupName), groupName, ex);
            }
            catch (SystemException ex)
            {
                throw new MissingWindowsGroupException(string.Format(Resources.MissingGroupFormat, groupName), groupName, ex);
            }
            WindowsGroupSid = groupSid.ToString();
        }

        /// <summary>
        /// Sets the windows group SID.
        /// </summary>
        /// <param name="sidString">String representation of SID.</param>
        /// <remarks>
        /// A SID representation.
        /// </remarks>
        /// <exception cref="System.ArgumentNullException">If sidString is null.</exception>
        /// <exception cref="MissingWindowsGroupSidException">If the underlying SID does not map to a group account.</exception>
        public void SetWindowsGroupSid(string sidString)
        {
            if (string.IsNullOrEmpty(sidString))
            {
                throw new ArgumentNullException("sidString");
            }
            SecurityIdentifier sid;
            try
            {
                // A string that cannot be parsed as a SID is reported as a missing-group-SID
                // error, not as an argument error.
                sid = new SecurityIdentifier(sidString);
            }
            catch (ArgumentException ex)
            {
                throw new MissingWindowsGroupSidException(string.Format(Resources.InvalidGroupSidFormat, sidString), sidString, ex);
            }
            // The SID is checked to resolve to an account before it is stored, so a SID that
            // parses but maps to no account is never saved.
            VerifySecurityIdentifier(sid);
            // Storing ToString() keeps the SID in its standard string form, whatever form the
            // input came in.
            WindowsGroupSid = sid.ToString();

        }

        /// <summary>
        /// Verifies the security identifier.
        /// </summary>
        /// <param name="sid">The sid.</param>
        /// <exception cref="MissingWindowsGroupSidException">When the security identifier does not map to a known account.</exception>
        /// <exception cref="MissingWindowsGroupException">When the security identifier can not be translated.</exception>
        private static void VerifySecurityIdentifier(SecurityIdentifier sid)
        {
            try
            {
                // The translated account is not used; the call is made only to see whether it
                // throws.
                var groupAccount = (NTAccount)sid.Translate(typeof(NTAccount));
            }
            catch (IdentityNotMappedException ex)
            {
                var message = string.Format(Resources.UnknownGroupSidFormat, sid);
                throw new MissingWindowsGroupSidException(message, sid.ToString(), ex);
            }
            catch (SystemException ex)
            {
                var message = string.Format(Resources.UnknownGroupSidFormat, sid);
                throw new MissingWindowsGroupException(message, sid.ToString(), ex);
            }

        }

        /// <summary>
        /// Sets the thumbprint strings.
        /// </summary>
        /// <param name="thumbprints">The thumbprints.</param>
        public void SetThumbprintStrings(IList<string> thumbprints)
        {
            // Each thumbprint string is turned into bytes so it can be compared with the
            // byte-array resource of a certificate claim.
            var hashedThumbprints = thumbprints.Select(Util.ThumbprintToHash).ToList();
            // The whole list is replaced each time rather than added to.
            CertificateThumbprints = hashedThumbprints;
        }
    }
}
