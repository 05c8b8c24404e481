/*
 * Starts and stops WCF service hosts for the enabled service controls found through the service
 * locator, and runs the startup modules. The constructor fills the static ServiceControls and
 * reads ServiceControlsSettings, falling back to defaults when none is registered. StartServices
 * must run before StopServices, because it creates the host list that StopServices walks.
 * CallStartUpModules is static and runs before any controller exists, since modules such as
 * ServiceHostingStartupModule register the settings the constructor reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Diagnostics;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Exceptions;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Properties;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    public class ServiceHostingController
    {
        public ServiceHostingController()
        {
            // Filtering builds a new list, so disabled controls, and controls without settings,
            // are never started or told to stop.
            ServiceControls = new ServiceControlList(ServiceLocation.GetAllInstances<IWcfServiceControl>()).ThatAreEnabled();
            ServiceControlsSettings = ServiceLocation.GetInstanceOrDefault<ServiceControlsSettings>() ?? new ServiceControlsSettings();
        }

        private ServiceControlsSettings ServiceControlsSettings { get; set; }
        private List<ServiceHost> WcfServiceHosts { get; set; }

        /// <summary>
        /// Static and replaced by each new controller, so every instance works on the most recently
        /// built list.
        /// </summary>
        public static ServiceControlList ServiceControls { get; private set; }

        public void StartServices()
        {
            TraceHelper.Tracer.WriteInformation("Attempting to start Wcf Services...");
            HandleThreadPoolSettings();
            WcfServiceHosts = new List<ServiceHost>();
            // If a host throws while opening, ForEach stops there. Hosts already opened stay in
            // WcfServiceHosts, and the exception reaches the caller.
            ServiceControls.InOrder().ForEach(StartHostedService);
            // Example: controls ordered A, B, C give hosts [A, B, C], which are reversed to [C, B,
            // A], so StopServices closes C first.
            WcfServiceHosts.Reverse();
            TraceHelper.Tracer.WriteInformation("Wcf Services started.");
        }

        private void HandleThreadPoolSettings()
        {
            ReportThreadPoolValues();
            if (ServiceControlsSettings.MinimumThreadPoolThreads != null)
            {
                // Example: a setting of 50 calls SetMinThreads(50, 50), raising both the worker
                // and the I/O completion minimums.
                int minThreads = (int) ServiceControlsSettings.MinimumThreadPoolThreads;
                TraceHelper.Tracer.WriteInformation("ThreadPool threads setting min threads to {0}", minThreads);
                ThreadPool.SetMinThreads(minThreads, minThreads);
                ReportThreadPoolValues();
            }
        }

        private static void ReportThreadPoolValues()
        {
            int workerThreads, portThreads;
            ThreadPool.GetMinThreads(out workerThreads, out portThreads);
            TraceHelper.Tracer.WriteVerbose("ThreadPool threads minWorkerThreads:{0} minIOThreads:{1}", workerThreads, portThreads);
        }

        public void StopServices()
        {
            TraceHelper.Tracer.WriteInformation("Attempting to stop Wcf Services...");
            // Every control gets OnStopping before any host is closed. ServiceControls is still in
            // the order InOrder sorted it into.
            ServiceControls.ForEach(HostedServiceStopping);
            WcfServiceHosts.ForEach(StopHostedService);
            TraceHelper.Tracer.WriteInformation("Wcf Services stopped.");
        }

        private void StartHostedService(IWcfServiceControl serviceControl)
        {
            ISpecializedWcfServiceControl specialized = serviceControl as ISpecializedWcfServiceControl;
            // Specialized controls build their own host. Otherwise the control object itself is
            // passed to ServiceHost as the singleton service instance.
            ServiceHost serviceHost = (specialized != null) ? specialized.CreateServiceHost() : new ServiceHost(serviceControl);
            // Lets the control adjust the host before event handlers are attached and the host is
            // opened.
            serviceControl.OnServiceHostCreated(serviceHost);

            serviceHost.Faulted += HostFaulted;
            serviceHost.Closing += HostClosing;

            // Open is bounded by the endpoint's OpenTimeout, and the host joins the list only
            // after it opens.
            serviceHost.Open(serviceControl.Settings.Endpoint.OpenTimeout);

            WcfServiceHosts.Add(serviceHost);
            ServiceLogger.ServiceOpened(serviceControl.Settings.Endpoint.Uri);
        }

        private static void HostedServiceStopping(IWcfServiceControl serviceControl)
        {
            // Failures are logged and swallowed, so the remaining controls still get OnStopping.
            try
            {
                TraceHelper.Tracer.WriteInformation(String.Format("Stopping service control: {0}", serviceControl.Settings.Name));
                serviceControl.OnStopping();
            }
            catch(Exception ex)
            {
                ServiceLogger.ServiceFailingDuringStop(serviceControl, ex);
            } 
        }

        private static void StopHostedService(ServiceHost serviceHost)
        {
            try
            {
                // Hosts that are faulted, closed or never opened are skipped.
                if (serviceHost.State == CommunicationState.Opened)
                {
                    serviceHost.Close();
                }
            }
            catch (TimeoutException tex)
            {
                // A timed-out close is followed by Abort, which drops the host at once.
                ServiceLogger.TerminationTimeout(tex);
                if (serviceHost != null)
                {
                    serviceHost.Abort();
                }
            }
            catch (Exception ex)
            {
                ServiceLogger.TerminationError(ex);
                // Rethrowing ends the ForEach in StopServices, so the later hosts are not closed.
                throw;
            }
        }

        private void HostClosing(object sender, EventArgs e)
        {
            ServiceLogger.ServiceClosing();
        }

        private static void HostFaulted(object sender, EventArgs e)
        {
            ServiceLogger.ServiceFaulted();
        }
        
        private static void PreRegisterComponents(IStartupModule module)
        {
            TraceHelper.Tracer.WriteInformation("Attempt to pre-register components for: {0}", 
                module.GetType().ToString());

            module.PreRegisterComponents();
        }

        private static void RegisterComponents(IStartupModule module)
        {

            TraceHelper.Tracer.WriteInformation("Attempt to register components for: {0}", 
                module.GetType().ToString());

            module.RegisterComponents();
        }

        private static void PostRegisterComponents(IStartupModule module)
        {
            TraceHelper.Tracer.WriteInformation("Attempt to post-register components for: {0}",
                module.GetType().ToString());
            
            module.PostRegisterComponents();
        }

        public static void CallStartUpModules()
        {
            // errorMessage tracks the current phase, so the wrapping exception says where the
            // failure happened. For example, a throw inside any module's RegisterComponents yields
            // the StartupModules_RegistrationError text.
            string errorMessage = Resources.StartupModules_GetInstances;

            try
            {
                List<IStartupModule> modules = ServiceLocation.GetAllInstances<IStartupModule>().ToList();
                errorMessage = Resources.StartupModules_PreRegistrationError;
                // Each phase runs over all modules before the next phase starts, so every
                // pre-registration is done before any registration.
                modules.ForEach(PreRegisterComponents);

                errorMessage = Resources.StartupModules_RegistrationError;
                modules.ForEach(RegisterComponents);
                
                errorMessage = Resources.StartupModules_PostRegistrationError;
                modules.ForEach(PostRegisterComponents);
            }
            catch (Exception ex)
            {
                throw new StartupModuleException(errorMessage, ex);
            }
        }
    }
}
