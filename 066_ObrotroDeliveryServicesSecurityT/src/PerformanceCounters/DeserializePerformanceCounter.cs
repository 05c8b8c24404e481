namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.PerformanceCounters
{
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters;

    /// <summary>
    /// The deserialize performance counter.
    /// </summary>
    public class DeserializePerformanceCounter : AveragingRateTotalCounter
    {
        /// <summary>
        /// The decryption counter name.
        /// </summary>
        public const string DecryptionCounterName = "Token Deserialization";

        /// <summary>
        /// Initializes a new instance of the <see cref="DeserializePerformanceCounter"/> class.
        /// </summary>
        public DeserializePerformanceCounter()
            : base(Constants.Category, DecryptionCounterName)
        {
        }

        /// <summary>
        /// Creates the <see cref="CounterCreationData"/> used for the performance counter.
        /// </summary>
        /// <returns>
        /// The <see cref="CounterCreationData"/>.
        /// </returns>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            // The counter data is built from the same name the constructor registers with, so the
            // installed counter matches the one written at runtime.
            return CreateCounterCreationData(DecryptionCounterName);
        }
    }
}
