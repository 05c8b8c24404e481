using System;
using System.ServiceModel;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.PeerResolutionService.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Properties;
using Obrotro.DeliveryServices.PeerResolutionService.Registration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.PeerResolutionService.WCF
{
    /// <summary>
    /// This is a mesh registration program. Use this program to register or
    /// refresh a mesh address in the registration store.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PeerResolverService : IPeerResolverContract, IWcfServiceControl
    {
        /// <summary>
        /// Gets or sets the access authorization.
        /// </summary>
        /// <value>The access authorizer.</value>
        private Authorizer AccessAuthorization { get; set; }

        /// <summary>
        /// Role name checked by the Authorizer on every resolver operation.
        /// </summary>
        public const string PeerResolverAccessRoleName = "accessPnrs";

        /// <summary>
        /// Backing field for RefreshInterval property.
        /// </summary>
        private TimeSpan refreshInterval = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Object used to lock instance members for thread-safe updating.
        /// </summary>
        private readonly object serviceLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="PeerResolverService"/> class.
        /// </summary>
        public PeerResolverService(ServiceControlSettings pnrsSettings)
        {
            Settings = pnrsSettings;
        }

        /// <summary>
        /// Gets or sets the <see cref="Registrar" /> used to store registrations on this machine.
        /// </summary>
        /// <value>The registrar.</value>
        private Registrar Registrar { get; set; }

        /// <summary>
        /// Gets or sets the RefreshInterval which is returned with all responses.  This tells the client how
        /// long they should wait before sending a Refresh request.
        /// </summary>
        /// <value>The refresh interval.</value>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="value" /> does not equal System.TimeSpan greater than or equal to System.TimeSpan.Zero.
        /// </exception>
        public TimeSpan RefreshInterval
        {
            get { return refreshInterval; }

            set
            {
                // Zero is allowed and tells clients to refresh at once; only negative spans are
                // rejected.
                if (value < TimeSpan.Zero)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, Resources.NegativeRefreshInterval);
                }

                // The lock serialises writers; readers take the field unlocked, which is atomic
                // enough for a TimeSpan only on 64-bit processes.
                lock (serviceLock)
                {
                    refreshInterval = value;
                }
            }
        }

        /// <summary>
        /// Registers the specified register information.
        /// </summary>
        /// <param name="registerInfo">The register information.</param>
        /// <returns></returns>
        public RegisterResponseInfo Register(RegisterInfo registerInfo)
        {
            // Demand the caller of this method is authorised to make the it.
            AccessAuthorization.Demand();
            // Registrar and AccessAuthorization are set only in OnServiceHostCreated when the
            // endpoint is enabled, so every operation needs that to have run first.
            return Registrar.AddRegistration(registerInfo, RefreshInterval);
        }

        /// <summary>
        /// Updates the specified RegisterInfo with the specified information.
        /// </summary>
        /// <param name="updateInfo">Info containing the registration id of the registration to update and
        /// the updated node information.</param>
        /// <returns>Returns information about the result of the update.  This field will be supplied with the
        /// registration id and also some info about how long the client should wait before refreshing again.
        /// </returns>
        public RegisterResponseInfo Update(UpdateInfo updateInfo)
        {
            // Demand the caller of this method is authorised to make the it.
            AccessAuthorization.Demand();
            return Registrar.UpdateRegistration(updateInfo, RefreshInterval);
        }

        /// <summary>
        /// Resolves the specified resolve information.
        /// </summary>
        /// <param name="resolveInfo">The resolve information.</param>
        /// <returns></returns>
        public ResolveResponseInfo Resolve(ResolveInfo resolveInfo)
        {
            // Demand the caller of this method is authorised to make the it.
            AccessAuthorization.Demand();
            return Registrar.Resolve(resolveInfo);
        }

        /// <summary>
        /// Unregisters the specified EndpointAddress11.
        /// </summary>
        /// <param name="unregisterInfo">Info containing the registration id of the registration to remove.</param>
        public void Unregister(UnregisterInfo unregisterInfo)
        {
            // Demand the caller of this method is authorised to make the it.
            AccessAuthorization.Demand();
            Registrar.RemoveRegistration(unregisterInfo);
        }

        /// <summary>
        /// Refreshes the registration connection of the relevant registration identified by the refreshInfo object.
        /// </summary>
        /// <param name="refreshInfo">Info containing the registration id of the required registration and a new set of creds.</param>
        /// <returns></returns>
        public RefreshResponseInfo Refresh(RefreshInfo refreshInfo)
        {
            // Demand the caller of this method is authorised to make the it.
            AccessAuthorization.Demand();
            return Registrar.RefreshRegistration(refreshInfo, RefreshInterval);
        }


        /// <summary>
        /// Retrieves the the service settings.  The settings supplied identify all the endpoints available.  This information is 
        /// used for failover and will not be returned via the Resolve method.
        /// </summary>
        /// <returns></returns>
        public ServiceSettingsResponseInfo GetServiceSettings()
        {
            // Demand the caller of this method is authorised to make the it.
            AccessAuthorization.Demand();
            // Always returns an empty settings response; no failover endpoints are supplied.
            return new ServiceSettingsResponseInfo();
        }

        /// <summary>
        /// Gets or sets settings.
        /// </summary>
        public ServiceControlSettings Settings { get; private set; }

        /// <summary>
        /// Called when stopping.
        /// </summary>
        public void OnStopping()
        {
            // Stopping the resolver also shuts the replication host, since both live in this one
            // process.
            ServiceLocation.GetInstance<RegistrationReplicationController>().TerminateService();
        }

        /// <summary>
        /// Called when [service host created].
        /// </summary>
        /// <param name="host">The host.</param>
        /// <exception cref="ArgumentNullException"><paramref name="host" /> is <see langword="null" />.</exception>
        public void OnServiceHostCreated(ServiceHost host)
        {
            PRSTracer.Tracer.WriteVerbose(
                "PeerResolverService.OnServiceHostCreated: WCF service is{0} enabled",
                Settings.Enabled ? "" : " not");

            // A disabled service adds no endpoint and leaves Registrar and AccessAuthorization
            // null.
            if (!Settings.Enabled)
            {
                return;
            }

            host.AddServiceEndpoint(
                typeof(IPeerResolverContract),
                Settings.Endpoint.GetBinding(),
                Settings.Endpoint.Uri);

            // Fault messages sent to callers never carry server exception details.
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);

            // Registrar is created only after the endpoint exists, and replaced each time a host
            // is created.
            Registrar = new Registrar();

            PRSTracer.Tracer.WriteVerbose("PeerResolverService.OnServiceHostCreated: Creating Access Role");

            AccessAuthorization = new Authorizer(Settings.Endpoint, PeerResolverAccessRoleName);
        }

        /// <summary>
        /// Called when [created].
        /// </summary>
        /// <param name="serviceControlSettings">The service control settings.</param>
        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            PRSTracer.Tracer.WriteVerbose("PeerResolverService.OnCreated");
        }
    }
}
