using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
    /// <summary>
    /// Gives three choices for when to warn about password expiry: never, by Windows policy, or
    /// custom. fromString trims its input before matching. Equals and GetHashCode both come from
    /// the stored name.
    /// </summary>
    public sealed class ShowPasswordExpiryWarning
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static ShowPasswordExpiryWarning NEVER = new ShowPasswordExpiryWarning("Never");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static ShowPasswordExpiryWarning WINDOWS_POLICY = new ShowPasswordExpiryWarning("WindowsPolicy");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static ShowPasswordExpiryWarning CUSTOM = new ShowPasswordExpiryWarning("Custom");

        string name;

        private ShowPasswordExpiryWarning(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return this.name;
        }

        public static ShowPasswordExpiryWarning fromString(string str)
        {
            // Null or empty input goes straight to the final null, without calling Trim.
            if (!string.IsNullOrEmpty(str))
            {
                // Trimming lets " Custom " match CUSTOM. Whitespace-only text trims to empty,
                // matches nothing and gives null.
                str = str.Trim();
                if (Strings.EqualsIgnoreCase(NEVER.ToString(), str))
                    return NEVER;
                if (Strings.EqualsIgnoreCase(WINDOWS_POLICY.ToString(), str))
                    return WINDOWS_POLICY;
                if (Strings.EqualsIgnoreCase(CUSTOM.ToString(), str))
                    return CUSTOM;
            }
            return null;
        }

        public override bool Equals(object o)
        {
            ShowPasswordExpiryWarning other = o as ShowPasswordExpiryWarning;
            if (other == null)
                return false;

            // String == compares the name values, so distinct instances with the same name count
            // as equal.
            return this.name == other.name;
        }

        public override int GetHashCode()
        {
            // The seed is XORed with the name's hash; a null name returns the seed on its own.
            int result = 899616276;
            if (name != null)
            {
                result ^= name.GetHashCode();
            }
            return result;
        }
    }
}
