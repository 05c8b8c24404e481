/*
 * Hosts the WCF endpoint through which other mesh nodes push registration changes into this node's
 * store. StartService checks, in order, that replication is enabled in the settings, that a
 * registration store is registered and that it implements IRegistrationReplication. It then builds
 * a ServiceHost around a single ReplicationService, hooks the host's Faulted and Closing events
 * and opens it. Any failed check returns after a trace line. TerminateService later closes or
 * aborts that host and clears ReplicationHost, so this field is the state shared by start, stop
 * and the event handlers.
 */
using System;
using System.ServiceModel;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.PeerResolutionService.WCF
{
    /// <summary>
    /// Control class which starts the replication service receiving replications from other mesh nodes
    /// </summary>
    public class RegistrationReplicationController
    {
        /// <summary>
        /// Gets or sets the registration store.
        /// </summary>
        private IRegistrationStore RegistrationManager { get; set; }

        /// <summary>
        /// Property holds the replication host.
        /// </summary>
        private ServiceHost ReplicationHost { get; set; }

        /// <summary>
        /// backing field for peerResolverSettings.
        /// </summary>
        private IPeerResolverSettings peerResolverSettings;

        /// <summary>
        /// Gets the peer resolver settings.
        /// </summary>
        /// <value>
        /// The peer resolver settings.
        /// </value>
        private IPeerResolverSettings PeerResolverSettings
        {
            get
            {
                // The value is cached after the first non-null lookup. While the locator returns
                // null nothing is stored, so every access repeats the lookup.
                return peerResolverSettings ??
                       (peerResolverSettings = ServiceLocation.GetInstanceOrDefault<IPeerResolverSettings>());
            }
        }

        /// <summary>
        /// Starts the replication service.
        /// </summary>
        /// <exception cref="ObjectNotFoundException">ObjectNotFoundException.</exception>
        public virtual void StartService()
        {
            //-------------------------------------------------------
            //Do we have any replication required?
            //-------------------------------------------------------
            var settings = PeerResolverSettings;
            // Null settings and Replicate false both leave ReplicationHost null, which
            // TerminateService then treats as nothing to close.
            if (settings == null || !settings.ReplicationSettings.Replicate)
            {
                PRSTracer.Tracer.WriteInformation("[RegistrationReplicationController] RegistrationReplication is not required.");
                return;
            }

            //-------------------------------------------------------
            //We must be able to find a registration store to do replications
            //-------------------------------------------------------
            var registrationStore = ServiceLocation.GetInstanceOrDefault<IRegistrationStore>();
            // A missing store ends start-up with a warning and no host.
            if (registrationStore == null)
            {
                PRSTracer.Tracer.WriteWarning("[RegistrationReplicationController] No registration store found to replicate.");
                return;
            }
            
            //-------------------------------------------------------
            //The registration store must now support IRegistrationReplication
            //-------------------------------------------------------
            var registrationReplication = registrationStore as IRegistrationReplication;
            // The as-cast yields null when the store lacks the replication contract, so a plain
            // store is simply not replicated.
            if (registrationReplication == null)
            {
                PRSTracer.Tracer.WriteInformation("[RegistrationReplicationController] The registration store does not support replication");
                return;
            }

            PRSTracer.Tracer.WriteVerbose("Starting Replication Service...");

            ReplicationHost = CreateReplicationServiceHost(settings, registrationReplication);

            if(ReplicationHost == null)
                return;

            // Both handlers are attached before Open, so a fault or close that happens while
            // opening is still logged.
            ReplicationHost.Faulted += HostFaulted;
            ReplicationHost.Closing += HostClosing;
            // Open waits up to the configured OpenTimeout. An exception from Open propagates to
            // the caller with ReplicationHost already assigned.
            ReplicationHost.Open(settings.ReplicationSettings.Listener.OpenTimeout);

            // Logged only after Open returns, so this entry confirms the listener is actually
            // open.
            PRSLogger.ReplicationServiceOpened(settings.ReplicationSettings.Listener.Uri);
        }

        /// <summary>
        /// Terminates the service.
        /// </summary>
        public virtual void TerminateService()
        {
            // This is logged even when there is no host to stop.
            PRSLogger.ServiceTerminating();

            try
            {
                // The inner try handles failures of the shutdown itself. The outer one sees only
                // exceptions raised inside the inner handlers.
                try
                {
                    if (ReplicationHost == null)
                    {
                        PRSTracer.Tracer.WriteVerbose("[RegistrationReplicationController] No replication host to close");
                        // Returning here also skips the completion trace at the end of the method.
                        return;
                    }

                    PRSTracer.Tracer.WriteVerbose("[RegistrationReplicationController] Removing OnFaulted handler");
                    // Faulted is detached first so that a host faulting during shutdown is not
                    // reported through ServiceFaulted. Closing stays attached and is detached by
                    // HostClosing itself.
                    ReplicationHost.Faulted -= HostFaulted;

                    // Only an Opened host is closed gracefully; every other state, such as Created
                    // or Faulted, is aborted.
                    if (ReplicationHost.State == CommunicationState.Opened)
                    {
                        PRSTracer.Tracer.WriteVerbose($"[RegistrationReplicationController] Closing Replication Host");
                        // Close raises Closing, so HostClosing runs while ReplicationHost is still
                        // set, and it detaches both handlers before the field is cleared.
                        ReplicationHost.Close(PeerResolverSettings.ReplicationSettings.Listener.CloseTimeout);
                    }
                    else
                    {
                        PRSTracer.Tracer.WriteVerbose("[RegistrationReplicationController] Aborting Replication Host");
                        ReplicationHost.Abort();
                    }

                    // Clearing the field makes a second TerminateService call take the no-host
                    // path.
                    ReplicationHost = null;
                }
                catch (TimeoutException ex)
                {
                    // A Close that exceeds CloseTimeout is logged as a warning, and the host is
                    // then aborted so it does not stay half-closed.
                    PRSLogger.TerminationTimeout(ex);

                    if (ReplicationHost != null)
                    {
                        ReplicationHost.Abort();
                        ReplicationHost = null;
                    }
                }
                catch (Exception ex)
                {
                    // Other exceptions are logged, and ReplicationHost keeps its current value.
                    PRSLogger.TerminationError(ex);
                }
            }
            catch (Exception ex)
            {
                // This receives exceptions thrown inside the inner catch blocks, for example by
                // their logging calls or by the Abort after a timeout. It logs them and rethrows
                // them to the caller.
                PRSLogger.TerminationError(ex);
                throw;
            }

            PRSTracer.Tracer.WriteVerbose("[RegistrationReplicationController] TerminateService complete.");
        }

        /// <summary>
        /// Host is closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HostClosing(object sender, EventArgs e)
        {
            // Fires on every close of the host, including the Close in TerminateService.
            PRSLogger.ServiceClosing();

            if (ReplicationHost == null)
                return;

            // Detaching both handlers means a host closed by any route no longer calls back into
            // this controller.
            ReplicationHost.Faulted -= HostFaulted;
            ReplicationHost.Closing -= HostClosing;
        }

        /// <summary>
        /// Host has faulted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void HostFaulted(object sender, EventArgs e)
        {
            // Only logs the fault. The host is neither closed nor recreated here, so it stays
            // faulted until TerminateService aborts it.
            PRSLogger.ServiceFaulted();
        }

        /// <summary>
        /// Create replication host
        /// </summary>
        /// <param name="peerResolverSettings"></param>
        /// <param name="registrationReplication"></param>
        /// <returns></returns>
        private static System.ServiceModel.ServiceHost CreateReplicationServiceHost(
            IPeerResolverSettings peerResolverSettings, IRegistrationReplication registrationReplication)
        {
            var tracer = PRSTracer.Tracer;

            // The check skips writing the timeout details when verbose tracing is off.
            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("Creating Registration Replication Wcf Service Host...");
                tracer.WriteVerbose("Replication Timeouts: Open: {0} Close: {1}", 
                    peerResolverSettings.ReplicationSettings.Listener.OpenTimeout, 
                    peerResolverSettings.ReplicationSettings.Listener.CloseTimeout);
            }

            // Passing an instance makes WCF serve every call with this one object. WCF requires
            // InstanceContextMode.Single for such hosts, and ReplicationService declares it.
            var host = new ServiceHost(new ReplicationService(peerResolverSettings, registrationReplication));

            tracer.WriteVerbose("Adding Endpoint at: {0}", peerResolverSettings.ReplicationSettings.Listener.Uri);
            // The endpoint's contract, binding and address all come from the replication listener
            // settings. The same Listener supplies the open and close timeouts used elsewhere in
            // this class.
            host.AddServiceEndpoint(
                typeof(IRegistrationReplication),
                peerResolverSettings.ReplicationSettings.Listener.GetBinding(),
                peerResolverSettings.ReplicationSettings.Listener.Uri);

            Util.ConfigureServiceHost(host, peerResolverSettings.ReplicationSettings.Listener);

            return host;
        }
    }
}
