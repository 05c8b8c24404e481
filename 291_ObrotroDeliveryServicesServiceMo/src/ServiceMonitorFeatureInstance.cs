/*
 * Feature instance that deploys and retracts the Service Monitor through Deployer. Deploy checks
 * the instance data and records the deploy path and executable config location on the instance. It
 * reads the optional StartService and EventSource values, then builds and executes the deployment
 * steps. IsDeployed is set only after Execute returns. Retract runs the retraction steps the same
 * way. Any exception is traced and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ServiceMonitor.FeatureInstance
{
    public class ServiceMonitorFeatureInstance : ConfigurableFeatureInstanceBase
    {
        public ServiceMonitorFeatureInstance(Guid instanceId,
            Guid classId,
            Guid parentInstanceId,
            InstanceProperties data,
            bool deployed,
            IList<FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            try
            {
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                string deployPath;
                // DeployFolder must be present and non-empty; either gap raises
                // ArgumentNullException naming it.
                if (!data.InstanceData.TryGetValue("DeployFolder", out deployPath))
                {
                    throw new ArgumentNullException("DeployFolder");
                }

                if (string.IsNullOrEmpty(deployPath))
                {
                    throw new ArgumentNullException("DeployFolder");
                }
                // Must be set before the Deployer is built, since its constructor reads Path.
                this.Path = deployPath;

                string serviceUrl;
                // Only presence is checked here; the value is parsed as a URI later, in Deployer.
                if (!data.InstanceData.TryGetValue(Constants.ServiceUrlKey, out serviceUrl))
                {
                    throw new ArgumentNullException(Constants.ServiceUrlKey);
                }

                this.ConfigLocation = System.IO.Path.Combine(deployPath, Constants.ConfigurationFile);
                this.ConfigTypeName = FeatureConfigurationType.Executable.ToString();

                bool startService = false;
                if (data.InstanceData.ContainsKey(Constants.StartServiceKey))
                {
                    // Any text other than true or false makes Boolean.Parse throw, aborting the
                    // deploy.
                    startService = Boolean.Parse(data.InstanceData[Constants.StartServiceKey]);
                }

                string eventSourceName = null;
                if (data.InstanceData.ContainsKey(Constants.EventSourceKey))
                {
                    eventSourceName = data.InstanceData[Constants.EventSourceKey];
                }

                Deployer deployer = new Deployer(this, eventSourceName, startService);
                // Steps must be assigned before Execute, which runs them.
                deployer.Steps = deployer.CreateDeploymentSteps();
                deployer.Execute();

                this.IsDeployed = true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("[{0}::Deploy] Failed due to exception: ", this.GetType()));
                Trace.WriteLine(string.Format("{0}", e));
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        public override void Retract(bool isUpgrade)
        {
            try
            {
                // Relies on Path still being set on the instance; without it the constructor
                // throws before any step runs.
                Deployer deployer = new Deployer(this);
                deployer.Steps = deployer.CreateRetractSteps();
                deployer.Execute();

                this.IsDeployed = false;
            }
            catch (Exception e)
            {
                Trace.WriteLine("[ServiceMonitorFeatureInstance::Retract] Failed due to exception: ");
                Trace.WriteLine(string.Format("{0}", e));
                throw;
            }
        }
    }
}
