using System;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    /// <summary>
    /// Reads the access information a gateway session carries: a claim whose value is the session id, with the
    /// farm name, the farm id and the smart access conditions (one a line) as properties.
    /// </summary>
    [Localizable(false)]
    public static class HasAccessInfoClaim
    {
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.hasAccessInfo";
        public static readonly string FarmNameProperty = "farmName";
        public static readonly string ConditionsProperty = "conditions";
        public static readonly string FarmIdProperty = "farmId";

        public static bool HasAccessInfo(this Claim claim)
        {
            return string.CompareOrdinal(claim.ClaimType, ClaimTypeName) == 0;
        }

        public static string FarmName(this Claim claim)
        {
            return claim.HasAccessInfo() && claim.Properties != null && claim.Properties.ContainsKey(FarmNameProperty)
                ? claim.Properties[FarmNameProperty] : null;
        }

        public static string SessionId(this Claim claim)
        {
            return claim.HasAccessInfo() ? claim.Value : null;
        }

        public static string FarmId(this Claim claim)
        {
            string farmId = null;
            if (claim.HasAccessInfo() && claim.Properties != null)
            {
                claim.Properties.TryGetValue(FarmIdProperty, out farmId);
            }

            return farmId;
        }

        public static string[] Conditions(this Claim claim)
        {
            string conditions = null;
            if (claim.HasAccessInfo() && claim.Properties != null)
            {
                claim.Properties.TryGetValue(ConditionsProperty, out conditions);
            }

            return conditions == null ? null : conditions.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static Claim FirstHasAccessInfoClaim(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindClaims(claimsPrincipal.Claims, ClaimTypeName).FirstOrDefault();
        }
    }
}
