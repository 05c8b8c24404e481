/*
 * Exposes the local cluster-join operations over WCF: starting a join, reading its status and
 * fetching the passcode. Every operation first checks the caller's platform version and the
 * endpoint's authorizer, returning a Failed response on denial, and otherwise hands off to the
 * shared ServiceController taken from the IoC container. The hosting framework supplies the
 * settings to the constructor and later calls OnServiceHostCreated, which adds the endpoint from
 * those same settings.
 */
namespace Obrotro.DeliveryServices.ClusterService.Service
{
    using System;
    using System.ServiceModel;

    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.ClusterService.Contract;
    using Obrotro.DeliveryServices.Framework.Abstractions;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ClusterService.Service.Properties;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

    /// <summary>
    /// One instance serves all calls and handles them one at a time, so calls through this service
    /// reach the controller serially.
    /// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Single,
        IncludeExceptionDetailInFaults = true)]
    public class ServiceLocalImpl : IClusterJoinLocal, IWcfServiceControl
    {
        /// <summary>
        /// Static, so each construction overwrites it with the framework version that incoming
        /// calls are compared against.
        /// </summary>
        private static Version LocalPlatformVersion { get; set; }

        /// <summary>
        /// SetupIoC must run before the resolve below, because ServiceController is put into the
        /// container only by that setup.
        /// </summary>
        public ServiceLocalImpl(ServiceControlSettings settings)
        {
            Logger.TraceVerbose("[ServiceLocalImpl::Initialize] Initializing");
            LocalPlatformVersion = FrameworkControllerBase.FrameworkVersion;
            Settings = settings;

            // set up client access restrictions
            Authorizer = new Authorizer(Settings.Endpoint);

            IoCHelper.Instance.SetupIoC();
            this.ServiceController = IoC.Resolve<ServiceController>();
        }

        private Authorizer Authorizer { get; set; }

        private ServiceController ServiceController { get; set; }

        public ClusterResponse StartJoinCluster(ClusterJoinRequest joinRequest)
        {
            Logger.TraceVerbose("[ServiceLocalImpl::StartJoinCluster] Verifying access");
            if (!IsAuthorizedAccess())
            {
                Logger.TraceError("[ServiceLocalImpl::StartJoinCluster] Access denied");
                return new ClusterJoinResponse { StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage, Status = ClusterJoinStatus.Failed };
            }

            return this.ServiceController.StartJoinCluster(joinRequest);
        }

        public ClusterJoinResponse GetJoinStatus()
        {
            if (!IsAuthorizedAccess())
            {
                Logger.TraceError("[ServiceLocalImpl::GetJoinStatus] Access denied");
                return new ClusterJoinResponse { StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage, Status = ClusterJoinStatus.Failed };
            }
            return this.ServiceController.GetJoinStatus();
        }

        // GetPassCode returns the Passcode the local machine is using to secure the joining process.
        public ClusterPasscodeResponse GetPasscode()
        {
            Logger.TraceVerbose("[ServiceLocalImpl::GetPasscode] Verifying access");

            if (!IsAuthorizedAccess())
            {
                Logger.TraceError("[ServiceLocalImpl::GetPasscode] Access denied");
                return new ClusterPasscodeResponse { StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage, Status = ClusterJoinStatus.Failed };
            }

            return this.ServiceController.GetPasscode();
        }

        private bool IsAuthorizedAccess()
        {
            // Sits outside the try, so anything this throws propagates to the caller rather than
            // turning into a denied result; it reads OperationContext.Current, which is set only
            // while a WCF call is being handled.
            ServiceUtilities.VerifyVersionCompatibility(LocalPlatformVersion, OperationContext.Current.IncomingMessageHeaders);
            try
            {
                // Denial is signalled by an exception; any exception here, whatever its type, is
                // logged and becomes false.
                Authorizer.Demand();
            }
            catch (Exception e)
            {
                Logger.TraceError("[ServiceLocalImpl::IsAuthorizedAccess] Access denied, {0}", e);
                return false;
            }

            Logger.TraceVerbose("[ServiceLocalImpl::IsAuthorizedAccess] Access permitted");
            return true;
        }

        #region IWcfServiceControl Members


        public ServiceControlSettings Settings
        {
            get;
            private set;
        }

        /// <summary>
        /// Both lifecycle hooks are empty because the service needs no work when it stops or is
        /// created.
        /// </summary>
        public void OnStopping()
        {
        }

        public void OnServiceHostCreated(System.ServiceModel.ServiceHost host)
        {
            Logger.TraceVerbose("[ServiceLocalImpl::OnServiceHostCreated] WCF service is {0} enabled", Settings.Enabled ? "" : " not");
            // The endpoint is added whatever Settings.Enabled says; the flag only changes the log
            // line above.
            host.AddServiceEndpoint(typeof(IClusterJoinLocal), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);
        }

        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
        }

        #endregion
    }
}
