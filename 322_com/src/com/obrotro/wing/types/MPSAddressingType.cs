using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// The address form a farm is asked to return for servers.
    /// </summary>
    public sealed class MPSAddressingType
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly MPSAddressingType DNS = new MPSAddressingType("DNS");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly MPSAddressingType DNS_PORT = new MPSAddressingType("DNS-PORT");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly MPSAddressingType IPv4 = new MPSAddressingType("IPv4");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly MPSAddressingType IPv4_PORT = new MPSAddressingType("IPv4-PORT");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly MPSAddressingType URI = new MPSAddressingType("URI");

        private readonly string name;

        private MPSAddressingType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
