/*
 * Defines the "Get launch status" counter of the "Obrotro Receiver for Web" category, and supplies
 * the creation data the installer registers for it.
 */
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.Web.PerformanceCounters
{
	public class LaunchStatusPerformanceCounter : AveragingRateTotalCounter
	{
		private const string ThisCounterName = "Get launch status";

		/// <summary>
		/// Passes the same category and counter name that the installer registers.
		/// </summary>
		public LaunchStatusPerformanceCounter()
			: base("Obrotro Receiver for Web", "Get launch status")
		{
		}

		public static System.Diagnostics.CounterCreationData[] CreateCounterCreationData()
		{
			return CreateCounterCreationData(ThisCounterName);
		}
	}
}
