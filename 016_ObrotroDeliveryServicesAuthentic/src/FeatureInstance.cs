/*
 * Extends the protocol feature's deployment for cloud-ready web sites. It registers the base
 * deployment steps, then appends one step that sets the key attribute of the cloudRelayState HMAC
 * entry in the web application's web.config to a secure random value.
 */
namespace Obrotro.DeliveryServices.Authentication.Cloud.FeatureInstaller
{
    using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Web.Deployment;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    ///    Cloud-Ready web sites
    /// </summary>
    public class FeatureInstance : ProtocolFeatureInstanceBase
    {
        /// <summary>
        /// Selects the add element named cloudRelayState under the HMAC cryptography section, and
        /// its key attribute receives the random value.
        /// </summary>
        private const string CloudRelayStateHmacElementXPath = @"//configuration/obrotro.deliveryservices/cryptography/hmac/add[@name='cloudRelayState']";
        private const string KeyAttributeName = "key";
        
        public FeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, Boolean deployed, IList<Framework.Feature.FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        protected override void AddDeploymentSteps(WebFeatureDeployer deployer)
        {
            Trace.WriteLine("Cloud Forms: Adding deployment steps");

            // The base steps are added first, so the key step is appended after them in the
            // deployer's list.
            base.AddDeploymentSteps(deployer);

            // The target file is the web.config in the web application's own folder.
            String webConfigPath = Path.Combine(deployer.WebApplication.Folder, "web.config");
            deployer.Steps.Add(new SetConfigurationAttributeToSecureRandomValueStep(webConfigPath, CloudRelayStateHmacElementXPath, KeyAttributeName));
        }   
    }
}
