/*
 * Defines three shared password-change policy values: always, never and only when expired.
 * fromString maps configuration text onto one of them, and any other text gives null. Equals and
 * GetHashCode both derive from the stored name, so they agree even for distinct instances with the
 * same name.
 */
using com.obrotro.wing.util;
using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wi.types
{
    public sealed class AllowChangePassword
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly AllowChangePassword ALWAYS = new AllowChangePassword("Always");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly AllowChangePassword NEVER = new AllowChangePassword("Never");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly AllowChangePassword EXPIRED_ONLY = new AllowChangePassword("ExpiredOnly");

        string name;

        private AllowChangePassword(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return this.name;
        }

        /// <summary>
        /// Checks the three names in declared order and returns the first match. For example,
        /// "ExpiredOnly" gives EXPIRED_ONLY, while an unknown string gives null.
        /// </summary>
        public static AllowChangePassword fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(ALWAYS.ToString(), str))
                return ALWAYS;
            if (Strings.EqualsIgnoreCase(NEVER.ToString(), str))
                return NEVER;
            if (Strings.EqualsIgnoreCase(EXPIRED_ONLY.ToString(), str))
                return EXPIRED_ONLY;

            return null;
        }

        public override bool Equals(object o)
        {
            AllowChangePassword other = o as AllowChangePassword;
            if (other == null)
                return false;

            // String == compares the name values, not the references.
            return this.name == other.name;
        }

        public override int GetHashCode()
        {
            // The seed is XORed with the name's hash; a null name leaves the seed alone, so
            // GetHashCode never throws.
            int result = 1791606274;
            if (name != null)
            {
                result ^= name.GetHashCode();
            }
            return result;
        }
    }
}
