using System;
using System.ServiceProcess;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities
{
    /// <summary>
    /// A local Windows service by name: its status, and a stop or start that waits for it
    /// (failing with ServiceOperationTimeOutException).
    /// </summary>
    public static class WindowsServiceExtensions
    {
        /// <summary>
        /// The service's status, or null when no service of that name is installed.
        /// </summary>
        public static ServiceControllerStatus? GetServiceStatus(string serviceName)
        {
            using (var service = ServiceUtilities.GetService(serviceName))
            {
                return service == null ? (ServiceControllerStatus?)null : service.Status;
            }
        }

        /// <summary>
        /// Stops the service and waits until it has stopped; a stopped service is left as it is.
        /// </summary>
        public static void ShutDownService(string serviceName, TimeSpan timeout)
        {
            using (var service = new ServiceController(serviceName))
            {
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.ShutDownService(timeout);
                }
            }
        }

        /// <summary>
        /// Starts the service and waits until it runs.
        /// </summary>
        public static void StartService(string serviceName, TimeSpan timeout)
        {
            using (var service = new ServiceController(serviceName))
            {
                service.StartService(timeout);
            }
        }
    }
}
