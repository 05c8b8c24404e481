using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Indicates categories that are supported by the Provider.
    /// </summary>
    internal class CdfProviderCategories
    {
        /// <summary>
        /// Bit values; each category uses a single bit.
        /// </summary>
        public const int Error = 1;
        public const int Warning = 64;
        public const int Information = 2;
        public const int Verbose = 1024;
        // We "reuse" WPP custom categories here using our own custom mapping
        public const int Performance = 16; // Custom level, referred to as "RMC"
        public const int EntryExit = 8; // Custom level, referred to as "Trace"
    }
}
