namespace com.obrotro.wing.types
{
    /// <summary>
    /// Whether a launch uses UDP, TCP or UDP falling back to TCP; a fixed set of instances compared by reference.
    /// </summary>
    public sealed class UdpAddressPreference
    {
        public static readonly UdpAddressPreference UseTcp = new UdpAddressPreference("UseTcp");
        public static readonly UdpAddressPreference UseUdp = new UdpAddressPreference("UseUdp");
        public static readonly UdpAddressPreference UdpWithFallbackToTcp = new UdpAddressPreference("UdpWithFallbackToTcp");

        private readonly string name;

        private UdpAddressPreference(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Exact, case-sensitive match of a name; any other value gives null.
        /// </summary>
        public static UdpAddressPreference FromString(string value)
        {
            if (UseTcp.name == value) return UseTcp;
            if (UseUdp.name == value) return UseUdp;
            if (UdpWithFallbackToTcp.name == value) return UdpWithFallbackToTcp;
            return null;
        }
    }
}
