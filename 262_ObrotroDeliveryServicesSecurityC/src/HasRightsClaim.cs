using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Represents the rights that are being requested or have been granted for a principal.
    /// </summary>
    [Localizable(false)]
    public class HasRightsClaim : Claim
    {
        private static readonly Tracer tracer = ClaimsSpecializationsTracer.Tracer;

        /// <summary>
        /// The identifier for the 'Has Rights' claim type. 
        /// </summary>
        public static readonly string ClaimTypeName = "uri:obrotro.deliveryservices.claim.rights";

        private static readonly string ValueTypeName = "string";

        /// <summary>
        /// Property key under which the comma-joined rights are stored. Claims already issued keep
        /// this key, so renaming it makes them read back as having no rights.
        /// </summary>
        private static readonly string RightsProperty = "key";

        /// <summary>
        /// A stored right equal to this grants every right in HasRight.
        /// </summary>
        private static readonly string AllRightsWildcard = "*";

        /// <summary>
        /// The symbol that is used to separate the rights when formatting them
        /// </summary>
        private const string rightsSeparator = ",";

        /// <summary>
        /// The set of symbols that separate the rights when parsing them
        /// </summary>
        private static readonly char[] rightsSeparators = new char[] { ',' };

        /// <summary>
        /// Single wildcard entry, so CreateHasAllRightsClaim stores the property value "*".
        /// </summary>
        private static readonly string[] AllRights = new[] { AllRightsWildcard };

        /// <summary>
        /// Constructs a new HasRights claim without rights.
        /// </summary>
        /// <param name="subject">The claims based onto which the claim is attached.</param>
        /// <param name="issuer">The unique identifier for the claim issuer.</param>
        /// <param name="original">The unique identifier for the original claim issuer.</param>
        public HasRightsClaim(IClaimsPrincipal subject, string issuer, string original)
            : base(subject, ClaimTypeName, bool.FalseString, ValueTypeName, issuer, original, null)
        {
        }

        /// <summary>
        /// Constructs a new HasRights claim.
        /// </summary>
        /// <param name="subject">The claims based onto which the claim is attached.</param>
        /// <param name="issuer">The unique identifier for the claim issuer.</param>
        /// <param name="original">The unique identifier for the original claim issuer.</param>
        /// <param name="props">The claim properties.</param>
        protected HasRightsClaim(
            IClaimsPrincipal subject, string issuer, string original, IDictionary<string, string> props)
            : base(subject, ClaimTypeName, bool.TrueString, ValueTypeName, issuer, original, props)
        {
        }

        /// <summary>
        /// Create an HasRightsClaim with the specified rights.
        /// </summary>
        /// <param name="subject">The Principal to add the claim to</param>
        /// <param name="issuer">The issuer of the claims</param>
        /// <param name="original">The original issuer of the claims</param>
        /// <param name="rights">The rights to grant</param>
        /// <returns>The HasRightsClaim</returns>
        public static Claim CreateHasRightsClaim(
            IClaimsPrincipal subject,
            string issuer,
            string original,
            ICollection<string> rights)
        {
            // Only build the joined rights string for tracing when verbose output is on.
            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose(
                    "[HasRightsClaim.CreateHasRightsClaim] Create HasRightsClaim for: {0} issued by: {1} with rights: {2}",
                    subject != null ? subject.Name : "<unknown>",
                    issuer,
                    rights.ToArrayString(rightsSeparator));
            }

            // Rights are stored joined as one property value, e.g. { "read", "write" } becomes
            // "read,write". Empty or null rights store an empty string.
            var props = new Dictionary<string, string>
            {
                { RightsProperty, FormatRights(rights) }
            };

            // The protected constructor sets the claim value to true. HasRight never reads the
            // value, only the rights property.
            return new HasRightsClaim(subject, issuer, original, props);
        }

        /// <summary>
        /// Create an HasRightsClaim with all rights.
        /// </summary>
        /// <param name="subject">The Principal to add the claim to</param>
        /// <param name="issuer">The issuer of the claims</param>
        /// <param name="original">The original issuer of the claims</param>
        /// <returns>The HasRightsClaim</returns>
        public static Claim CreateHasAllRightsClaim(
            IClaimsPrincipal subject, string issuer, string original)
        {
            return CreateHasRightsClaim(subject, issuer, original, AllRights);
        }

        /// <summary>
        /// Check whether the claim a hasright claim
        /// </summary>
        /// <param name="claim">The claim to check</param>
        /// <returns>True if this is a valid hasright claim</returns>
        public static bool IsHasRightsClaim(Claim claim)
        {
            // Only the claim type is compared, ordinally and case-sensitively. The value and
            // properties are not inspected.
            return null != claim && 0 == String.CompareOrdinal(claim.ClaimType, ClaimTypeName);
        }


        /// <summary>
        /// Returns whether the claim has the specified right.
        /// </summary>
        /// <param name="claim">The claim to check</param>
        /// <param name="right">The right to check</param>
        /// <returns>Returns whether or not the claim has the specified right</returns>
        public static bool HasRight(Claim claim, string right)
        {
            // A null claim or an empty right is never granted, even under the wildcard.
            if (null == claim || String.IsNullOrEmpty(right))
            {
                tracer.WriteVerbose("[HasRightsClaim.HasRight] Empty or missing right");
                return false;
            }

            // Rights returns null for a claim of another type, and an empty list when the property
            // is absent or empty. Both lead to false here.
            var rights = Rights(claim);
            if (rights.IsNullOrEmpty())
            {
                tracer.WriteVerbose("[HasRightsClaim.HasRight] No supported rights");
                return false;
            }

            // Matching is exact and case-sensitive, with no trimming. A stored " write" does not
            // grant "write".
            bool supported = rights.Contains(AllRightsWildcard) || rights.Contains(right);
            tracer.WriteVerbose("[HasRightsClaim.HasRight] Right '{0}' Supported: {1}", right, supported);
            return supported;
        }

        /// <summary>
        /// Returns the rights the principal has.
        /// </summary>
        /// <param name="claim">The claim to total rights</param>
        /// <returns>The rights in the claim</returns>
        public static ICollection<string> Rights(Claim claim)
        {
            // Callers get null for a non-rights claim rather than an empty list, so the two cases
            // can be told apart.
            if (!IsHasRightsClaim(claim))
            {
                return null;
            }

            var rights = new List<string>();
            string rightsString;

            // A rights claim without properties, or without the rights key, yields an empty list,
            // not null.
            if (null != claim.Properties
                && claim.Properties.TryGetValue(RightsProperty, out rightsString))
            {
                rights.AddRange(ParseRights(rightsString));
            }

            return rights;
        }

        /// <summary>
        /// Returns all 'Has Rights' claims on the claims principal.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal containing the 'Has Rights' claims.</param>
        /// <returns>A list of 'Has Rights' claims.</returns>
        public static List<Claim> HasRightsClaims(IClaimsPrincipal claimsPrincipal)
        {
            // claimsPrincipal must not be null; it is dereferenced without a check.
            return Claim.FindClaims(claimsPrincipal.Claims, ClaimTypeName);
        }

        /// <summary>
        /// Returns the first 'Has Rights' claim on the claims principal, or null if the principal has no such type.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal containing the 'Has Rights' claims.</param>
        /// <returns>The first 'Has Rights' claim.</returns>
        public static Claim FirstHasRightsClaim(IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindFirstClaim(claimsPrincipal.Claims, ClaimTypeName);
        }

        /// <summary>
        /// Format up the list of rights into a string that we add as a property.
        /// </summary>
        /// <param name="rights">The rights to format</param>
        /// <returns>The formatted string</returns>
        private static string FormatRights(ICollection<string> rights)
        {
            // A right that itself contains a comma is split into separate rights when parsed back.
            if (!rights.IsNullOrEmpty())
            {
                return String.Join(rightsSeparator, rights.ToArray());
            }
            
            return String.Empty;
        }

        /// <summary>
        /// Take the rights string and split it into an enumerable of rights for querying.
        /// </summary>
        /// <param name="rightsString">The rights string</param>
        /// <returns>An enumerable of strings</returns>
        private static ICollection<string> ParseRights(string rightsString)
        {
            // An empty string gives no rights rather than one empty right. Split keeps empty
            // entries, so "a,,b" yields "a", "", "b".
            if (!String.IsNullOrEmpty(rightsString))
            {
                return rightsString.Split(rightsSeparators);
            }

            return new String[0];
        }
    }

    /// <summary>
    /// Utility functions for HasRightsClaim
    /// </summary>
    public static class HasRightsClaimExtensions
    {
        /// <summary>
        /// Check whether the claim a hasright claim
        /// </summary>
        /// <param name="claim">The claim to extend</param>
        /// <returns>True if this is a valid hasright claim</returns>
        public static bool IsHasRightsClaim(this Claim claim)
        {
            return HasRightsClaim.IsHasRightsClaim(claim);
        }

        /// <summary>
        /// Returns the rights the principal has.
        /// </summary>
        /// <param name="claim">The claim to extend</param>
        /// <returns>The rights in the claim</returns>
        public static ICollection<string> Rights(this Claim claim)
        {
            return HasRightsClaim.Rights(claim);
        }

        /// <summary>
        /// Returns whether the claim has the specified right.
        /// </summary>
        /// <param name="claim">The claim to check</param>
        /// <param name="right">The right to check</param>
        /// <returns>Returns whether or not the claim has the specified right</returns>
        public static bool HasRight(this Claim claim, string right)
        {
            return HasRightsClaim.HasRight(claim, right);
        }

        /// <summary>
        /// Returns all 'Has Rights' claims on the claims principal.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal containing the 'Has Rights' claims.</param>
        /// <returns>A list of 'Has Rights' claims.</returns>
        public static List<Claim> HasRightsClaims(this IClaimsPrincipal claimsPrincipal)
        {
            return HasRightsClaim.HasRightsClaims(claimsPrincipal);
        }

        /// <summary>
        /// Returns the first 'Has Rights' claim on the claims principal, or null if the principal has no such type.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal containing the 'Has Rights' claims.</param>
        /// <returns>The first 'Has Rights' claim.</returns>
        public static Claim FirstHasRightsClaim(this IClaimsPrincipal claimsPrincipal)
        {
            return HasRightsClaim.FirstHasRightsClaim(claimsPrincipal);
        }
    }
}
