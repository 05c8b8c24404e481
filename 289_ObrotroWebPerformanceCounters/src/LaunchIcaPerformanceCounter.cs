/*
 * Defines the "Get Ica file" counter of the "Obrotro Receiver for Web" category, and supplies the
 * creation data the installer registers for it.
 */
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.Web.PerformanceCounters
{
	public class LaunchIcaPerformanceCounter : AveragingRateTotalCounter
	{
		private const string ThisCounterName = "Get Ica file";

		/// <summary>
		/// Passes the same category and counter name that the installer registers.
		/// </summary>
		public LaunchIcaPerformanceCounter()
			: base("Obrotro Receiver for Web", "Get Ica file")
		{
		}

		public static System.Diagnostics.CounterCreationData[] CreateCounterCreationData()
		{
			return CreateCounterCreationData(ThisCounterName);
		}
	}
}
