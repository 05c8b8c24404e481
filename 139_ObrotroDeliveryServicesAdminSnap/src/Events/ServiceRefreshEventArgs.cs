/*
 * Marks service events as refresh-related. It adds no data, and both constructors pass straight to
 * ServiceEventArgs.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ServiceRefreshEventArgs : ServiceEventArgs
    {
        public ServiceRefreshEventArgs(string serviceName)
            : base(serviceName)
        {
        }

        public ServiceRefreshEventArgs(string serviceName, object payload)
            : base(serviceName, payload)
        {
        }
    }
}
