/*
 * Builds localized log messages by inserting one value into format strings from Resources. Null or
 * empty input is replaced with "<unknown>", so a message never shows a blank where the value
 * belongs.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers
{
    using System.Diagnostics.CodeAnalysis;
    using System.Security.Principal;
    using System.Security.Claims;

    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;

    public static class ClaimsSpecializationsLocaliser
    {
        public static string HasPasswordClaimInvalidExpiry(string expires)
        {
            var expiryTime = string.IsNullOrEmpty(expires) ? "<unknown>" : expires;
            return string.Format(Resources.HasPasswordClaimInvalidExpiryFormat, expiryTime);
        }

        public static string AuthenticationContextReferenceClaimInvalidExpiry(string expires)
        {
            var expiryTime = string.IsNullOrEmpty(expires) ? "<unknown>" : expires;
            return string.Format(Resources.AuthenticationContextReferenceClaimInvalidExpiryFormat, expiryTime);
        }

        /// <summary>
        /// ClaimsSpecializationsLogger.InvalidSID already substitutes "&lt;unknown&gt;", so the
        /// check here matters only for other callers.
        /// </summary>
        public static string InvalidSID(string sid)
        {
            var sidIn = string.IsNullOrEmpty(sid) ? "<unknown>" : sid;
            return string.Format(Resources.InvalidSIDFormat, sidIn);
        }
    }
}
