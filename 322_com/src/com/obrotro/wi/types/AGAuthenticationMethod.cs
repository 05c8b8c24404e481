/*
 * Models a closed set of three authentication methods as shared instances. Each constructor
 * registers its instance under its lower-cased name, so fromString finds values
 * case-insensitively. Equals and GetHashCode both use the stored name.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using System.Collections.Generic;

namespace com.obrotro.wi.types
{
    public class AGAuthenticationMethod
    {
        /// <summary>
        /// Declared before the instances because static initializers run in text order, so the map
        /// exists when each constructor registers. Moving it below would make those constructors
        /// throw.
        /// </summary>
        private static readonly Dictionary<string, AGAuthenticationMethod> ALL_INSTANCES = new Dictionary<string, AGAuthenticationMethod>();

        public static AGAuthenticationMethod EXPLICIT = new AGAuthenticationMethod("Explicit");

        public static AGAuthenticationMethod SMART_CARD = new AGAuthenticationMethod("SmartCard");

        public static AGAuthenticationMethod SMART_CARD_KERBEROS = new AGAuthenticationMethod("SmartCardKerberos");

        private readonly string authMethodName;

        private AGAuthenticationMethod(string integrationMode)
        {
            authMethodName = integrationMode;
            // For example, "smartcardkerberos" and "SMARTCARDKERBEROS" both resolve to
            // SMART_CARD_KERBEROS.
            ALL_INSTANCES[integrationMode.ToLower()] = this;
        }

        public static AGAuthenticationMethod fromString(string stringValue)
        {
            // stringValue must be non-null, because ToLower is called on it before the lookup.
            return ALL_INSTANCES.GetOrDefault(stringValue.ToLower());
        }

        public override string ToString()
        {
            return authMethodName;
        }

        public override int GetHashCode()
        {
            int result = 1;
            result = 31 * result + (authMethodName == null ? 0 : authMethodName.GetHashCode());
            return result;
        }

        public override bool Equals(object o)
        {
            AGAuthenticationMethod otherAuthMethod = o as AGAuthenticationMethod;
            if (otherAuthMethod == null)
                return false;

            return authMethodName == otherAuthMethod.authMethodName;
        }
    }
}
