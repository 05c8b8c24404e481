namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// The action to take when a stop trace is received through CdfTraceSource.
    /// </summary>
    /// <param name="performanceTracker">
    /// Information about a recently stopped trace.
    /// </param>
    /// <returns>
    /// A message to trace, if any, or null.
    /// </returns>
    public delegate string TraceSourcePostStopAction(
        TraceSourceStopwatch performanceTracker);
}
