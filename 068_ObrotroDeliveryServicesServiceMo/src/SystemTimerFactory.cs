/*
 * Hands out a new one-shot SystemTimer on each CreateTimer call.
 */
using Obrotro.DeliveryServices.ServiceMonitor.Interfaces;

namespace Obrotro.DeliveryServices.ServiceMonitor.Monitor
{
    public class SystemTimerFactory : ITimerFactory
    {
        public ITimer CreateTimer()
        {
            return new SystemTimer();
        }
    }
}
