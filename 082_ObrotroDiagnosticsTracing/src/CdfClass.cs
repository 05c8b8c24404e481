namespace Obrotro.Diagnostics.Tracing
{
    // The Universal Classes that may be specified/registered for CDF events (buckets for severities).
    // These are registered for all modules, and may be mapped to CDF severity values.
    public enum CdfClass
    {
        /// <summary>
        /// The values are single-bit flags, which lets classes be combined as a mask. The gaps
        /// between them are unassigned.
        /// </summary>
        Error = 1,                 // Errors
        Information = 2,             // General Information
        EntryExit = 8,                 // Entry/Exit
        Performance = 16,  		       // Performance counters
        Warning = 64,              // Warnings
        Verbose = 1024,             // Detailed verbose tracing, use for development instrumentation
    };
}
