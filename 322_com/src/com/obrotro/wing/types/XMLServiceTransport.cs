using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// How the XML service is reached.
    /// </summary>
    public sealed class XMLServiceTransport
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly XMLServiceTransport HTTP = new XMLServiceTransport("HTTP");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly XMLServiceTransport HTTPS = new XMLServiceTransport("HTTPS");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly XMLServiceTransport SSL_RELAY = new XMLServiceTransport("SSL");

        private readonly string name;

        private XMLServiceTransport(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
