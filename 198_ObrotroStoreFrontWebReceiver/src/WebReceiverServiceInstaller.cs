/*
 * Creates and removes Receiver for Web services on an IIS site. AddReceiverForWebService creates a
 * stopped application pool and adds the web application through the base class. It then reads the
 * new configuration back as a WebReceiverService and fills in the discovery URL, the
 * receiver-config download and the token managers. Off cloud servers it also adds authentication
 * methods and a self-signed signing certificate. It saves the settings and only then starts the
 * pool. The isHttps and friendly-name fields are set at the start of each add, and
 * CreateProperties reads them. RemoveReceiverForWebService detaches the authentication service and
 * all linked stores, then deletes the web application instance.
 */
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.StoreFront.Authentication;
using Obrotro.StoreFront.Authentication.Protocols;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFront.Stores;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.StoreFront.WebReceiver
{
    public class WebReceiverServiceInstaller : InstallWebReceiverBase
    {
        // Authentication Methods
        private const string authenticationMethod_Explicit = "ExplicitForms";
        /// <summary>
        /// Together with ExplicitForms, these three names form the allow-list below.
        /// </summary>
        private const string authenticationMethod_Passthrough = "IntegratedWindows";
        private const string authenticationMethod_Smartcard = "Certificate";
        /// <summary>
        /// Used as it stands, as one of the allowed authentication method names.
        /// </summary>
        private const string authenticationMethod_Gateway = "GallaVik";
        /// <summary>
        /// Protocol that is enabled on the store's authentication service when a non-anonymous
        /// store is linked.
        /// </summary>
        private const string mireTorProtocolName = "MireTor";

        /// <summary>
        /// Only enabled store protocols whose names match this list, ignoring case, are copied to
        /// the Web Receiver's authentication methods.
        /// </summary>
        private readonly string[] validAuthenticationMethods = new string[]
        {
            authenticationMethod_Explicit,
            authenticationMethod_Passthrough,
            authenticationMethod_Smartcard,
            authenticationMethod_Gateway
        };
        /// <summary>
        /// The same name is used to create the pool, to bind the web application to it, and to
        /// start it at the end.
        /// </summary>
        private string webReceiverAppPoolName = "Obrotro Receiver for Web";
        /// <summary>
        /// Set from the site URL on each AddReceiverForWebService call and read by
        /// CreateProperties.
        /// </summary>
        private bool isHttps;
        private const string webReceiverProducerName = "Receiver for Web Token Producer";
        private const string webReceiverConsumerName = "Receiver for Web Token Consumer";
        /// <summary>
        /// Copied from the friendlyName argument on each add; CreateProperties reports it as
        /// "Friendly Name".
        /// </summary>
        private string receiverForWebFriendlyName;

        public WebReceiverServiceInstaller(IFrameworkManagement management,
            ICertificateManagement certificateManagement,
            ISecurityGroupManagement securityGroupManagement,
            IIISUtilities IisUtilities)
            : base(management, 
                   certificateManagement, 
                   securityGroupManagement,
                   IisUtilities)
        {
        }

        /// <summary>
        /// With the defaults, the service lands at /Obrotro/ReceiverForWeb, is named "Store
        /// Receiver", and uses the non-classic experience.
        /// </summary>
        public WebReceiverService AddReceiverForWebService(
            StoreService storeService, 
            long siteId, 
            string virtualPath = "/Obrotro/ReceiverForWeb",
            string friendlyName = "Store Receiver", 
            bool classicReceiverExperience = false)
        {
            try
            {
                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddReceiverForWebService: Virtual Path: {0}, Friendly Name: {1}", virtualPath, friendlyName));

                var siteUrl = FrameworkManagement.GetSite(siteId).HostbaseUrl;
                
                // The scheme is compared exactly with "https", so a site whose base URL is http
                // gives isHttps = false.
                isHttps = siteUrl.Scheme.Equals("https");
                receiverForWebFriendlyName = friendlyName;

                // The pool is created stopped and is started only after all settings are saved,
                // and only on non-cloud servers.
                IAppPool webReceiverAppPool = this.IISUtilities.CreateStoppedApplicationPool(webReceiverAppPoolName, new TimeSpan(0, 0, 0), new[] { new TimeSpan(0, 2, 0) });
                Trace.WriteLine("WebReceiverServiceInstaller::AddReceiverForWebService: Created Receiver for Web Application Pool");

                // The returned instance is the root application, used as the parent for the cloud
                // services feature below.
                var webReceiverInstance = Add(
                    virtualPath,
                    webReceiverAppPoolName,
                    siteId,
                    "Default.htm");

                if (ServerInfo.LocalServer.IsCloudServer)
                {
                    var webFeatureInstaller = new InstallWebFeatureBase(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                    webFeatureInstaller.Add(FeatureConstants.CloudServicesFeatureType, (IFeatureInstance)webReceiverInstance);
                }

                // Reads back the configuration just created, filtered by site and virtual path.
                // First() throws if nothing matches, which goes to the failure trace and rethrow.
                var webReceiverSettings = (WebReceiverService) FrameworkManagement.GetRootConfigBasedFeatures(
                    new WebReceiverServiceFactory(this.IISUtilities, siteId) { VirtualPath = virtualPath }).First();

                // Clearing first means the only token managers are the two added below, or none at
                // all on a cloud server.
                webReceiverSettings.TokenManagers.Clear();
                webReceiverSettings.WebReceiver.ClientSettings.PluginAssistant.Html5.Enabled = Html5ClientMode.Fallback;
                
                // Discovery is reached through the store's own URL: the site base URL, then the
                // store virtual path, then "/discovery".
                var baseStoreUrl = HostUtilities.JoinUrlFragments(
                    siteUrl.AbsoluteUri, 
                    storeService.VirtualPath);

                webReceiverSettings.WebReceiver.ServerSettings.DiscoveryService.Url = new Uri(HostUtilities.JoinUrlFragments(baseStoreUrl, "/discovery"));

                // set receiver config here
                bool receiverConfigEnabled = true;
                string receiverConfigDownloadPath = "ServiceRecord/GetDocument/receiverconfig.cr";
                // For an anonymous store the receiver-config download is turned off and its path
                // left empty.
                if (storeService.Service.Anonymous)
                {
                    receiverConfigEnabled = false;
                    receiverConfigDownloadPath = "";
                }

                webReceiverSettings.WebReceiver.ClientSettings.UserInterface.ReceiverConfiguration.Enabled = receiverConfigEnabled;
                webReceiverSettings.WebReceiver.ClientSettings.UserInterface.ReceiverConfiguration.DownloadUrl = receiverConfigDownloadPath;

                var authenticationManager = new AuthenticationManager(FrameworkManagement);
                var authService = authenticationManager.GetStoreAuthenticationService(storeService);

                if (!ServerInfo.LocalServer.IsCloudServer)
                { 
                    if (!storeService.Service.Anonymous)
                    {
                        // Only protocols that are currently enabled on the store's authentication
                        // service are considered.
                        var runningProts = authService.Authentication.ProtocolChoices.Where(prot => prot.Enabled).Select(enabledProt => enabledProt.Name).ToList();

                        foreach (var prot in runningProts.Where(prot => validAuthenticationMethods.Contains(prot, StringComparer.OrdinalIgnoreCase)))
                        {
                            webReceiverSettings.WebReceiver.ServerSettings.Authentication.Methods.Add(prot);
                        }
                    }

                    // The certificate is created for the pool's account, then registered under a
                    // new GUID that the token managers below refer to.
                    X509Certificate2 cert = this.CertificateManagement.CreateSelfSignedCertificate(friendlyName, webReceiverAppPool.Account.Value);
                    var certGuid = Guid.NewGuid().ToString();
                    webReceiverSettings.Certificates.Add(new Obrotro.StoreFront.Model.Common.Certificate(certGuid) { Thumbprint = cert.Thumbprint });

                    var receiverForWebGuid = Guid.NewGuid().ToString();
                    var receiverProducer = new TokenManager(receiverForWebGuid)
                    {
                        DisplayName = webReceiverProducerName,
                    };
                    // The producer signs with the certificate GUID, and the consumer trusts the
                    // same GUID as its issuer, which ties the two managers together.
                    receiverProducer.RelyingParties.SigningId = certGuid;

                    var receiverConsumerGuid = Guid.NewGuid().ToString();
                    var receiverConsumer = new TokenManager(receiverConsumerGuid)
                    {
                        DisplayName = webReceiverConsumerName,
                        TrustedIssuers = { DecipherId = certGuid}
                    };
                    webReceiverSettings.TokenManagers.Add(receiverConsumer);
                    webReceiverSettings.TokenManagers.Add(receiverProducer);

                    // Only a non-anonymous store links its authentication service to the Web
                    // Receiver, saves it, and enables the MireTor protocol on it.
                    if (!storeService.Service.Anonymous)
                    {
                        ((IAuthenticatedService)webReceiverSettings).SetAuthenticationService(authService, siteUrl);

                        authService.Save();

                        IProtocolManagement protocolManagement = new ProtocolManagement(FrameworkManagement);
                        protocolManagement.SetAuthenticationProtocolEnabledState(authService, new List<string>() { mireTorProtocolName }, true);

                    }
                }

                // A single Save persists every change above, and it happens before the pool is
                // started.
                webReceiverSettings.WebReceiver.ClassicReceiverExperience = classicReceiverExperience;
                webReceiverSettings.Save();

                if (!ServerInfo.LocalServer.IsCloudServer)
                {
                    IISUtilities.StartApplicationPool(webReceiverAppPoolName);
                }

                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddReceiverForWebService: Service Configured, Virtual Path: {0}, SiteId: {1}", virtualPath, siteId));

                return webReceiverSettings;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddReceiverForWebService: Failed to add Receiver for Web Service WebApplicationInstance: Virtual Path: {0}. {1}", virtualPath, ex));
                throw;
            }
        }

        /// <summary>
        /// Adds "UseHttps" as "True" or "False" and the friendly name, both taken from the latest
        /// AddReceiverForWebService call. Dictionary.Add throws if the base dictionary already has
        /// either key.
        /// </summary>
        protected override Dictionary<string, string> CreateProperties()
        {
            var properties = base.CreateProperties();

            properties.Add("UseHttps", isHttps.ToString());
            properties.Add("Friendly Name", receiverForWebFriendlyName);

            return properties;
        }

        /// <summary>
        /// Remove a Receiver for Web Service and all its associated settings.
        /// </summary>
        /// <param name="webReceiverService">The Receiver for Web Service to remove.</param>
        public void RemoveReceiverForWebService(WebReceiverService webReceiverService)
        {
            // The null check is outside the try block, so it is not traced as a removal failure.
            if (webReceiverService == null)
            {
                throw new ArgumentNullException("webReceiverService");
            }

            try
            {
                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::RemoveReceiverForWebService: Removing Receiver for Web Service. Virtual Path: {0}, SiteId: {1}", webReceiverService.VirtualPath, webReceiverService.SiteId));
                
                // unassociate the endpoint
                var authenticationManager = new AuthenticationManager(FrameworkManagement);
                // The Web Receiver may have no authentication service; in that case the detach
                // step is skipped.
                var authService = authenticationManager.GetWebReceiverAuthenticationService(webReceiverService);
                if (authService != null)
                {
                    ((IAuthenticatedService)webReceiverService).RemoveAuthenticationService(authService);
                    authService.Save();
                }

                // unassociate all stores where there is some association
                var storeManagement = new StoreManagement(FrameworkManagement);
                // Each store that uses this Web Receiver has its receiver endpoints cleared and is
                // saved on its own.
                foreach (var service in storeManagement.GetStoresUsingReceiverForUnifiedExperience(webReceiverService))
                {
                    storeManagement.ClearReceiverEndpoints(service);
                    service.Save();
                }

                // remove the entire webreceiver tree
                var webReceiverInstance = GetRootWebApplicationInstance(webReceiverService) as IFeatureInstance;
                // If the root instance cannot be found or is not a feature instance, deletion is
                // skipped. The links above are still cleared, and the success trace is still
                // written.
                if (webReceiverInstance != null)
                {
                    Trace.WriteLine(string.Format("WebReceiverServiceInstaller::RemoveReceiverForWebService: Removing Receiver for Web Service feature. Virtual Path: {0}, SiteId: {1}", webReceiverService.VirtualPath, webReceiverService.SiteId));
                    FrameworkManagement.FrameworkController.DeleteInstance(webReceiverInstance.Id, true);
                }

                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::RemoveReceiverForWebService: Removed Receiver for Web Service. Virtual Path: {0}, SiteId: {1}", webReceiverService.VirtualPath, webReceiverService.SiteId));

            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::RemoveReceiverForWebService: Failed to remove Receiver for Web Service: Virtual Path: {0}. {1}", webReceiverService.VirtualPath, ex));
                throw;
            }
        }
    }
}
