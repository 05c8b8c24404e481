/*
 * Takes a snapshot of the local machine's services and copies each one's name, display name and
 * running flag into plain ServiceInfo objects, so each controller can be disposed as soon as it
 * has been read.
 */
using System.Collections.Generic;
using System.ServiceProcess;
using Obrotro.DeliveryServices.ServiceMonitor.Interfaces;

namespace Obrotro.DeliveryServices.ServiceMonitor.Monitor
{
    public class ServiceControllerInfoProvider : IServiceInfoProvider
    {
        public IEnumerable<ServiceInfo> GetServices()
        {
            List<ServiceInfo> svcStatusInfo = new List<ServiceInfo>();
            ServiceController[] svcs = ServiceController.GetServices();

            foreach (ServiceController svc in svcs)
            {
                svcStatusInfo.Add(new ServiceInfo {Name = svc.ServiceName, DisplayName = svc.DisplayName, IsRunning = GetIsRunning(svc)});
                svc.Dispose();
            }

            return svcStatusInfo;
        }

        private bool GetIsRunning(ServiceController svc)
        {
            // StartPending counts as running, so a service that is still starting is not reported
            // as stopped.
            return svc.Status == ServiceControllerStatus.Running || svc.Status == ServiceControllerStatus.StartPending;
        }
    }
}
