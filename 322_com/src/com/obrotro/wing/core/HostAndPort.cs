/*
 * A host name with an optional port, parsed from and formatted to text through HostnameUtilities,
 * and compared by value on both parts.
 */
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core
{
    public class HostAndPort
    {
        public string Host { get; set; }
        public int? Port { get; set; }

        public static HostAndPort ParseFromString(string hostAndPortString)
        {
            string host;
            int? port;
            if (!HostnameUtilities.TryParseHostAndPort(hostAndPortString, out host, out port))
            {
                // Input that cannot be parsed gives null instead of an exception, so callers must
                // check the result.
                return null;
            }
            return new HostAndPort {Host = host, Port = port };
        }

        public string ToHostAndPortString()
        {
            return HostnameUtilities.FormatHostAndPortString(Host, Port);
        }

        public override string ToString()
        {
            // For example host "gw" with port 443 prints "[gw:443]", and with no port "[gw]".
            return Port.HasValue ? $"[{Host}:{Port.Value}]" : $"[{Host}]";
        }

        public override bool Equals(object obj)
        {
            var other = obj as HostAndPort;
            return other != null && other.Host == Host && other.Port == Port;
        }

        public override int GetHashCode()
        {
            // A missing port adds 0 to the hash, the same as port 0; Equals still tells the two
            // apart.
            return (Host != null ? Host.GetHashCode() : 0) * 397 ^ (Port.HasValue ? Port.Value : 0);
        }
    }
}
