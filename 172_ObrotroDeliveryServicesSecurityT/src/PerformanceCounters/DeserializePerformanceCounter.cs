namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.PerformanceCounters
{
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters;

    /// <summary>
    /// Token Deserialize operation performance counter.
    /// </summary>
    public class DeserializePerformanceCounter : AveragingRateTotalCounter
    {
        /// <summary>
        /// Counter name.
        /// </summary>
        public const string DecryptionCounterName = "Token Deserialization";

        /// <summary>
        /// Initializes a new instance of the <see cref="DeserializePerformanceCounter" /> class.
        /// </summary>
        public DeserializePerformanceCounter()
            : base(Constants.Category, DecryptionCounterName)
        {
        }

        /// <summary>
        /// Create the deserialization token counter.
        /// </summary>
        /// <returns>Create counter creation data.</returns>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            // This uses the same name as the constructor, so the installed counters match the ones
            // the instance opens.
            return AveragingRateTotalCounter.CreateCounterCreationData(DecryptionCounterName);
        }
    }
}
