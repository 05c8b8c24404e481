namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.PerformanceCounters
{
    /// <summary>
    /// Common Constants.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Name of performance counter category.
        /// </summary>
        public const string Category = "Obrotro JWT Tokens";
    }
}
