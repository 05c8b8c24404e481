/*
 * Mutable settings for one gateway, plus a key constant for storing it; Clone, Equals and
 * GetHashCode let copies be compared by value.
 */
namespace com.obrotro.wing.core
{
    public class GatewayState
    {
        public static readonly string GatewayStateKey = "GatewayState";

        public string Address { get; set; }
        public string Name { get; set; }
        public HostAndPort SSLProxyHost { get; set; }
        public IStaClient StaClient { get; set; }
        public bool EnableSessionReliability { get; set; }
        public bool UseTwoTickets { get; set; }

        /// <summary>
        /// Creates a shallow copy of this GatewayState object
        /// </summary>
        public GatewayState Clone()
        {
            // Only references are copied, so the clone shares the same HostAndPort and IStaClient
            // objects.
            var gatewayState = new GatewayState
            {
                Address = Address,
                EnableSessionReliability = EnableSessionReliability,
                Name = Name,
                SSLProxyHost = SSLProxyHost,
                StaClient = StaClient,
                UseTwoTickets = UseTwoTickets,
            };

            return gatewayState;
        }

        public override int GetHashCode()
        {
            // Only Name and Address feed the hash, and Equals compares both, so equal objects hash
            // alike; a null Name or Address counts as an empty string.
            return (Name ?? "").GetHashCode() + 13*(Address ?? "").GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as GatewayState;
            if (other == null)
            {
                return false;
            }

            // SSLProxyHost and StaClient go through the static object.Equals, which treats two
            // nulls as equal and otherwise calls the first value's Equals, giving value comparison
            // for HostAndPort.
            bool equals = Address == other.Address && 
                          Name == other.Name && 
                          Equals(SSLProxyHost, other.SSLProxyHost) && 
                          Equals(StaClient, other.StaClient) && 
                          EnableSessionReliability == other.EnableSessionReliability &&
                          UseTwoTickets == other.UseTwoTickets;

            return equals;
        }

        public override string ToString()
        {
            // StaClient and the two flags are left out of this text.
            return string.Format("Address: '{0}', Name: '{1}', SSLProxyHost: '{2}'", Address, Name, SSLProxyHost);
        }
    }
}
