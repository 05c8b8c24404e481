namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.PerformanceCounters
{
    /// <summary>
    /// The constants.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The category.
        /// </summary>
        public const string Category = "Obrotro Saml11 Tokens";
    }
}
