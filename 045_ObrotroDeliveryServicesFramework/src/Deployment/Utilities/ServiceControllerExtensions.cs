using System;
using System.ServiceProcess;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities
{
    /// <summary>
    /// Start and stop a service and wait for it, failing with ServiceOperationTimeOutException.
    /// </summary>
    public static class ServiceControllerExtensions
    {
        public static void StartService(this ServiceController service, TimeSpan timeout)
        {
            service.Start();
            WaitFor(service, ServiceControllerStatus.Running, timeout);
        }

        public static void ShutDownService(this ServiceController service, TimeSpan timeout)
        {
            service.Stop();
            WaitFor(service, ServiceControllerStatus.Stopped, timeout);
        }

        private static void WaitFor(ServiceController service, ServiceControllerStatus status, TimeSpan timeout)
        {
            try
            {
                // A negative timeout waits without limit.
                if (timeout < TimeSpan.Zero)
                {
                    service.WaitForStatus(status);
                }
                else
                {
                    service.WaitForStatus(status, timeout);
                }
            }
            catch (System.ServiceProcess.TimeoutException e)
            {
                throw new ServiceOperationTimeOutException(string.Format("Service {0} did not reach {1}", service.ServiceName, status), e) { Timeout = timeout };
            }
        }
    }
}
