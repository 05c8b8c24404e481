using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// The kinds of proxy a client can be told to use.
    /// </summary>
    public sealed class ProxyType
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ProxyType NONE = new ProxyType("None");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ProxyType AUTO = new ProxyType("Auto");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ProxyType WPAD_AUTO = new ProxyType("WpadAuto");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ProxyType CLIENT = new ProxyType("Client");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ProxyType SOCKS = new ProxyType("Socks");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ProxyType HTTPS = new ProxyType("HTTPS");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ProxyType SCRIPT = new ProxyType("Script");

        private readonly string name;

        private ProxyType(string name)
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
        public static ProxyType FromString(string str)
        {
            foreach (var value in new[] { NONE, AUTO, WPAD_AUTO, CLIENT, SOCKS, HTTPS, SCRIPT })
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
