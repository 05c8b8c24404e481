/*
 * Defines the "Login attempts" counter of the "Obrotro Receiver for Web" category, and supplies
 * the creation data the installer registers for it.
 */
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.Web.PerformanceCounters
{
	public class LoginAttemptPerformanceCounter : AveragingRateTotalCounter
	{
		private const string ThisCounterName = "Login attempts";

		/// <summary>
		/// Passes the same category and counter name that the installer registers.
		/// </summary>
		public LoginAttemptPerformanceCounter()
			: base("Obrotro Receiver for Web", "Login attempts")
		{
		}

		public static System.Diagnostics.CounterCreationData[] CreateCounterCreationData()
		{
			return CreateCounterCreationData(ThisCounterName);
		}
	}
}
