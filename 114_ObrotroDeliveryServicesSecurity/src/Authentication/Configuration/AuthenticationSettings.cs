namespace Obrotro.DeliveryServices.Security.Authentication.Configuration
{
    /// <summary>
    /// How the authentication services log log-on attempts, and whether they hide the reason an
    /// account was refused and collect evidence for the federated authentication service (FAS).
    /// </summary>
    public class AuthenticationSettings
    {
        /// <summary>
        /// Which log-on attempts are logged.
        /// </summary>
        public enum LogLevel
        {
            None,
            Failures,
            Success,
            All,
            Verbose
        }

        public LogLevel LoggingLevel { get; set; }

        public bool HideAccountErrors { get; set; }

        public bool CollectFasEvidence { get; set; }
    }
}
