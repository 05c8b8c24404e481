namespace WingPerformanceCounters
{
    using System.Diagnostics;
    using Obrotro.DeliveryServices.PerformanceCounters;


    /// <summary>
    /// Represents a network traffic rate counter
    /// </summary>
    ///<remarks>
    /// This performance counter uses an averaging rate counter to track
    /// network traffic per unit time.
    /// </remarks>
    public partial class WingNetworkPerformanceCounter : AveragingRateTotalCounter
    {
        private const string ThisCounterName = "Network Traffic";

        /// <summary>
        /// Gets the category of the wing performance counters
        /// </summary>
        /// <value>
        /// Used to create instances of the counter
        /// </value>
        internal static string Category { get; set; }

        /// <summary>
        /// Initializes static members of the <see cref="WingNetworkPerformanceCounter"/> class
        /// </summary>
        static WingNetworkPerformanceCounter()
        {
            // The static constructor runs before any instance constructor, so Category is already
            // set when both constructors pass it to the base. Because the setter is internal, a
            // later change affects only counters created afterwards. Existing counters keep the
            // category they were built with.
            Category = "Obrotro Xml Service Communication";
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="WingNetworkPerformanceCounter"/> class
        /// </summary>
        public WingNetworkPerformanceCounter() : base(Category, "Network Traffic") {}

        /// <summary>
        ///  Initializes a new instance of the <see cref="WingNetworkPerformanceCounter"/> class
        /// </summary>
        /// <param name="instanceName">
        /// the name of the specified instances
        /// </param>
        public WingNetworkPerformanceCounter(string instanceName) : base(Category, "Network Traffic", instanceName) { }

        /// <summary>
        /// Creates the data needed to initialize the performance counters.
        /// </summary>
        internal static CounterCreationData[] CreateCounterCreationData()
        {
            // The category and counter names given to the constructors must match a counter
            // registered from this data, so register it before constructing either instance form.
            return AveragingRateTotalCounter.CreateCounterCreationData(ThisCounterName);
        }
    }
}
