namespace Obrotro.Diagnostics.Tracing
{
    using System.Security;

    /// <summary>
    /// The action to take after a trace is automatically stopped.
    /// </summary>
    /// <param name="performanceTracker">Information about a recently stopped trace.</param>
    /// <returns>
    /// A message to log, if any, or null.
    /// </returns>
    public delegate string PostStopAction(PerformanceTracker performanceTracker);

    /// <summary>
    /// This delegate allows a listener to review the capture options before
    /// automatically starting a trace. This may be used to either
    /// automatically add additional listeners to a trace, or it may be
    /// used to inhibit automatic tracing, by returning null, from the
    /// delegate.
    /// </summary>
    /// <param name="captureOptions">The capture options to review.</param>
    /// <returns>
    /// The capture options to use, or null to terminate the trace before
    /// it is started.
    /// </returns>
    public delegate CdfCaptureOptions ReviewCaptureOptions(CdfCaptureOptions captureOptions);

    /// <summary>
    /// Return the value for the named setting, or null if none is
    /// available.  This is a callback used to define all tracing settings.
    /// </summary>
    /// <param name="context">The trace configuration context.</param>
    /// <param name="key">The name of the setting to retrieve.</param>
    /// <returns>
    /// The setting, or null.
    /// </returns>
    public delegate string SettingGetter(
        SettingGetterContext context,
        string               key);

    /// <summary>
    /// Perform final review/update on settings to be applied. Note that
    /// this callback is only called for settings which have actually been
    /// configured by the <see cref="SettingGetter"/>.
    /// </summary>
    /// <param name="context">The trace configuration context.</param>
    /// <param name="key">The name of the setting to filter.</param>
    /// <param name="value">The value of the setting to update.</param>
    /// <returns>
    /// The updated setting.
    /// </returns>
    public delegate string SettingInterceptor(
        SettingGetterContext context,
        string               key,
        string               value);
}
