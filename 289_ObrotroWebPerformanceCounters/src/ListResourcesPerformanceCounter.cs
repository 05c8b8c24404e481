/*
 * Defines the "List resources" counter of the "Obrotro Receiver for Web" category, and supplies
 * the creation data the installer registers for it.
 */
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.Web.PerformanceCounters
{
	public class ListResourcesPerformanceCounter : AveragingRateTotalCounter
	{
		private const string ThisCounterName = "List resources";

		/// <summary>
		/// Passes the same category and counter name that the installer registers.
		/// </summary>
		public ListResourcesPerformanceCounter()
			: base("Obrotro Receiver for Web", "List resources")
		{
		}

		public static System.Diagnostics.CounterCreationData[] CreateCounterCreationData()
		{
			return CreateCounterCreationData(ThisCounterName);
		}
	}
}
