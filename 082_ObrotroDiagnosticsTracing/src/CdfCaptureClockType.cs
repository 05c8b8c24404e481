namespace Obrotro.Diagnostics.Tracing
{
    // Enumerates the possible basis for timestamps in cdf
    public enum CdfCaptureClockType
    {
        None = 0,                    // No time is being collected
        HighResolution = 1,        // hi-res clock using QueryPerformanceCounter
        SystemTime = 2,           // 1ms resolution, converted to local time, displays date and time out
        CpuCycles = 3,             // collected using RDTSC.  We're can't convert this to real time.
    };

    // Enumerates the file management mode for a CDF capture session
    public enum CdfCaptureFileMode
    {
        None = 0,                  // no file
        SequentialLog = 1,         // simple log, writes out to a file
        CircularLog = 2,         // circular log
        /// <summary>
        /// The value 8 continues the numbering past 2, with 3 through 7 unassigned.
        /// </summary>
        MultipleSequentialLogs = 8, // multiple seq log
    };
}
