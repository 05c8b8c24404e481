namespace Obrotro.Diagnostics.Tracing
{
    // Severity of CDF events, increasing severity values(0 the highest)
    public enum CdfSeverity
    {
        /// <summary>
        /// Lower values are more severe, so comparisons run opposite to the numeric order.
        /// </summary>
        Critical = 0,             // max, Critical error conditions
        Urgent = 1,              // Urgent, Should be corrected immediately
        Significant = 2,           // Should be given attention
        Important = 3,            // Important
        ImportantDetailed = 4,      // Detailed info about important events
        Informational = 5,        // Informational
        InformationalDetailed = 6,  // Detailed Informational events
        Notable = 7,          // Typically of interest
        NotableDetailed = 8,    // Detailed Notable Events
        Insignificant = 9,       // Mostly for Debug purposes
    };
}
