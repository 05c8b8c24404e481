/*
 * Windows service that hosts the WCF services. OnStart sets up the Windsor service locator, runs
 * the startup modules, builds a ServiceHostingController and opens its services, asking the
 * service manager for more time before each step. Any exception during start is logged, and the
 * service then stops itself. OnStop and OnShutdown both lead to StopServices, which runs only if a
 * controller was created.
 */
using System.ServiceProcess;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Diagnostics;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    public class HostingWindowsService : ServiceBase
    {
        private ServiceHostingController serviceHostingController;

        public HostingWindowsService()
        {
            CanShutdown = true;
            CanStop = true;
        }

        protected override void OnStart(string[] args)
        {
            RequestAdditionalTime();

            TraceHelper.Tracer.WriteInformation("Starting Hosting Service...");
            
            try
            {
                WindsorServiceLocatorInitializer.Initialize();
                RequestAdditionalTime();
                
                // Startup modules must run before the controller is built, because the
                // controller's constructor looks up the components they register.
                ServiceHostingController.CallStartUpModules();
                RequestAdditionalTime();
                
                serviceHostingController = new ServiceHostingController();
                RequestAdditionalTime();
                
                serviceHostingController.StartServices();
            }
            catch (System.Exception e)
            {
                ServiceLogger.ServiceError(e);
                // Stop leads to OnStop. The null check there covers failures that happen before
                // the controller was assigned.
                Stop();
            }

            // Written even after a failure, because the catch block does not return.
            TraceHelper.Tracer.WriteInformation("Service hosting started");
        }

        protected override void OnStop()
        {
            RequestAdditionalTime();

            TraceHelper.Tracer.WriteInformation("Stopping the Windows Service...");

            if (serviceHostingController != null)
            {
                serviceHostingController.StopServices();
            }

            TraceHelper.Tracer.WriteInformation("The Windows Service was stopped.");
        }

        protected override void OnShutdown()
        {
            Stop();
        }

        /// <summary>
        /// Extends the start or stop deadline by 2 minutes, that is 120000 ms, each time it is
        /// called.
        /// </summary>
        private void RequestAdditionalTime()
        {
            try
            {
                RequestAdditionalTime((int)2.Minutes().TotalMilliseconds);
            }
            catch (System.NotImplementedException)
            {
                // mono-service has no service manager to ask for time.
            }
        }
    }
}
