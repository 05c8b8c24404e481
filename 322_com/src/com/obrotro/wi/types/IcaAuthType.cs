/*
 * Enumerates six authentication types as shared instances: anonymous, explicit, smartcard and
 * three pass-through variants. fromString maps configuration text to one of them or to null.
 * Equals and GetHashCode both rely on the stored name, so a value's identity comes from its name.
 */
using System.Diagnostics.CodeAnalysis;
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
	public sealed class IcaAuthType
	{
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly IcaAuthType ANONYMOUS = new IcaAuthType("Anonymous");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly IcaAuthType EXPLICIT = new IcaAuthType("Explicit");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly IcaAuthType SMARTCARD = new IcaAuthType("Smartcard");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly IcaAuthType PASSTHROUGH = new IcaAuthType("PassThrough");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly IcaAuthType SMARTCARD_PASSTHROUGH = new IcaAuthType("SmartcardPassThrough");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Application type, doesn't require Immutable")]
        public static readonly IcaAuthType KERBEROS_PASSTHROUGH = new IcaAuthType("KerberosPassThrough");

        /// <summary>
        /// Set only in the constructor, so an instance's name never changes.
        /// </summary>
        readonly string name;

        private IcaAuthType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Compares against the six names in declared order and returns the first match. Because
        /// each check is a whole-name comparison, "PassThrough" gives PASSTHROUGH and not one of
        /// the longer pass-through variants. "KerberosPassThrough" matches only the sixth check.
        /// Anything unmatched, including null, falls through to the final null.
        /// </summary>
        public static IcaAuthType fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(ANONYMOUS.ToString(), str))
                return ANONYMOUS;
            if (Strings.EqualsIgnoreCase(EXPLICIT.ToString(), str))
                return EXPLICIT;
            if (Strings.EqualsIgnoreCase(SMARTCARD.ToString(), str))
                return SMARTCARD;
            if (Strings.EqualsIgnoreCase(PASSTHROUGH.ToString(), str))
                return PASSTHROUGH;
            if (Strings.EqualsIgnoreCase(SMARTCARD_PASSTHROUGH.ToString(), str))
                return SMARTCARD_PASSTHROUGH;
            if (Strings.EqualsIgnoreCase(KERBEROS_PASSTHROUGH.ToString(), str))
                return KERBEROS_PASSTHROUGH;
            
            return null;
        }

		public override bool Equals(object o)
		{
			IcaAuthType other = o as IcaAuthType;
			if (other == null)
				return false;

			// object.Equals copes with a null name on either side, and two null names count as
			// equal.
			return object.Equals(this.name, other.name);
		}

		public override int GetHashCode()
		{
			// The seed is XORed with the name's hash; a null name returns the bare seed instead of
			// throwing.
			int result = 1637218987;
			if (name != null)
			{
				result ^= name.GetHashCode();
			}
			return result;
		}
	}
}
