/*
 * Defines the "Get icon" counter of the "Obrotro Receiver for Web" category, and supplies the
 * creation data the installer registers for it.
 */
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.Web.PerformanceCounters
{
	public class IconPerformanceCounter : AveragingRateTotalCounter
	{
		private const string ThisCounterName = "Get icon";

		/// <summary>
		/// Passes the same category and counter name that the installer registers.
		/// </summary>
		public IconPerformanceCounter()
			: base("Obrotro Receiver for Web", "Get icon")
		{
		}

		public static System.Diagnostics.CounterCreationData[] CreateCounterCreationData()
		{
			return CreateCounterCreationData(ThisCounterName);
		}
	}
}
