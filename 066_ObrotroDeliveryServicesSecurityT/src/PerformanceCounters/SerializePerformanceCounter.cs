namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.PerformanceCounters
{
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters;

    /// <summary>
    /// The serialize performance counter.
    /// </summary>
    public class SerializePerformanceCounter : AveragingRateTotalCounter
    {
        /// <summary>
        /// The encryption counter name.
        /// </summary>
        public const string EncryptionCounterName = "Token Serialization";

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializePerformanceCounter"/> class.
        /// </summary>
        public SerializePerformanceCounter()
            : base(Constants.Category, EncryptionCounterName)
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
            // The counter data is built from the same name the constructor uses, so the installer
            // creates exactly this counter.
            return CreateCounterCreationData(EncryptionCounterName);
        }
    }
}
