namespace Obrotro.DeliveryServices.ClusterService.Service
{
    using System;
    using System.ServiceModel;

    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.ClusterService.ClientProxy;
    using Obrotro.DeliveryServices.ClusterService.Contract;
    using Obrotro.DeliveryServices.Framework.Abstractions;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

    /// <summary>
    /// The join service as other servers call it: the authorizer's side of a join. Every call first checks the
    /// caller's version; the passcode and security code secure the join itself.
    /// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Single,
        IncludeExceptionDetailInFaults = true)]
    public class ServiceImpl : IClusterJoin, IWcfServiceControl
    {
        private static Version LocalPlatformVersion { get; set; }

        public ServiceImpl(ServiceControlSettings settings)
        {
            Logger.TraceVerbose("[ServiceImpl::Initialize] Initializing");
            LocalPlatformVersion = FrameworkControllerBase.FrameworkVersion;
            Settings = settings;

            IoCHelper.Instance.SetupIoC();

            // Every server's join service listens at the same scheme, port and path, so the proxies to other
            // servers are built from this endpoint.
            IoC.Resolve<IClientProxyFactory>().RemoteServiceUri = Settings.Endpoint.Uri;
            this.ServiceController = IoC.Resolve<ServiceController>();
        }

        private ServiceController ServiceController { get; set; }

        public ClusterAuthorizationResponse DoAuthorization(ClusterAuthorizationRequest clusterRequest)
        {
            VerifyVersion();
            return this.ServiceController.DoAuthorization(clusterRequest);
        }

        public ClusterDetailsResponse GetClusterDetails(ClusterDetailsRequest clusterRequest)
        {
            VerifyVersion();
            return this.ServiceController.GetClusterDetails(clusterRequest);
        }

        public ClusterConfirmResponse ConfirmJoinerSetup(ClusterConfirmRequest clusterRequest)
        {
            VerifyVersion();
            return this.ServiceController.ConfirmJoinerSetup(clusterRequest);
        }

        public ClusterResponse ConfirmSetupComplete(ClusterCompleteRequest clusterRequest)
        {
            VerifyVersion();
            return this.ServiceController.ConfirmSetupComplete(clusterRequest);
        }

        private static void VerifyVersion()
        {
            ServiceUtilities.VerifyVersionCompatibility(LocalPlatformVersion, OperationContext.Current.IncomingMessageHeaders);
        }

        #region IWcfServiceControl Members

        public ServiceControlSettings Settings { get; private set; }

        public void OnStopping()
        {
        }

        public void OnServiceHostCreated(ServiceHost host)
        {
            Logger.TraceVerbose("[ServiceImpl::OnServiceHostCreated] WCF service is{0} enabled", Settings.Enabled ? "" : " not");
            host.AddServiceEndpoint(typeof(IClusterJoin), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);
        }

        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
        }

        #endregion
    }
}
