using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// The kinds of client a resource can be delivered to.
    /// </summary>
    public sealed class ClientType
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ClientType ICA_30 = new ClientType("ica30", AppAccessMethod.REMOTE);

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ClientType RDP = new ClientType("rdp", AppAccessMethod.REMOTE);

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly ClientType RADE = new ClientType("rade", AppAccessMethod.STREAMING);

        private readonly string name;

        private ClientType(string name, AppAccessMethod appAccessMethod)
        {
            this.name = name;
            this.AppAccessMethod = appAccessMethod;
        }

        /// <summary>How resources of this client type are delivered: streamed (RADE) or run remotely.</summary>
        public AppAccessMethod AppAccessMethod { get; private set; }

        /// <summary>
        /// The client type of the given name (case ignored); a name other than the three known ones
        /// stands for another client type of remote applications. Null for null.
        /// </summary>
        public static ClientType fromString(string name)
        {
            if (name == null)
            {
                return null;
            }
            foreach (var known in new[] { ICA_30, RDP, RADE })
            {
                if (string.Equals(known.name, name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return known;
                }
            }
            return new ClientType(name, AppAccessMethod.REMOTE);
        }

        /// <summary>True for a client type of remote applications other than ICA, RDP and RADE.</summary>
        public static bool IsApplicationClientType(ClientType type)
        {
            return type != null && type != ICA_30 && type != RDP && type != RADE;
        }

        /// <summary>The same test for a client type given by its name.</summary>
        public static bool IsApplicationClientType(string name)
        {
            return IsApplicationClientType(fromString(name));
        }

        public override string ToString()
        {
            return name;
        }
    }
}
