/*
 * Holds one service's name, display name and whether it is currently running.
 */
#region using
#endregion

namespace Obrotro.DeliveryServices.ServiceMonitor.Interfaces
{
    public class ServiceInfo
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool IsRunning { get; set; }
    }
}
