namespace Obrotro.DeliveryServices.DomainService.FeatureInstance
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;

    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

    /// <summary>
    /// A Feature Instance represents configured instance of a Feature Class.
    /// </summary>
    public class DomainServiceFeatureInstance : ConfigurableFeatureInstanceBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DomainServiceFeatureInstance class.
        /// </summary>
        /// <param name="instanceId">
        /// The Feature Instance's ID.
        /// </param>
        /// <param name="classId">
        /// The Feature Class's ID.
        /// </param>
        /// <param name="parentInstanceId">
        /// The parent instance's ID.
        /// </param>
        /// <param name="data">
        /// Any data that is to be deployed with the Feature Instance.
        /// </param>
        /// <param name="deployed">
        /// Whether or not the Instance should be marked as deployed.
        /// </param>
        /// <param name="additionalDependencies">
        /// The additional dependencies for the Feature Instance.
        /// </param>
        public DomainServiceFeatureInstance(
            Guid instanceId, 
            Guid classId, 
            Guid parentInstanceId, 
            InstanceProperties data, 
            bool deployed, 
            IList<FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        #endregion

        /// <summary>
        /// Performs deployment for the Domain Services Feature.
        /// </summary>
        /// <param name="parent">
        /// The parent Feature Instance.
        /// </param>
        /// <param name="data">
        /// Any data that is to be deployed with the Feature Instance.
        /// </param>
        /// <param name="isUpgrade">
        /// The is Upgrade.
        /// </param>
        [Localizable(false)]
        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            try
            {
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                string deployFolder;
                // A missing key and an empty value are rejected alike; both report the key name as
                // the parameter.
                if (!data.InstanceData.TryGetValue(Constants.DeployFolderKey, out deployFolder))
                {
                    throw new ArgumentNullException("DeployFolder");
                }
                    
                if (string.IsNullOrEmpty(deployFolder))
                {
                    throw new ArgumentNullException("DeployFolder");
                }
                    
                string networkServiceName;
                // Despite the variable name, this is the Windows service name, falling back to the
                // default domain service name when it is absent or empty.
                data.ReadOnlyData.TryGetValue("WindowsServiceName", out networkServiceName);
                if (string.IsNullOrEmpty(networkServiceName))
                {
                    networkServiceName = Constants.DefaultDomainServiceName;
                }

                string serviceDisplayName;
                data.ReadOnlyData.TryGetValue("ServiceDisplayName", out serviceDisplayName);
                if (string.IsNullOrEmpty(serviceDisplayName))
                {
                    serviceDisplayName = Resources.ServiceDisplayName;
                }

                // Path and ConfigLocation are set before steps run and persist with the instance;
                // Retract later reads Path through the one-argument Deployer constructor.
                this.Path = deployFolder;
                this.ConfigLocation = System.IO.Path.Combine(deployFolder, Constants.ConfigurationFile);
                this.ConfigTypeName = FeatureConfigurationType.Custom.ToString();

                bool startService = false;
                if (data.InstanceData.ContainsKey(Constants.StartServiceKey))
                {
                    // Throws FormatException unless the value parses as a boolean, for example
                    // "true" or "False"; an absent key leaves the service stopped.
                    startService = bool.Parse(data.InstanceData[Constants.StartServiceKey]);
                }

                string eventSourceName = null;
                if (data.InstanceData.ContainsKey(Constants.EventSourceKey))
                {
                    eventSourceName = data.InstanceData[Constants.EventSourceKey];
                }

                // Create the deployment
                var deployer = new Deployer(this, networkServiceName, serviceDisplayName, eventSourceName, startService);
                deployer.Steps = deployer.CreateDeploymentSteps();

                deployer.Execute();
                // Only set after every step succeeds; any failure is traced and rethrown with
                // IsDeployed unchanged.
                this.IsDeployed = true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("DomainServiceFeatureInstance: Deploy failed due to exception: ");
                Trace.WriteLine(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Performs Retract for the Domain Services Feature.
        /// </summary>
        /// <param name="isUpgrade">Whether or not the retract is part of an upgrade.</param>
        [Localizable(false)]
        public override void Retract(bool isUpgrade)
        {
            try
            {
                var deployer = new Deployer(this);
                // Count includes this instance, so with two or more instances the shared access
                // groups are kept for the others, and with one they are removed.
                bool leaveGroup = this.FrameworkController.GetInstancesOfClass(this.FeatureClass.Type).Count > 1;
                deployer.Steps = deployer.CreateRetractSteps(leaveGroup);
                deployer.Execute();
                // Left true if any retract step throws, so the instance still reports itself as
                // deployed.
                this.IsDeployed = false;
            }
            catch (Exception e)
            {
                Trace.WriteLine("DomainServiceFeatureInstance: Retract failed due to exception: ");
                Trace.WriteLine(e.ToString());
                throw;
            }
        }
    }
}
