/*
 * Defines the performance counter that measures how fast claims are created, and supplies the
 * creation data that the installer registers for it.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Counters
{
    /// <summary>
    /// Performance counter for tracking rate of claim requests.
    /// </summary>
    public class DelegatedDirectoryClaimCounter : AverageRateTotalCounterStopWatch
    {
        public const string DirectoryClaimCounterName = "Create Claim";

        /// <summary>
        /// The category literal has the same text as Constants.Category, so this counter opens the
        /// category that the installer creates.
        /// </summary>
        public DelegatedDirectoryClaimCounter()
            : base("Obrotro Delegated Directory Claim Factory", DirectoryClaimCounterName, true)
        {
        }

        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(DirectoryClaimCounterName);
        }
    }
}
