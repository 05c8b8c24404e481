/*
 * Times a block from construction until Dispose, then passes the elapsed time to the supplied
 * callback, such as a CredentialWalletMetrics timing method inside a using block.
 */
using System;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.CredentialWallet.Metrics
{
	public class WalletTimer : IDisposable
	{
		private readonly Action<TimeSpan> timerAction;
		private readonly Stopwatch stopwatch = new Stopwatch();

		public WalletTimer(Action<TimeSpan> timerCompleteAction)
		{
			if (timerCompleteAction == null)
			{
				throw new ArgumentNullException("timerCompleteAction");
			}

			timerAction = timerCompleteAction;
			stopwatch.Start();
		}

		public void Dispose()
		{
			stopwatch.Stop();
			timerAction(stopwatch.Elapsed);
		}

	}
}
