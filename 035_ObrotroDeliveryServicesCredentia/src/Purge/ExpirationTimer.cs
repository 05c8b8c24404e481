/*
 * Raises the Tick event on a fixed period, one hour by default, by forwarding each
 * System.Threading.Timer callback to subscribers; disposing stops the ticks.
 */
using System;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Purge
{
    public class ExpirationTimer : IDisposable
    {
        private static readonly int DefaultTickInterval = (int)1.Hours().TotalMilliseconds;
        private readonly Timer purgeTimer;
        private bool disposed;
        public event EventHandler Tick;

        public ExpirationTimer() : this(DefaultTickInterval) { }

        public ExpirationTimer(int interval)
        {
            // Due time and period are both the interval, so the first Tick comes one full interval
            // after construction, not at once.
            purgeTimer = new Timer(PurgeTimer, null, interval, interval);
        }

        ~ExpirationTimer()
        {
            // Passing false makes Dispose return early, so the timer is released only by an
            // explicit Dispose call.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            //Dont dispose multiple times
            if (!disposing || disposed)
            {
                return;
            }

            try
            {
                if (purgeTimer != null)
                {
                    purgeTimer.Dispose();
                }
            }
            finally
            {
                disposed = true;
            }
        }

        private void PurgeTimer(object state)
        {
            // Copying to a local keeps an unsubscribe on another thread from nulling the handler
            // between the check and the call.
            EventHandler handler = Tick;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
