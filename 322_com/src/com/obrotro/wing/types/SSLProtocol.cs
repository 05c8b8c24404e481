using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Secure channel protocols.
    /// </summary>
    public sealed class SSLProtocol
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly SSLProtocol SSL = new SSLProtocol("SSL");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly SSLProtocol TLS = new SSLProtocol("TLS");

        private readonly string name;

        private SSLProtocol(string name)
        {
            this.name = name;
        }

        /// <summary>The ICA file's value: the option's name.</summary>
        public string ToICAString()
        {
            return name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
