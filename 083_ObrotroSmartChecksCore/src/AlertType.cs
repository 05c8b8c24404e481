namespace Obrotro.SmartChecks.Core
{
    /// <summary>
    /// The level of severity of the alert
    /// </summary>
    public enum AlertType
    {
        /// <summary>
        /// Declared first, so Error is the default value (0) of this enum.
        /// </summary>
        Error,
        Warning,
        Information
    }
}
