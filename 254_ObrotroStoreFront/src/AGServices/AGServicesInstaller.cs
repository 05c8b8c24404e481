/*
 * Creates an IIS web application for the AG services feature on a given site and returns the
 * resulting service configuration. AddAGServicesService checks its arguments and stores whether
 * the host URI uses HTTPS in a field. It then creates the shared application pool, builds the web
 * application instance through the base Add, and attaches the AG feature with a separate feature
 * installer. Finally it reads the first root-config feature produced by a factory for that site.
 * CreateProperties reports the stored HTTPS flag, so the flag is set before any install step runs.
 */
namespace Obrotro.StoreFront.AGServices {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using Obrotro.DeliveryServices.Framework.Feature.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.AGServices;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Model;

    public class AGServicesInstaller : InstallWebApplicationBase {
        private const string applicationPoolName = "Obrotro Delivery Services Resources";
        private const string eventSource = "Obrotro AG Services";
        /// <summary>
        /// Holds whether the host URI last passed to AddAGServicesService used https, for
        /// CreateProperties to read; it stays false until that method runs.
        /// </summary>
        private bool isHttps;

        public AGServicesInstaller(IFrameworkManagement management, ICertificateManagement certificateManagement,
            ISecurityGroupManagement securityGroupManagement, IIISUtilities IisUtilities)
            : base(management, certificateManagement, securityGroupManagement, IisUtilities) {}

        public AGServicesService AddAGServicesService(Uri hostbaseUri, long siteId, string virtualPath = "/AGServices") {
            if (hostbaseUri == null) {
                throw new ArgumentNullException("hostbaseUri");
            }

            if (virtualPath == null) {
                throw new ArgumentNullException("virtualPath");
            }

            Trace.WriteLine(string.Format("AGServicesInstaller::AddAGServicesService: Virtual Path: {0}", virtualPath));

            isHttps = hostbaseUri.Scheme.Equals("https");

            try {
                IISUtilities.CreateApplicationPool(applicationPoolName);

                IWebApplicationInstance webApplicationInstance = Add(virtualPath, null, applicationPoolName, siteId, eventSource);

                var webApplication = new InstallWebFeatureBase(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                Trace.WriteLine(string.Format("AGServicesInstaller::AddAGServicesService: Adding AG Feature to AGServices WebApplication"));
                webApplication.Add(FeatureConstants.AGServicesFeatureType, webApplicationInstance);

                // First() throws InvalidOperationException if the factory yields no features; the
                // catch below logs that and rethrows it.
                return
                    (AGServicesService)
                        FrameworkManagement.GetRootConfigBasedFeatures(new AGServicesServiceFactory(siteId)).First();
            }
            catch (Exception e) {
                Trace.WriteLine(string.Format("AGServicesService::AddAGServicesService: Failed to add AG Services WebApplicationInstance: Virtual Path: {0}. {1}", virtualPath, e));
                // A bare throw keeps the original stack trace after the failure has been logged.
                throw;
            }
        }

        /// <summary>
        /// Adds the HTTPS flag as "True" or "False" and a fixed friendly name to the base property
        /// set; Dictionary.Add throws ArgumentException if the base already holds either key.
        /// </summary>
        protected override Dictionary<string, string> CreateProperties() {
            Dictionary<string, string> properties = base.CreateProperties();
            properties.Add("UseHttps", isHttps.ToString());
            properties.Add("Friendly Name", "AGDiscover");

            return properties;
        }
    }
}
