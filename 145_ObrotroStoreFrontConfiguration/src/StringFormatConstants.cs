namespace Obrotro.StoreFrontConfiguration
{
    public static class StringFormatConstants
    {
        /// <summary>
        /// Used with string.Format: "VPN_{0}" with "abc" gives "VPN_abc".
        /// </summary>
        public struct Roaming
        {
            /// <summary>
            /// The string format of the vpn account service record key.
            /// </summary>
            public static readonly string ServiceRecordVpnAccountFormat = "VPN_{0}";
        }
    }
}
