using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// The kinds of client a resource can be delivered to.
    /// </summary>
    public sealed class ClientType
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ClientType ICA_30 = new ClientType("ica30");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ClientType RDP = new ClientType("rdp");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ClientType RADE = new ClientType("rade");

        private readonly string name;

        private ClientType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
