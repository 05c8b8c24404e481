namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Counters
{
    /// <summary>
    /// The constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The category.
        /// </summary>
        public const string Category = "Obrotro Delegated Explicit Authentication";
    }
}
