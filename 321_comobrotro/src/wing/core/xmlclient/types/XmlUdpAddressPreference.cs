/*
 * Models the three UDP/TCP address preferences as fixed instances of a sealed class with a private
 * constructor, so no other instances can exist. Because of this, preferences can be compared by
 * reference, and ToString returns the same text that Parse accepts.
 */
namespace com.obrotro.wing.core.xmlclient.types
{
    public sealed class XMLUdpAddressPreference
    {
        public static readonly XMLUdpAddressPreference UseTcp = new XMLUdpAddressPreference("UseTcp");
        public static readonly XMLUdpAddressPreference UseUdp = new XMLUdpAddressPreference("UseUdp");
        public static readonly XMLUdpAddressPreference UdpWithFallbackToTcp = new XMLUdpAddressPreference("UdpWithFallbackToTcp");
        private readonly string preference;

        private XMLUdpAddressPreference(string preference)
        {
            this.preference = preference;
        }

        public override string ToString()
        {
            return preference;
        }

        /// <summary>
        /// Matches the text exactly and case-sensitively; unknown text or null returns null rather
        /// than throwing.
        /// </summary>
        public static XMLUdpAddressPreference Parse(string value)
        {
            XMLUdpAddressPreference ipAddressPreference = null;
            if ("UseTcp".Equals(value))
                ipAddressPreference = UseTcp;
            else if ("UseUdp".Equals(value))
                ipAddressPreference = UseUdp;
            else if ("UdpWithFallbackToTcp".Equals(value))
                ipAddressPreference = UdpWithFallbackToTcp;
            return ipAddressPreference;
        }
    }
}
