/*
 * Lists five authentication types as shared instances. Each one registers under its lower-cased
 * name so that fromString can resolve text case-insensitively.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wi.types
{
    public sealed class WIAuthType
    {
        /// <summary>
        /// Must stay above the instances, because static initializers run in text order and each
        /// constructor adds itself to this map.
        /// </summary>
        private static readonly Dictionary<string, WIAuthType> ALL_INSTANCES = new Dictionary<string, WIAuthType>();

        public static readonly WIAuthType EXPLICIT = new WIAuthType("Explicit");
        public static readonly WIAuthType ANONYMOUS = new WIAuthType("Anonymous");
        public static readonly WIAuthType SINGLE_SIGN_ON = new WIAuthType("SingleSignOn");
        public static readonly WIAuthType CERTIFICATE = new WIAuthType("Certificate");
        public static readonly WIAuthType CERTIFICATE_SINGLE_SIGN_ON = new WIAuthType("CertificateSingleSignOn");

        private readonly string name;

        private WIAuthType(string name)
        {
            // A null name is refused before ToLower is called, which keeps the map free of a
            // null-derived key.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            this.name = name;
            ALL_INSTANCES[name.ToLower()] = this;
        }

        public override string ToString()
        {
            return name;
        }

        public static WIAuthType fromString(string stringValue)
        {
            // stringValue must be non-null because of ToLower. For example,
            // "certificatesinglesignon" gives CERTIFICATE_SINGLE_SIGN_ON.
            return ALL_INSTANCES.GetOrDefault(stringValue.ToLower());
        }
    }
}
