using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// Where users sign in (the authentication point setting).
    /// </summary>
    public sealed class AuthPointType
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly AuthPointType WEB_INTERFACE = new AuthPointType("WebInterface");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly AuthPointType ACCESS_GATEWAY = new AuthPointType("AccessGateway");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly AuthPointType ADFS = new AuthPointType("ADFS");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly AuthPointType THIRD_PARTY = new AuthPointType("3rdParty");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly AuthPointType WEB_SERVER = new AuthPointType("WebServer");

        private readonly string name;

        private AuthPointType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Case is ignored; an unmatched value (or null) gives null.
        /// </summary>
        public static AuthPointType fromString(string str)
        {
            foreach (var value in new[] { WEB_INTERFACE, ACCESS_GATEWAY, ADFS, THIRD_PARTY, WEB_SERVER })
            {
                if (Strings.EqualsIgnoreCase(value.ToString(), str))
                {
                    return value;
                }
            }
            return null;
        }
    }
}
