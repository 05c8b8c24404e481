/*
 * Creates ITimer instances so callers need not depend on a concrete timer.
 */
#region using

#endregion using

namespace Obrotro.DeliveryServices.ServiceMonitor.Interfaces
{
    public interface ITimerFactory
    {
        ITimer CreateTimer();
    }
}
