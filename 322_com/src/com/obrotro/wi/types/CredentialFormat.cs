/*
 * Represents the accepted credential formats as three shared instances, named by ConfigurationKeys
 * constants. Each instance registers under its lower-cased name, so fromString is
 * case-insensitive. Equality and hashing both use the name.
 */
using System.Collections.Generic;
using com.obrotro.wi.config;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wi.types
{
    public sealed class CredentialFormat
    {
        /// <summary>
        /// Must stay above the instance fields, because static initializers run in text order and
        /// the constructor writes into this map.
        /// </summary>
        private static readonly Dictionary<string, CredentialFormat> ALL_INSTANCES = new Dictionary<string, CredentialFormat>();

        public static readonly CredentialFormat ALL = new CredentialFormat(ConfigurationKeys.CredentialFormat_All);
        public static readonly CredentialFormat UPN = new CredentialFormat(ConfigurationKeys.CredentialFormat_UPN);
        public static readonly CredentialFormat DOMAIN_USERNAME = new CredentialFormat(ConfigurationKeys.CredentialFormat_DomainUsername);

        private readonly string name;

        private CredentialFormat(string name)
        {
            this.name = name;
            // Two names that match after lower-casing would share one key, and the later instance
            // would overwrite the earlier one.
            ALL_INSTANCES[name.ToLower()] = this;
        }

        public override string ToString()
        {
            return name;
        }

        public static CredentialFormat fromString(string str)
        {
            // str must be non-null, since ToLower is called on it.
            return ALL_INSTANCES.GetOrDefault(str.ToLower());
        }

        public override bool Equals(object o)
        {
            CredentialFormat other = o as CredentialFormat;
            if (other == null)
                return false;

            // object.Equals tolerates a null name on either side.
            return object.Equals(this.name, other.name);
        }

        public override int GetHashCode()
        {
            int result = 1653996203;
            if (name != null)
            {
                result ^= name.GetHashCode();
            }
            return result;
        }
    }
}
