using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Abstractions
{
    /// <summary>
    /// This feature instance defines a feature consisting of an installable MSI, with a post action menu for
    /// further configuration, typically by launching the MMC, or executing a command line utility
    /// </summary>
    public class MsiFeatureInstanceBase<T> : FeatureInstanceBase where T : MsiFeatureDeployerBase, new()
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
        public MsiFeatureInstanceBase(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<FeatureDependency> additionalDependencies)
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
                // A fresh deployer is created on each call, so nothing carries over between deploy
                // and retract runs.
                var deployer = new T();
                deployer.Instance = this;
                // IsUpgrade goes into the property bag before the steps are built, so both step
                // construction and execution can read it.
                deployer.PropertyBag["IsUpgrade"] = isUpgrade;
                deployer.Steps = deployer.GetDeploymentSteps();
                deployer.Execute();

                // Reached only when Execute returns normally. On any exception, IsDeployed keeps
                // its earlier value.
                IsDeployed = true;
            }
            catch(Exception ej)
            {
                Trace.WriteLine(String.Format("MsiFeatureInstanceBase: Deploy failed due to exception: "));
                Trace.WriteLine(ej.ToString());
                // A bare throw rethrows after logging and keeps the original stack trace.
                throw;
            }
        }

        public override void Retract(bool isUpgrade)
        {
            try
            {
                var deployer = new T();
                deployer.Instance = this;
                deployer.PropertyBag["IsUpgrade"] = isUpgrade;
                deployer.Steps = deployer.GetRetractSteps();
                deployer.Execute();

                // As with deploy, this is cleared only when every retract step completed without
                // throwing.
                IsDeployed = false;
            }
            catch (Exception ej)
            {
                Trace.WriteLine(String.Format("MsiFeatureInstanceBase: Retract failed due to exception: "));
                Trace.WriteLine(ej.ToString());
                throw;
            }
        }
    }

}
