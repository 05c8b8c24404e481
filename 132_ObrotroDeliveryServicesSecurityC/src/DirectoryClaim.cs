/*
 * Defines the directory-properties claim type: the claim value is the user, and the properties
 * dictionary holds directory attribute values as strings. Apart from subclasses, instances come
 * from CreateDirectoryClaim, because the constructor is protected.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory
{
    [Localizable(false)]
    public class DirectoryClaim : Claim
    {
        public const string ClaimTypeName ="uri:obrotro.deliveryservices.claim.directoryproperties";
            
        public static readonly string ValueTypeName = "string";

        /// <summary>
        /// A null dictionary becomes an empty one, so the base claim always receives a non-null
        /// properties map.
        /// </summary>
        protected DirectoryClaim(IClaimsPrincipal subject, 
                                 string user, 
                                 string issuer, 
                                 string original,
                                 IDictionary<string, string> props)
            : base(subject, ClaimTypeName, user, ValueTypeName, issuer, original, props ?? new Dictionary<string, string>())
        {
        }

        public static Claim CreateDirectoryClaim(IClaimsPrincipal subject,
                                                string user,
                                                string issuer,
                                                string original,
                                                IDictionary<string, string> properties)
        {
            return new DirectoryClaim(subject, user, issuer, original, properties);
        }

        public static bool IsDirectoryClaim(Claim claim)
        {
            // Matches on the claim type alone, with an exact ordinal comparison, so a claim of
            // another class with this type string also counts. A null claim gives false.
            return claim != null && string.CompareOrdinal(claim.ClaimType, ClaimTypeName) == 0;
        }
    }
}
