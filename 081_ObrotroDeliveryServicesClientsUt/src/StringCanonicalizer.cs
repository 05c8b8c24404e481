using System.Threading;

namespace Obrotro.DeliveryServicesClients.Utilities
{

    /// <summary>
    /// Extension that returns the interned instance of a string
    /// by using the standard String.Intern method, when enabled
    /// </summary>
    public static class StringCanonicalizer
    {
        private static int enabled = 1;

        public static bool Enabled
        {
            get { return enabled != 0; }
            // Writes are atomic. Reads are plain reads, so a change may not be seen at once by
            // other threads.
            set { Interlocked.Exchange(ref enabled, value ? 1 : 0); }
        }

        public static string Canonicalize(this string value)
        {
            // Null passes through. Interned strings stay alive for the life of the process.
            return Enabled && value != null ? string.Intern(value) : value;
        }
    }
}
