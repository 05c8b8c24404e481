namespace Obrotro.StoreFront.Cloud.Authorization
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;

    using Obrotro.StoreFront.Cloud.Authorization.Model;

    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Cloud.Authorization.Properties;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model;


    /// <summary>
    /// Cloud Service Authorization feature installer.
    /// </summary>
    public class CloudServiceAuthorizationInstaller : InstallWebFeatureBase
    {
        /// <summary>
        /// The Feature Type GUID for Cloud Service Authorization which uses the <see cref="CloudServiceAuthorizationSettings"/> class.
        /// </summary>
        public static readonly Guid FeatureTypeGuid = new Guid("58D8317A-1BD0-48CD-9514-0A23C0FE171B");

        /// <summary>
        /// The display name for Cloud Service Authorization.
        /// </summary>
        public const string FeatureName = "CloudServiceAuthorization";

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudServiceAuthorizationInstaller"/> class.
        /// </summary>
        /// <param name="management">The framework management interface.</param>
        /// <param name="certificateManagement">The certificate management interface.</param>
        /// <param name="securityGroupManagement">The security group management interface.</param>
        public CloudServiceAuthorizationInstaller(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
        }

        /// <summary>
        /// Create a new <see cref="CloudServiceAuthorizationSettings"/> feature and settings object for the specified web application.
        /// Get or install the feature class prior to adding the feature class instance if it does not already exist.
        /// </summary>
        /// <param name="featureInstance">The parent web application.</param>
        /// <param name="authEnabled">Flag indicating whether the configuration is enabled and active</param>
        /// <param name="serviceUrl">The absolute Url of the Cloud Service for which authorization is required</param>
        /// <param name="serviceName">The name of the Cloud Service</param>
        /// <param name="serviceInstanceId">The hosting instance identifier of the Cloud Service</param>
        /// <param name="privateKey">The Base64 encoded key to use when signing the Cloud Service authorization</param>
        /// <returns>The created Cloud Service Authorization configuration settings object.</returns>
        public CloudServiceAuthorizationSettings AddCloudServiceAuthorization(IFeatureInstance featureInstance, bool authEnabled, List<Uri> serviceUrl, string serviceName, string serviceInstanceId, string privateKey)
        {
            // Only a web application instance carries the site id, virtual path, config location
            // and tenant needed below, so any other feature instance is rejected as out of range
            // rather than null.
            var webApp = featureInstance as IWebApplicationInstance;
            if (webApp == null)
            {
                throw new ArgumentOutOfRangeException("featureInstance");
            }

            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }

            // An empty instance id is accepted here, unlike the service name and key; only null is
            // refused.
            if (serviceInstanceId == null)
            {
                throw new ArgumentNullException("serviceInstanceId");
            }

            // The key is only checked for presence here; Base64 form is enforced by the cmdlet
            // validator, not by this method.
            if (string.IsNullOrEmpty(privateKey))
            {
                throw new ArgumentNullException("privateKey");
            }

            // The feature class must exist before an instance of it can be added under the web
            // application.
            this.FrameworkManagement.GetOrInstallClass(FeatureTypeGuid, FeatureName);

            // First() throws when the web application has no descendant of the WING feature type,
            // so this assumes that structure is already deployed.
            IFeatureInstance wingInstance = this.FrameworkManagement.FrameworkController.GetDescendentInstancesOfClass(featureInstance, FeatureConstants.WINGFeatureType).First();
            // The new feature instance is attached under the WING instance, not directly under the
            // web application.
            IFeatureInstance subInstance = this.Add(FeatureTypeGuid, wingInstance);

            // The configuration is opened from the web application's own config file so Save
            // writes back to that file.
            Configuration configuration = ConfigurationUtil.ReadConfigurationFromFile(webApp.ConfigLocation);
            var featureSettings = new CloudServiceAuthorizationSettings(webApp.SiteId, webApp.VirtualPath, configuration, webApp.TenantId, featureInstance.Id, subInstance.Id);
            featureSettings.Settings.Enabled = authEnabled;

            // A null URL list leaves ServiceUrls as read from the file; duplicates in the list are
            // added as they stand.
            if (serviceUrl != null)
            {
                // AbsoluteUri stores the normalized form, so a URL with escaped characters is
                // saved escaped.
                serviceUrl.ForEach(serv => { featureSettings.Settings.ServiceUrls.Add(serv.AbsoluteUri); });
            }

            featureSettings.Settings.ServiceName = serviceName;
            featureSettings.Settings.InstanceId = serviceInstanceId;
            featureSettings.Settings.PrivateKey = privateKey;
            // Nothing is written to the config file until this call; the feature instance above is
            // already added even if it fails.
            featureSettings.Save();
            return featureSettings;
        }
    }
}
