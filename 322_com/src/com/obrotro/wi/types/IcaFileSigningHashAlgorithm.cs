/*
 * Names the two hash algorithms available for file signing as shared instances. fromString turns
 * configuration text into one of them or into null.
 */
using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
	public sealed class IcaFileSigningHashAlgorithm
	{
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly IcaFileSigningHashAlgorithm SHA1 = new IcaFileSigningHashAlgorithm("SHA1");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly IcaFileSigningHashAlgorithm SHA256 = new IcaFileSigningHashAlgorithm("SHA256");

        readonly string name;

        private IcaFileSigningHashAlgorithm(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Equals is not overridden, so comparison is by reference. Parsed values are the same
        /// shared instances, so == works between them, and unmatched text gives null.
        /// </summary>
        public static IcaFileSigningHashAlgorithm fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(SHA1.ToString(), str))
                return SHA1;
            if (Strings.EqualsIgnoreCase(SHA256.ToString(), str))
                return SHA256;

            return null;
        }
	}
}
