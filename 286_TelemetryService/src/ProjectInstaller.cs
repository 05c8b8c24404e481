/*
 * Installer hooks for the service set up in the designer part. Before install and before
 * uninstall, the matching hook stops an existing service with the same name if it is running, and
 * after install the service is started. Any error while stopping is written to the event log and
 * rethrown as InstallException, which fails that install or uninstall step.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Diagnostics;
using System.Linq;

namespace TelemetryService
{
    /// <summary>
    /// Installer class for the service
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void serviceInstaller1_BeforeInstall(object sender, InstallEventArgs e)
        {
            try
            {
                ServiceController[] services = ServiceController.GetServices();
                // Matches the exact service name; no match means nothing is installed yet and
                // there is nothing to stop.
                var svc = services.FirstOrDefault(s => s.ServiceName == serviceInstaller1.ServiceName);
                if (svc != null)
                {
                    // Stop sends the stop request and returns without waiting for the service to
                    // reach Stopped.
                    if (svc.Status != ServiceControllerStatus.Stopped &&
                        svc.Status != ServiceControllerStatus.StopPending)
                    {
                        svc.Stop();
                    }
                }
            }
            catch (Exception be)
            {
                ServiceTracing.WriteEventLog(be.Message, EventLogEntryType.Error, ServiceTracing.MessageIds.Exception);
                throw new InstallException(be.Message.ToString());
            }
        }

        private void serviceInstaller1_BeforeUninstall(object sender, InstallEventArgs e)
        {
            try
            {
                ServiceController[] services = ServiceController.GetServices();
                var svc = services.FirstOrDefault(s => s.ServiceName == serviceInstaller1.ServiceName);
                if (svc != null)
                {
                    if (svc.Status != ServiceControllerStatus.Stopped &&
                        svc.Status != ServiceControllerStatus.StopPending)
                    {
                        svc.Stop();
                    }
                }
            }
            catch (Exception be)
            {
                ServiceTracing.WriteEventLog(be.Message, EventLogEntryType.Error, ServiceTracing.MessageIds.Exception);
                throw new InstallException(be.Message.ToString());
            }
        }

        // Start the service after installation
        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
            // Starts the service by its installed name; an exception from Start is not caught here
            // and goes back to the installer.
            ServiceController sc = new ServiceController(serviceInstaller1.ServiceName);
            sc.Start();
        }
    }
}
