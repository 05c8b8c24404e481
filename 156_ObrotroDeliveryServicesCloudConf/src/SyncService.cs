namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Threading;
    using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.BL;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;

    /// <summary>
    /// The sync service hosted by the service host: runs ConfigSyncService on a timer
    /// (InitialSyncDelay, then every SyncInterval) and on a POST to its Sync operation.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SyncService : ISyncService, ISpecializedWcfServiceControl
    {
        private readonly ConfigSyncService configSyncService;
        private readonly ConfigSyncSettings syncSettings;
        private Timer timer;

        public SyncService(ServiceControlSettings settings, ConfigSyncSettings syncSettings, ConfigSyncService configSyncService)
        {
            Settings = settings;
            this.syncSettings = syncSettings;
            this.configSyncService = configSyncService;
        }

        public ServiceControlSettings Settings { get; private set; }

        public void Sync()
        {
            configSyncService.Sync();
        }

        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
        }

        public void OnServiceHostCreated(ServiceHost host)
        {
            host.AddServiceEndpoint(typeof(ISyncService),
                new WebHttpBinding(Settings.Endpoint.Uri.Scheme == Uri.UriSchemeHttps ? WebHttpSecurityMode.Transport : WebHttpSecurityMode.None), "");
            timer = new Timer(state => Sync(), null, syncSettings.InitialSyncDelay, syncSettings.SyncInterval);
        }

        public void OnStopping()
        {
            timer?.Dispose();
        }

        public ServiceHost CreateServiceHost()
        {
            return new WebServiceHost(this, new[] { Settings.Endpoint.Uri });
        }
    }
}
