/*
 * Adapts System.Timers.Timer to ITimer as a one-shot timer that fires once each time it is
 * enabled, re-raising the tick as Elapsed with itself as the argument so handlers can re-enable
 * it.
 */
using System;
using System.Timers;
using Obrotro.DeliveryServices.ServiceMonitor.Interfaces;

namespace Obrotro.DeliveryServices.ServiceMonitor.Monitor
{
    public class SystemTimer : ITimer
    {
        private readonly Timer intervalTimer;

        public SystemTimer()
        {
            // With AutoReset false the timer stops after each tick and must be switched on again
            // through Enabled.
            intervalTimer = new Timer {AutoReset = false};
            intervalTimer.Elapsed += TimerElapsed;
        }

        public event TimerElapsedHandler Elapsed;

        public bool Enabled
        {
            get { return intervalTimer.Enabled; }
            set { intervalTimer.Enabled = value; }
        }

        public long Interval
        {
            get { return Convert.ToInt64(intervalTimer.Interval); }
            // The underlying timer holds milliseconds as a double; the getter converts back to
            // long.
            set { intervalTimer.Interval = Convert.ToDouble(value); }
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (Elapsed != null)
                Elapsed(this);
        }
    }
}
