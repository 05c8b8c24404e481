/*
 * Adds the Roaming web application to an IIS site and configures its root Roaming service.
 * AddRoaming checks its arguments, records whether the host base URI uses HTTPS, creates a stopped
 * application pool, adds the web application, and attaches the Roaming feature to it. On a cloud
 * server it also adds the cloud services feature and leaves the token service id empty. Otherwise
 * it creates a self-signed certificate for the pool account and a token manager that trusts that
 * certificate for the host base audience. Both paths then add an internal beacon and routing URL
 * and save, and the pool is started only off cloud servers. The isHttps field links AddRoaming to
 * the properties built by CreateProperties.
 */
namespace Obrotro.StoreFront.Roaming
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Common;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFront.Model.TokenManagement;
    using Obrotro.StoreFront.Model.WebServices;
    using Obrotro.StoreFrontConfiguration;
    using Obrotro.StoreFrontConfiguration.Model.Common;

    /// <summary>
    ///     Installs the Roaming web application within IIS.
    /// </summary>
    public class RoamingInstaller : InstallWebApplicationBase
    {
        #region Private Fields

        /// <summary>
        /// Friendly name given to the self-signed certificate created on non-cloud servers.
        /// </summary>
        private const string roamingCertificateFriendlyName = "Roaming Certificate";
        /// <summary>
        /// The same pool name is used when creating the pool, adding the application and starting
        /// the pool.
        /// </summary>
        private string applicationPoolName = "Obrotro Delivery Services Resources";
        /// <summary>
        /// Holds the value for the UseHttps property that CreateProperties adds, so it has to be
        /// set before anything builds the properties.
        /// </summary>
        private bool isHttps = false;
        private const string defaultInternalBeaconId = "c77873ee-2345-43b6-a772-e03e351c146e";

        #endregion Private Fields

        /// <summary>Initializes a new instance of the <see cref="RoamingInstaller"/> class.</summary>
        public RoamingInstaller(Obrotro.StoreFrontConfiguration.Interfaces.IFrameworkManagement management, Obrotro.StoreFront.ConfigurationManager.Interfaces.ICertificateManagement certificateManagement, Obrotro.StoreFront.ConfigurationManager.Interfaces.ISecurityGroupManagement securityGroupManagement, Obrotro.StoreFront.ConfigurationManager.Interfaces.IIISUtilities iisUtilities)
            : base(management, certificateManagement, securityGroupManagement, iisUtilities)
        {
        }

        #region Methods

        /// <summary>
        ///     Add Roaming web application to this web site.
        /// </summary>
        /// <param name="hostbaseUri">IIS object to which the application has to be added.</param>
        /// <param name="virtualPath">The virtual path of the StoreFront web application.</param>
        /// <param name="siteId">Site ID of the IIS Website to which the Storefront has to be added.</param>
        /// <param name="eventSource">The event source name.</param>
        public RoamingService AddRoaming(Uri hostbaseUri, string virtualPath, long siteId, string eventSource = "Obrotro Roaming Services")
        {
            if (hostbaseUri == null)
            {
                throw new ArgumentNullException("hostbaseUri");
            }
            if (virtualPath == null)
            {
                throw new ArgumentNullException("virtualPath");
            }

            Trace.WriteLine(string.Format("RoamingInstaller::AddRoaming: Virtual Path: {0}", virtualPath));
            isHttps = hostbaseUri.Scheme.Equals("https");
            try
            {                             
                // The pool is created stopped; it is only started after the service has been
                // saved, and only on non-cloud servers.
                var appPool = this.IISUtilities.CreateStoppedApplicationPool(applicationPoolName);

                var roamingInstance = this.Add(virtualPath, null, applicationPoolName, siteId, eventSource);

                var installWebFeatureBase = new InstallWebFeatureBase(this.FrameworkManagement, this.CertificateManagement, this.SecurityGroupManagement);
                Trace.WriteLine("RoamingInstaller::AddRoaming: Adding Roaming Feature to Roaming WebApplication");
                // The Roaming feature is attached to the new web application instance, and the
                // cloud branch then attaches its extra feature to this Roaming feature.
                var roamingFeature = installWebFeatureBase.Add(FeatureConstants.RoamingFeatureType, roamingInstance);

                RoamingService roamingService;

                if (ServerInfo.LocalServer.IsCloudServer)
                {
                    installWebFeatureBase = new InstallWebFeatureBase(FrameworkManagement, this.CertificateManagement, this.SecurityGroupManagement);
                    installWebFeatureBase.Add(FeatureConstants.CloudServicesFeatureType, roamingFeature);

                    // First takes the first service the factory yields for this site and throws if
                    // there is none, which the catch below rethrows.
                    roamingService = (RoamingService)this.FrameworkManagement.GetRootConfigBasedFeatures(new ConfigurationManager.Factory.RoamingServiceFactory(siteId)).First();
                    // The cloud path stores an empty token service id because it creates no local
                    // token manager.
                    roamingService.Roaming.CommonData.Add(new ObjectData("TokenServiceId") {Value = string.Empty});
                }
                else
                {
                    roamingService = (RoamingService)this.FrameworkManagement.GetRootConfigBasedFeatures(new ConfigurationManager.Factory.RoamingServiceFactory(siteId)).First();

                    // The certificate is created for the pool account, which is read from the pool
                    // created above.
                    var roamingCertificate = this.CertificateManagement.CreateSelfSignedCertificate(roamingCertificateFriendlyName, appPool.Account.Value);
                    Trace.WriteLine(string.Format("RoamingInstaller::AddRoaming: Created self-signed certificate: {0}", roamingCertificate.Thumbprint));

                    // This generated id ties the certificate entry to the token manager, whose
                    // TrustedIssuers DecipherId holds the same value.
                    var certRef = Guid.NewGuid().ToString();
                    roamingService.Certificates.Add(new Certificate(certRef) {Thumbprint = roamingCertificate.Thumbprint});

                    // The token manager id is recorded under TokenServiceId as well, so the
                    // Roaming data points at the manager made here.
                    var tokenSBCId = Guid.NewGuid().ToString();
                    roamingService.TokenManagers.Add(
                        new TokenManager(tokenSBCId)
                        {
                            DisplayName = "Roaming Consumer",
                            TrustedIssuers = new TrustedIssuers {DecipherId = certRef},
                            AllowedAudiences = new Audiences {new Audience(HostUtilities.CreateAudienceName(hostbaseUri)) {AudienceUri = hostbaseUri}}
                        });
                    roamingService.Roaming.CommonData.Add(new ObjectData("TokenServiceId") {Value = tokenSBCId});
                }

                roamingService.Roaming.Beacons.Internal.Add(new Beacon(defaultInternalBeaconId) { Path = hostbaseUri.AbsoluteUri });
                roamingService.Routing.HostbaseUrl = hostbaseUri;
                // Saving happens before the pool starts, so the application starts with the
                // finished configuration.
                roamingService.Save();

                if (!ServerInfo.LocalServer.IsCloudServer)
                {
                    this.IISUtilities.StartApplicationPool(applicationPoolName);
                }

                return roamingService;
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("RoamingInstaller::AddRoaming: Failed to add Roaming WebApplicationInstance: Virtual Path: {0}. {1}", virtualPath, e));
                // The bare throw keeps the original stack trace after the failure has been traced.
                throw;
            }
        }

        /// <summary>
        ///     Create web application instance properties dictionary, 
        ///     adding the HTTPS flag and the friendly name.
        /// </summary>
        protected override Dictionary<string, string> CreateProperties()
        {
            // Dictionary.Add throws if the base properties already contain either key added below.
            Dictionary<string, string> properties = base.CreateProperties();

            // bool.ToString gives "True" or "False", so an https host base URI gives UseHttps
            // "True".
            properties.Add("UseHttps", isHttps.ToString());
            properties.Add("Friendly Name", "RoamingFeature");
            return properties;
        }

        #endregion Methods
    }
}
