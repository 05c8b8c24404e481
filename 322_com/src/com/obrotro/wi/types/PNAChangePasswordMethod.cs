/*
 * Lists three ways to change a password: direct only, direct with fallback, and proxy. fromString
 * maps configuration text to a shared instance, or to null when nothing matches. Equals and
 * GetHashCode both use the stored name, so two instances with the same name compare equal and hash
 * alike.
 */
using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
    public sealed class PNAChangePasswordMethod
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly PNAChangePasswordMethod DIRECT_ONLY = new PNAChangePasswordMethod("Direct-Only");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly PNAChangePasswordMethod DIRECT_WITH_FALLBACK = new PNAChangePasswordMethod("Direct-With-Fallback");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly PNAChangePasswordMethod PROXY = new PNAChangePasswordMethod("Proxy");

        /// <summary>
        /// Assigned only in the constructor, so an instance's name never changes.
        /// </summary>
        readonly string name;

        private PNAChangePasswordMethod(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Checks the names in declared order. For example, "Direct-With-Fallback" gives
        /// DIRECT_WITH_FALLBACK; a name without hyphens, such as "DirectOnly", matches nothing and
        /// gives null.
        /// </summary>
        public static PNAChangePasswordMethod fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(DIRECT_ONLY.ToString(), str))
                return DIRECT_ONLY;
            if (Strings.EqualsIgnoreCase(DIRECT_WITH_FALLBACK.ToString(), str))
                return DIRECT_WITH_FALLBACK;
            if (Strings.EqualsIgnoreCase(PROXY.ToString(), str))
                return PROXY;

            return null;
        }

        public override bool Equals(object o)
        {
            PNAChangePasswordMethod other = o as PNAChangePasswordMethod;
            if (other == null)
                return false;

            // object.Equals accepts a null name on either side and treats two null names as equal.
            return object.Equals(this.name, other.name);
        }

        public override int GetHashCode()
        {
            // The seed is XORed with the name's hash; a null name leaves the seed unchanged rather
            // than throwing.
            int result = 1791606274;
            if (name != null)
            {
                result ^= name.GetHashCode();
            }
            return result;
        }
    }
}
