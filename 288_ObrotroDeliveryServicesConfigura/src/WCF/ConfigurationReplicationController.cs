/*
 * Hosts the ConfigurationReplication WCF service on one endpoint described by the replication
 * configuration section. StartService builds the host, attaches the fault and closing handlers and
 * opens it. A fault aborts the host and runs StartService again, while closing detaches both
 * handlers, so a fault after a close no longer triggers a restart. TerminateService closes or
 * aborts the host between two overridable hooks, and AfterTerminate always runs.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.WCF
{
    #region Namespaces

    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using Obrotro.DeliveryServices.ConfigurationReplication.Configuration;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Interfaces;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
    using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
    using Obrotro.DeliveryServices.Wcf.Configuration;

    #endregion Namespaces

    public class ConfigurationReplicationController
    {
        #region Static Fields

        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        #endregion Static Fields

        #region Fields

        private IConfigurationReplicationSettings settings;

        #endregion Fields

        #region Properties

        private ServiceHost Host { get; set; }

        private IConfigurationReplicationSettings Settings
        {
            // Loaded from the configuration section on first access and cached in the field, so
            // every later read reuses the same object.
            get { return this.settings ?? (this.settings = ConfigurationReplicationConfigSection.GetSection()); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Each call replaces Host with a newly built host. The handlers are attached before Open,
        /// so a fault from then on reaches HostFaulted. The open timeout comes from the endpoint
        /// settings.
        /// </summary>
        public virtual void StartService()
        {
            Tracer.WriteVerbose("Starting Configuration Replication Windows Service...");

            this.Host = this.CreateServiceHost();
            this.Host.Faulted += this.HostFaulted;
            this.Host.Closing += this.HostClosing;
            this.Host.Open(this.Settings.Endpoint.OpenTimeout);

            ConfigurationReplicationLogger.ServiceOpened(this.Settings.Endpoint.Uri);
        }

        private ServiceHost CreateServiceHost()
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("Creating WCF Service Host for the Configuration Replication Windows service...");
                Tracer.WriteVerbose("WCF Timeouts: Open: {0} Close: {1}", this.Settings.Endpoint.OpenTimeout, this.Settings.Endpoint.CloseTimeout);
                Tracer.WriteVerbose("Endpoint: {0}", this.Settings.Endpoint.Uri);
            }

            var serviceHost = new ServiceHost(typeof(ConfigurationReplication));            

            // Remove the existing ThrottlingBehavior, and set it to the new values
            var throttle = serviceHost.Description.Behaviors.Find<ServiceThrottlingBehavior>();
            // Description.Behaviors is keyed by type and rejects a second behavior of the same
            // type, so any existing throttling behavior must be removed before the new one is
            // added.
            if (throttle != null)
            {
                serviceHost.Description.Behaviors.Remove<ServiceThrottlingBehavior>();
            }

            // Fixed limits that replace whatever throttling the host description started with;
            // configuration does not change them.
            throttle = new ServiceThrottlingBehavior
                       {
                           MaxConcurrentCalls = 250,
                           MaxConcurrentSessions = 500,
                           MaxConcurrentInstances = 750
                       };
            serviceHost.Description.Behaviors.Add(throttle);

            // The configured binding must be a NetTcpBinding, or the cast throws
            // InvalidCastException. Its send and receive timeouts are set to 20 minutes whatever
            // the configuration says.
            var binding = (NetTcpBinding)Settings.Endpoint.GetBinding();
            binding.SendTimeout = TimeSpan.FromMinutes(20);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(20);

            serviceHost.AddServiceEndpoint(typeof(IConfigurationReplication), binding, this.Settings.Endpoint.Uri);

            Util.ConfigureServiceHost(serviceHost, this.Settings.Endpoint);

            return serviceHost;
        }

        /// <summary>
        /// Close runs only when the host is Opened, with a zero timeout. If it times out, the host
        /// is aborted and the exception is swallowed; any other exception is logged and rethrown.
        /// Host is set to null only after the close path finishes, so the abort branch still finds
        /// it.
        /// </summary>
        public virtual void TerminateService()
        {
            try
            {
                ConfigurationReplicationLogger.ServiceTerminating();
                this.BeforeTerminate();
                

                if (this.Host != null)
                {
                    if (this.Host.State == CommunicationState.Opened)
                    {
                        this.Host.Close(new TimeSpan(0));
                    }

                    this.Host = null;
                }
            }
            catch (TimeoutException ex)
            {    
                ConfigurationReplicationLogger.TerminationTimeout(ex);
                if (this.Host != null)
                {
                    this.Host.Abort();
                }
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.TerminationError(ex);
                throw;
            }
            finally
            {
                this.AfterTerminate();
            }
        }

        /// <summary>
        /// Hook for subclasses, run after the termination log entry and before the host is closed;
        /// empty here.
        /// </summary>
        protected virtual void BeforeTerminate()
        {
        }

        /// <summary>
        /// Hook for subclasses, run from the finally block, so it executes even when closing
        /// throws.
        /// </summary>
        protected virtual void AfterTerminate()
        {
        }

        private void HostClosing(object sender, EventArgs e)
        {
            ConfigurationReplicationLogger.ServiceClosing();
            // Detaches both handlers from the host currently held in Host, read at the time of the
            // event.
            this.Host.Faulted -= this.HostFaulted;
            this.Host.Closing -= this.HostClosing;
        }

        private void HostFaulted(object sender, EventArgs e)
        {
            ConfigurationReplicationLogger.ServiceFaulted();
            Tracer.WriteError("ConfigurationReplicationController: WCF Service HostFaulted. attempting restart...");
            // Abort discards the faulted host, then StartService builds, wires and opens a new
            // one; an exception from that restart propagates out of this event handler.
            this.Host.Abort();
            StartService();
        }

        #endregion Methods
    }
}
