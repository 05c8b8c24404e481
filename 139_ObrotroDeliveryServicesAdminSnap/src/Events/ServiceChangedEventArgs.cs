/*
 * Refresh-style service payload for ServiceChangedNotificationEvent. Its sole constructor requires
 * a payload argument, which may be null.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ServiceChangedEventArgs : ServiceRefreshEventArgs
    {
        public ServiceChangedEventArgs(string serviceName, object payload)
            : base(serviceName, payload)
        {
        }
    }
}
