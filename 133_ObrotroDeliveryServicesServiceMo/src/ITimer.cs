/*
 * Describes a timer that can be switched on or off, has an interval, and raises Elapsed.
 */
#region using

#endregion using

namespace Obrotro.DeliveryServices.ServiceMonitor.Interfaces
{
    /// <summary>
    /// Handlers receive the timer that fired.
    /// </summary>
    public delegate void TimerElapsedHandler(ITimer timer);

    public interface ITimer
    {
        event TimerElapsedHandler Elapsed;
        bool Enabled { get; set; }
        long Interval { get; set; }
    }
}
