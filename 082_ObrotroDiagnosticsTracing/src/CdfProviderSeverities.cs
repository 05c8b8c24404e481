using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Indicates severities that are used by the Provider.
    /// Severities are now primarily part of ETW provider itself,
    /// but very often used by DSM summarization or analysis, DebugView etc
    /// </summary>
    internal class CdfProviderSeverities
    {
        /// <summary>
        /// Severities rise as detail increases, from 1 for errors up to 8 for entry/exit.
        /// </summary>
        public const int Error = 1;
        public const int Warning = 2;
        public const int Information = 5;
        public const int Verbose = 6;
        // We "reuse" WPP custom severities here using our own custom mapping
        public const int Performance = 7;
        public const int EntryExit = 8;
    }
}
