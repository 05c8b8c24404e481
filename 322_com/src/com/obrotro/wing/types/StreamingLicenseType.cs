using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Licences for streamed applications.
    /// </summary>
    public sealed class StreamingLicenseType
    {
        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly StreamingLicenseType ONLINE = new StreamingLicenseType("Online");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly StreamingLicenseType OFFLINE = new StreamingLicenseType("Offline");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly StreamingLicenseType ONLINE_STREAMING = new StreamingLicenseType("OnlineStreaming");

        [SuppressMessage("Microsoft.Security", "CA2104", Justification = "Immutable instance")]
        public static readonly StreamingLicenseType OFFLINE_STREAMING = new StreamingLicenseType("OfflineStreaming");

        private readonly string name;

        private StreamingLicenseType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>The value of the given name (case ignored); null for null or an unknown name.</summary>
        public static StreamingLicenseType fromString(string str)
        {
            foreach (var value in new[] { ONLINE, OFFLINE, ONLINE_STREAMING, OFFLINE_STREAMING })
            {
                if (string.Equals(value.name, str, System.StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }
            return null;
        }
    }
}
