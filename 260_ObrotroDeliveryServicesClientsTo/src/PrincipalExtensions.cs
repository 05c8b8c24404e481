/*
 * Reads a display name from a principal's claims: the extension method forwards to a static
 * helper, which finds the directory-properties claim and returns its non-empty displayName
 * property value, or null.
 */
using Obrotro.DeliveryServices.Security.Claims.Xml;
using System;
using System.Linq;

namespace Obrotro.DeliveryServicesClients.TokenValidation
{
    public static class PrincipalExtensions
    {
        public const string DIRECTORY_PROPERTIES_CLAIM = "uri:obrotro.deliveryservices.claim.directoryproperties";
        public const string DISPLAY_NAME_PROPERTY = "displayName";

        public static string GetDisplayName(this Principal principal)
        {
            return GetDisplayNameProperty(principal);
        }

        #region Unit Testable
        public static string GetDisplayNameProperty(Principal principal)
        {
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }
            // Only the first matching claim is inspected, so a displayName carried on a later
            // directory-properties claim is never consulted.
            Claim claim = principal.Claims.FirstOrDefault(
                (Claim c) => c.ClaimType.Equals(DIRECTORY_PROPERTIES_CLAIM));
            if (claim == null || claim.Properties == null)
            {
                return null;
            }
            ClaimProperty prop = claim.Properties.FirstOrDefault(
                (ClaimProperty p) => DISPLAY_NAME_PROPERTY.Equals(p.Name));
            // An empty value is treated like a missing one, so callers get null rather than an
            // empty string.
            if (prop != null && !string.IsNullOrEmpty(prop.Value))
            {
                return prop.Value;
            }

            return null;
        }
        #endregion
    }
}
