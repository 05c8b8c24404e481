using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Session encryption levels, named as an ICA file writes them.
    /// </summary>
    public sealed class EncryptionLevel
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly EncryptionLevel BASIC = new EncryptionLevel("Encrypt");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly EncryptionLevel RC5_LOGIN = new EncryptionLevel("EncRC5-0");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly EncryptionLevel RC5_40 = new EncryptionLevel("EncRC5-40");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly EncryptionLevel RC5_56 = new EncryptionLevel("EncRC5-56");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly EncryptionLevel RC5_128 = new EncryptionLevel("EncRC5-128");

        private readonly string name;

        private EncryptionLevel(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>The value of the given name (case ignored); null for null or an unknown name.</summary>
        public static EncryptionLevel fromString(string str)
        {
            foreach (var value in new[] { BASIC, RC5_LOGIN, RC5_40, RC5_56, RC5_128 })
            {
                if (string.Equals(value.name, str, System.StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Case is ignored; an unmatched value (or null) gives null.
        /// </summary>
        /// <summary>The ICA file's value: the level's name, as fromICAString reads it.</summary>
        public string toICAString()
        {
            return name;
        }

        public static EncryptionLevel fromICAString(string str)
        {
            foreach (var value in new[] { BASIC, RC5_LOGIN, RC5_40, RC5_56, RC5_128 })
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
