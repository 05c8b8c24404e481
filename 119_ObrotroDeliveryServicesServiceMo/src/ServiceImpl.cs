namespace Obrotro.DeliveryServices.ServiceMonitor.Service
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceMonitor.Configuration;
    using Obrotro.DeliveryServices.ServiceMonitor.Contract;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

    /// <summary>
    /// Service implementation.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ServiceImpl : IServiceMonitor, ISpecializedWcfServiceControl
    {
        /// <summary>
        /// Gets or sets the service monitor.
        /// </summary>
        private IServiceMonitor ServiceMonitor { get; set; }

        /// <summary>
        /// Returns a list of all monitored services.
        /// </summary>
        /// <returns>List with statuses.</returns>
        public List<ServiceStatus> GetSFServicesStatus()
        {
            // Every call goes to the one shared monitor; with a single instance and multiple
            // concurrency, requests can reach it in parallel.
            return ServiceMonitor.GetSFServicesStatus();
        }

        /// <summary>
        /// Initializes new instance of <see cref="ServiceImpl" /> class.
        /// </summary>
        /// <param name="settings">WCF settings.</param>
        /// <param name="serviceMonitor">The service monitor.</param>
        public ServiceImpl(ServiceControlSettings settings, IServiceMonitor serviceMonitor)
        {
            TraceHelper.Tracer.WriteVerbose("[ServiceImpl::Initialize] Initializing");
            Settings = settings;

            ServiceMonitor = serviceMonitor;
        }

        /// <summary>
        /// Gets Service (or this component in general) specific settings.
        /// </summary>
        public ServiceControlSettings Settings { get; private set; }

        /// <summary>
        /// Called by the WindowsServiceHost before the service gets shut down.
        /// </summary>
        public void OnStopping()
        {
        }

        /// <summary>
        /// Raised when the WCF <see cref="System.ServiceModel.ServiceHost" /> was created.
        /// </summary>
        /// <param name="host">Newly created service host.</param>
        public void OnServiceHostCreated(ServiceHost host)
        {
            TraceHelper.Tracer.WriteVerbose("[ServiceImpl::OnServiceHostCreated] WCF service is{0} enabled", Settings.Enabled ? "" : " not");
            // The binding follows the endpoint address: an https address turns on transport
            // security and anything else runs unsecured, so the address alone picks the protocol.
            // The empty relative address places the endpoint at the base address.
            host.AddServiceEndpoint(typeof(IServiceMonitor),
                new WebHttpBinding(Settings.Endpoint.Uri.Scheme == Uri.UriSchemeHttps ? WebHttpSecurityMode.Transport : WebHttpSecurityMode.None), "");

            // Faults sent to clients carry no exception details.
            host.IncludeExceptionDetailInFaults(false);

            // Throttling comes from the endpoint settings and applies to the whole host.
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);
        }

        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
        }

        /// <summary>
        /// Create the service host for the implemented WCF component.
        /// </summary>
        /// <returns>A <see cref="ServiceHost"/> for the WCF component.</returns>
        public ServiceHost CreateServiceHost()
        {
            // Passing this instance makes the host use it as the singleton, which the single
            // instance mode on the class needs; a service object handed to the host is only
            // accepted in that mode.
            var host = new WebServiceHost(this, new[] { Settings.Endpoint.Uri });

            return host;
        }
    }
}
