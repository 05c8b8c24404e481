using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Abstractions
{
    /// <summary>
    /// This base class handles the implementation of an IFeatureInstance that does not utilise any
    /// other plugin for its deployment : e.g. it needs to be deployed by hand with integration in the
    /// future specific to each use case.
    /// </summary>
    public class BasicFeatureInstanceBase<T> : ConfigurableFeatureInstanceBase where T : BasicFeatureDeployerBase, new()
    {
        /// <summary>
        /// Constructor for feature instance
        /// </summary>
        /// <param name="id">feature instance id</param>
        /// <param name="classType">class type guid</param>
        /// <param name="parent">parent instance id, may be empty guid if a root level instance</param>
        /// <param name="data">instance data</param>
        /// <param name="deployed">flag indicating deploy state</param>
        /// <param name="additionalDependencies">additional dependencies required for instance functionality</param>
        public BasicFeatureInstanceBase(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data,
                                   bool deployed, IList<FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed,
                   additionalDependencies)
        {
        }

        /// <summary>
        /// Deploy feature instance steps.
        /// </summary>
        /// <param name="parent">feature instance parent</param>
        /// <param name="data">any persistable data to be stored with this instance (i.e. a web application site identifier)</param>
        /// <param name="isUpgrade">Determines if existing resource should be retracted - i.e. In instance of upgrade scenario</param>
        /// <returns>instance. null if instance does not need to be persisted (i.e. not standalone)</returns>
        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            try
            {
                string path;
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                // DeployFolder is read from the incoming data, not from this instance's Data. A
                // missing key and an empty value both throw ArgumentNullException naming
                // DeployFolder.
                if (!data.InstanceData.TryGetValue(DeployFolderKey, out path))
                {
                    throw new ArgumentNullException(DeployFolderKey);
                }

                if (string.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException(DeployFolderKey);
                }

                // Path is set before the deployer exists, so the folder is in Data before any step
                // runs. These settings stay even if Execute later throws.
                Path = path;
                var deployer = new T();
                deployer.Instance = this;              
                // System.IO.Path is fully qualified because the Path property hides it inside this
                // class. Example: "C:\Sites\Store" with a file name of "web.config" gives
                // "C:\Sites\Store\web.config".
                ConfigLocation = System.IO.Path.Combine(path, deployer.ConfigurationFileName);
                ConfigTypeName = FeatureConfigurationType.Executable.ToString();
                deployer.Steps = deployer.GetDeploymentSteps();
                deployer.Execute();

                // Set only when every deployment step ran without throwing.
                IsDeployed = true;
            }
            catch(Exception ej)
            {
                Trace.WriteLine(String.Format("BasicFeatureInstanceBase: Deploy failed due to exception: "));
                Trace.WriteLine(ej.ToString());
                throw;
            }
        }

        /// <summary>
        /// Retract a feature instance steps
        /// </summary>
        /// <param name="isUpgrade">Determines if existing resource should be retracted - i.e. In instance of upgrade scenario</param>
        public override void Retract(bool isUpgrade)
        {
            try
            {
                var deployer = new T();
                deployer.Instance = this;
                deployer.Steps = deployer.GetRetractSteps();
                deployer.Execute();

                // Cleared only when the retract steps completed without throwing. The folder
                // settings in Data are left as they are.
                IsDeployed = false;
            }
            catch (Exception ej)
            {
                Trace.WriteLine(String.Format("BasicFeatureInstanceBase: Retract failed due to exception: "));
                Trace.WriteLine(ej.ToString());
                throw;
            }
        }
    }

}
