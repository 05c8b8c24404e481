/*
 * Level values sent beside each category flag: Error, Warning, Information and Performance use 1,
 * while Verbose and EntryExit use 5.
 */
namespace Obrotro.Diagnostics.Tracing
{
    internal class LogInstanceSeverities
    {
        public const int Error = 1;
        public const int Warning = 1;
        public const int Information = 1;
        public const int Verbose = 5;
        public const int Performance = 1;
        public const int EntryExit = 5;
    }
}
