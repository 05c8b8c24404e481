namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.PerformanceCounters
{
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters;

    /// <summary>
    /// The serialize performance counter.
    /// </summary>
    public class SerializePerformanceCounter : AveragingRateTotalCounter
    {
        /// <summary>
        /// Counter name.
        /// </summary>
        public const string EncryptionCounterName = "Token Serialization";

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializePerformanceCounter" /> class.
        /// </summary>
        public SerializePerformanceCounter()
            : base(Constants.Category, EncryptionCounterName)
        {
        }

        /// <summary>
        /// Create the counter creation data.
        /// </summary>
        /// <returns>New counter creation data.</returns>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            // This uses the same name as the constructor, so the installer creates exactly the
            // counters this class writes to.
            return AveragingRateTotalCounter.CreateCounterCreationData(EncryptionCounterName);
        }
    }
}
