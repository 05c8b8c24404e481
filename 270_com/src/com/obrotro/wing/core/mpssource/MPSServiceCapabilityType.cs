/*
 * Type-safe enumeration of source capabilities. Each static field is a single instance carrying
 * its lowercase hyphenated string. The private constructor records every instance in a shared
 * lookup table as it is created. Parse maps text back to the registered instance and ToString
 * returns the string, so the two convert in both directions. No instances can be built outside the
 * class, so the listed fields are the full set of values.
 */
using System.Collections.Generic;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// A type-safe enumeration of service capabilities provided by sources.
    /// Capabilities are reported to MPS, which will tailor its behaviour according to the capabilities provided.
    /// </summary>
    ///
    public sealed class MPSServiceCapabilityType
    {
        /// <summary>
        /// Static field initializers run in textual order, so this table must stay above the
        /// instance fields. If it were moved below them, the constructor would index a null
        /// dictionary, and the type would fail to initialize.
        /// </summary>
        private static readonly Dictionary<string, MPSServiceCapabilityType> stringToObjectMapping = new Dictionary<string, MPSServiceCapabilityType>();

        public static readonly MPSServiceCapabilityType SEPARATE_CREDENTIALS_VALIDATION = new MPSServiceCapabilityType("separate-credentials-validation");
        public static readonly MPSServiceCapabilityType SESSION_SHARING = new MPSServiceCapabilityType("session-sharing");
        public static readonly MPSServiceCapabilityType LAUNCH_REFERENCE = new MPSServiceCapabilityType("launch-reference");
        public static readonly MPSServiceCapabilityType INTEGRATED_AUTHENTICATION = new MPSServiceCapabilityType("integrated-authentication");
        public static readonly MPSServiceCapabilityType RADE_SESSION_PROXY = new MPSServiceCapabilityType("rade-session-proxy");
        public static readonly MPSServiceCapabilityType MULTI_IMAGE_ICONS = new MPSServiceCapabilityType("multi-image-icons");

        public static readonly MPSServiceCapabilityType SID_ENUMERATION = new MPSServiceCapabilityType("sid-enumeration");
        public static readonly MPSServiceCapabilityType USER_IDENTITY = new MPSServiceCapabilityType("user-identity");
        public static readonly MPSServiceCapabilityType FULL_ICON_DATA = new MPSServiceCapabilityType("full-icon-data");
        public static readonly MPSServiceCapabilityType FULL_ICON_HASH = new MPSServiceCapabilityType("full-icon-hash");
        public static readonly MPSServiceCapabilityType ACCEPTS_CLIENT_IDENTITY_FOR_POWER_OFF = new MPSServiceCapabilityType("accepts-client-identity-for-power-off");
        public static readonly MPSServiceCapabilityType ACCEPT_IPV6 = new MPSServiceCapabilityType("accept-ipv6");
        public static readonly MPSServiceCapabilityType INLINE_WORKFLOW = new MPSServiceCapabilityType("inline-workflow");

        public static readonly MPSServiceCapabilityType WILDCARD_CLIENT_TYPES = new MPSServiceCapabilityType("wildcard-client-types");
        public static readonly MPSServiceCapabilityType EXTENDED_WORKSPACE_CONTROL = new MPSServiceCapabilityType("extended-workspace-control");
        public static readonly MPSServiceCapabilityType ACCEPT_REMOTE_CREDENTIALS = new MPSServiceCapabilityType("accept-remote-credentials");
        public static readonly MPSServiceCapabilityType PRELAUNCH_ANONYMOUS = new MPSServiceCapabilityType("prelaunch-anonymous");

        public static readonly MPSServiceCapabilityType TRUST_FROM_HEADER_TOKEN = new MPSServiceCapabilityType("trust-from-header-token");
        public static readonly MPSServiceCapabilityType ID_CREDENTIALS_WITH_PASSWORD = new MPSServiceCapabilityType("id-credentials-with-password");
        public static readonly MPSServiceCapabilityType APP_PROTECTION_SUPPORTED = new MPSServiceCapabilityType("app-protection-supported");
        public static readonly MPSServiceCapabilityType INCLUDE_CURRENT_ENDPOINT_SESSIONS = new MPSServiceCapabilityType("include-current-endpoint-sessions");

        private readonly string type;

        /// <summary>
        /// Registers the instance under its string. A second instance with the same string would
        /// overwrite the first entry, leaving Parse returning only the later one.
        /// </summary>
        private MPSServiceCapabilityType(string type)
        {
            this.type = type;
            stringToObjectMapping[type] = this;
        }

        public static MPSServiceCapabilityType Parse(string value)
        {
            MPSServiceCapabilityType result;
            // Trims and lowercases before the lookup, so "  Session-Sharing " becomes
            // "session-sharing" and yields SESSION_SHARING. An unknown string leaves result null,
            // and a null value throws NullReferenceException at Trim().
            stringToObjectMapping.TryGetValue(value.Trim().ToLower(), out result);
            return result;
        }

        /// <summary>
        /// Returns the registered string unchanged, so Parse(x.ToString()) gives back the same
        /// instance x. Because each string maps to one instance, capabilities can be compared by
        /// reference.
        /// </summary>
        public override string ToString()
        {
            return type;
        }
    }
}
