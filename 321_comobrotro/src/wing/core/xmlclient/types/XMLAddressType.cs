/*
 * Fixed set of address-type tokens for the XML protocol, where each instance's ToString returns
 * its token. parse maps an exact, case-sensitive token back to its instance and returns null for
 * anything else. convert maps a general AddressType to DNS, maps both IPv4 and IPv6 to the "dot"
 * type, and returns null for any other value or for null.
 */
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.types
{
    public sealed class XMLAddressType
    {
        public static readonly XMLAddressType DNS = new XMLAddressType("dns");
        public static readonly XMLAddressType DNS_PORT = new XMLAddressType("dns-port");
        public static readonly XMLAddressType IPv4 = new XMLAddressType("dot");
        public static readonly XMLAddressType IPv4_PORT = new XMLAddressType("dot-port");
        public static readonly XMLAddressType PORT = new XMLAddressType("port");
        public static readonly XMLAddressType URI = new XMLAddressType("uri");

        private string type;

        /// <summary>
        /// The constructor is private, so the six static fields are the only instances and they can
        /// be compared by reference.
        /// </summary>
        private XMLAddressType(string type)
        {
            this.type = type;
        }

        public override string ToString()
        {
            return type;
        }

        /// <summary>
        /// Converts a string value into an XMLAddressType.
        /// </summary>
        /// <param name="value">the address type string</param>
        /// <returns>the XMLAddressType identified by <code>value</code> or null if the argument does not map onto a known type.</returns>
        public static XMLAddressType parse(string value)
        {
            XMLAddressType res = null;
            
            // Calling Equals on the literal handles a null value, which matches nothing and
            // returns null.
            if("dns".Equals(value))
            {
                res = DNS;
            }
            else if ("dns-port".Equals(value))
            {
                res = DNS_PORT;
            }
            else if ("dot".Equals(value))
            {
                res = IPv4;
            }
            else if ("dot-port".Equals(value))
            {
                res = IPv4_PORT;
            }
            else if ("port".Equals(value))
            {
                res = PORT;
            }
            else if ("uri".Equals(value))
            {
                res = URI;
            }

            return res;
        }

        public static XMLAddressType convert(AddressType src)
        {
            XMLAddressType result = null;
            // A null src gives a null string, which matches neither branch and yields null.
            var addressType = src?.ToString();
            if (addressType == AddressType.DNS.ToString())
            {
                result = DNS;
            }
            else if (addressType == AddressType.IPv4.ToString() || addressType == AddressType.IPv6.ToString())
            {
                result = IPv4;
            }
            return result;
        }
    }
}
