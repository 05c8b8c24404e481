using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Text;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;

using SID = System.Security.Principal.SecurityIdentifier;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Class used to represent claims about a user identified by the
    /// user SID, and the groups the user is a member of.
    /// </summary>
    [Localizable(false)]
    public class SecurityIdentifierClaim : Claim
    {
        /// <summary>
        /// The claim type for Security Identifier Claim
        /// </summary>
        public const string ClaimTypeName =
            "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid";

        /// <summary>
        /// The value type for Security Identifier Claim
        /// </summary>
        public static readonly string ValueTypeName = "string";

        /// <summary>
        /// The name of the group property value identifying the Windows security groups.
        /// </summary>
        public static readonly string GroupsProperty = "groups";

        /// <summary>
        /// The group joining separator.
        /// </summary>
        public static readonly char[] Separators = new char[] { ',' };

        /// <summary>
        /// The group joining separator.
        /// </summary>
        private static readonly string GroupJoin = new string(Separators);

        /// <summary>
        /// Constructs a Security Identifier claim from the caller
        /// </summary>
        /// <param name="subject">The claims based onto which the claim is attached.</param>
        /// <param name="issuer">The unique identifier for the claim issuer.</param>
        /// <param name="original">The unique identifier for the original claim issuer.</param>
        /// <param name="userSid">The active directory user SID.</param>
        /// <param name="props">The claim properties.</param>
        protected SecurityIdentifierClaim(
            IClaimsPrincipal subject,
            string issuer,
            string original,
            string userSid,
            IDictionary<string, string> props)
            : base(subject, ClaimTypeName, userSid, ValueTypeName, issuer, original, props)
        {
        }

        /// <summary>
        /// Create the security identifier claim from a windows identity.  This doesn't check
        /// the sid's validity.
        /// </summary>
        /// <param name="user">The windows user identity to create the claim with</param>
        /// <param name="subject">The subject that the claim applies to</param>
        /// <param name="issuer">The initial issuer of the claim for signing purposes</param>
        /// <param name="original">The original issuer of the claim</param>
        /// <returns>The converted claim</returns>
        public static Claim CreateSecurityIdentiferClaim(
            IClaimsPrincipal subject, string issuer, String original, WindowsIdentity user)
        {
            // A missing identity is a null argument.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // An identity without a user SID is rejected as out of range, not as null.
            if (user.User == null)
            {
                throw new ArgumentOutOfRangeException("user");
            }

            Claim claim = null;
            string userSid = user.User.Value;
            // An empty SID string returns null instead of throwing.
            if (!String.IsNullOrEmpty(userSid))
            {
                string groupSids = null;
                if (user.Groups != null && user.Groups.Count > 0)
                { 
                    // Null seed means no separator before the first entry, e.g. groups A, B, C
                    // give "A,B,C". Entries that are not SecurityIdentifier are skipped, and if
                    // none remain the result stays null.
                    groupSids = user.Groups.
                        OfType<SecurityIdentifier>().
                        Aggregate(
                            (string) null,
                            (current, sid) => String.Format("{0}{1}{2}", current, current == null ? "" : GroupJoin, sid));
                }

                // With no groups the claim carries no properties, and Groups() then returns an
                // empty list.
                Dictionary<string, string> props = null;
                if (!String.IsNullOrEmpty(groupSids))
                {
                    props = new Dictionary<string, string>
                    {
                        { GroupsProperty, groupSids }
                    };
                }

                claim = new SecurityIdentifierClaim(subject, issuer, original, userSid, props);
            }

            return claim;
        }

        /// <summary>
        /// Create the security identifier claim by supplying the user and group sids.
        /// </summary>
        /// <param name="subject">The claims for the subject to add the claim to</param>
        /// <param name="issuer">The original issuer of the claim</param>
        /// <param name="original">The original issuer of the claim before it was reissued</param>
        /// <param name="userSid">The sid of the user</param>
        /// <param name="groupSids">The group sids of the windows user groups</param>
        /// <returns>The new claim</returns>
        public static Claim CreateSecurityIdentiferClaim(
            IClaimsPrincipal subject, string issuer, string original, string userSid, string[] groupSids)
        {
            // An empty string is also reported as a null argument.
            if (String.IsNullOrEmpty(userSid))
            {
                throw new ArgumentNullException("userSid");
            }
            
            try
            {
                // The SecurityIdentifier is built only so that its constructor rejects a malformed
                // SID; the instance is discarded.
                new SID(userSid);
            }
            catch(Exception e)
            {
                // Logged before rethrowing, with the parse failure kept as the inner exception.
                ClaimsSpecializationsLogger.InvalidSID(userSid, e);
                throw new ArgumentException(ClaimsSpecializationsLocaliser.InvalidSID(userSid), e);
            }

            // At least one group is required here, unlike the WindowsIdentity overload, which
            // accepts a user with no groups.
            if (groupSids == null || groupSids.Length < 1)
            {
                throw new ArgumentNullException("groupSids");
            }

            var sidList = new StringBuilder();
            // One malformed group SID aborts the whole claim; no partial group list is produced.
            foreach (string sid in groupSids)
            {
                try
                {
                    new SID(sid);
                }
                catch (Exception e)
                {
                    ClaimsSpecializationsLogger.InvalidSID(sid, e);
                    throw new ArgumentException(ClaimsSpecializationsLocaliser.InvalidSID(sid), e);
                }

                // Separator goes only between entries, giving the same "A,B,C" form as the other
                // overload.
                if (sidList.Length > 0)
                {
                    sidList.Append(GroupJoin);
                }

                sidList.Append(sid);
            }

            Dictionary<string, string> props = null;
            if (sidList.Length > 0)
            {
                props = new Dictionary<string, string>
                {
                    { GroupsProperty, sidList.ToString() }
                };
            }

            var claim = new SecurityIdentifierClaim(subject, issuer, original, userSid, props);

            return claim;
        }

        /// <summary>
        /// Test whether the claim is a valid SecurityIdentiferClaim.
        /// </summary>
        /// <param name="claim">The claim to test if it's a valid SecurityIdentiferClaim</param>
        /// <returns>Whether the claim is a valid SecurityIdentiferClaim or not</returns>
        public static bool IsSecurityIdentifierClaim(Claim claim)
        {
            // The extension dereferences claim.ClaimType, so null is filtered out first.
            return null != claim && claim.IsSecurityIdentifierClaim();
        }

        /// <summary>
        /// The user property of the claim.
        /// </summary>
        /// <param name="claim">The claim to get the user from.</param>
        /// <returns>The user associated with the claim.</returns>
        public static string User(Claim claim)
        {
            // Null claim gives null. Any other non-SID claim gives null from the extension.
            return null == claim ? null : claim.User();
        }

        /// <summary>
        /// The groups of the claim.
        /// </summary>
        /// <param name="claim">The security identifier claim to get the groups from.</param>
        /// <returns>The list of groups the user belongs to.</returns>
        public static ICollection<string> Groups(Claim claim)
        {
            return null == claim ? null : claim.Groups();
        }
    }

    /// <summary>
    /// Extensions to add SecurityIdentifierClaim methods to a claim through generic
    /// semantics.
    /// </summary>
    public static class SecurityIdentifierClaimExtensions
    {
        /// <summary>
        /// Test whether the claim is a valid SecurityIdentiferClaim.
        /// </summary>
        /// <param name="claim">The claim to extend.</param>
        /// <returns>Whether the claim is a valid SecurityIdentiferClaim or not.</returns>
        public static bool IsSecurityIdentifierClaim(this Claim claim)
        {
            // Unlike the static IsSecurityIdentifierClaim, this does not accept a null claim.
            return 0 == String.CompareOrdinal(claim.ClaimType, SecurityIdentifierClaim.ClaimTypeName);
        }

        /// <summary>
        /// The user property of the claim.
        /// </summary>
        /// <param name="claim">The claim to extend.</param>
        /// <returns>The user associated with the claim.</returns>
        public static string User(this Claim claim)
        {
            if (!claim.IsSecurityIdentifierClaim())
            {
                return null;
            }

            // The user SID is held as the claim value.
            return claim.Value;
        }

        /// <summary>
        /// The groups of the claim.
        /// </summary>
        /// <param name="claim">The claim to extend.</param>
        /// <returns>The list of groups the user belongs to.</returns>
        public static ICollection<string> Groups(this Claim claim)
        {
            if (!claim.IsSecurityIdentifierClaim())
            {
                return null;
            }

            var groups = new List<string>();
            // A missing groups property or an empty string yields an empty list. Only a non-SID
            // claim yields null.
            if (null != claim.Properties
                && claim.Properties.ContainsKey(SecurityIdentifierClaim.GroupsProperty))
            {
                string groupsProperty = claim.Properties[SecurityIdentifierClaim.GroupsProperty];
                if (!String.IsNullOrEmpty(groupsProperty))
                {
                    // No trimming is done, so this reads back exactly the comma-joined form
                    // written by the creators.
                    var split = groupsProperty.Split(SecurityIdentifierClaim.Separators);
                    groups.AddRange(split);
                }
            }

            return groups;
        }

        /// <summary>
        /// Returns all 'SecurityIdentifierClaim' claims on the claims principal.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal to extend.</param>
        /// <returns>A list of 'SecurityIdentifierClaim' claims.</returns>
        public static List<Claim> SecurityIdentifierClaims(this IClaimsPrincipal claimsPrincipal)
        {
            // claimsPrincipal must not be null.
            return Claim.FindClaims(claimsPrincipal.Claims, SecurityIdentifierClaim.ClaimTypeName);
        }

        /// <summary>
        /// Returns the first 'SecurityIdentifierClaim' claim on the claims principal, or null if the principal has no such type.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal containing 'SecurityIdentifierClaim' claims.</param>
        /// <returns>The first 'SecurityIdentifierClaim' claims, or null if none exists.</returns>
        public static Claim FirstSecurityIdentifierClaim(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindClaims(claimsPrincipal.Claims, SecurityIdentifierClaim.ClaimTypeName).FirstOrDefault();
        }
    }
}
