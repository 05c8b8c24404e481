namespace ScoutUtil.Utils.Common
{
    public static class Constants
    {
        /// <summary>
        /// The Windows service name of the telemetry service.
        /// </summary>
        public const string OBROTRO_TELEMETRY_SERVICE = "ObrotroTelemetryService";

        /// <summary>
        /// A remote telemetry service at this version or later is always accepted.
        /// </summary>
        public const string MINIMUM_REMOTE_VERSION = "3.12";
    }
}
