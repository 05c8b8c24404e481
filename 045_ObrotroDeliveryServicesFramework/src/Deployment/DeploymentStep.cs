using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Deployment
{
    /// <summary>
    /// One step of a feature deployment or retraction, run by FeatureDeployment.Execute.
    /// </summary>
    public abstract class DeploymentStep
    {
        /// <summary>
        /// Checked for every step before any step runs.
        /// </summary>
        public virtual void CheckPrerequisites()
        {
        }

        /// <summary>
        /// Checked for every step before any step runs, with the deployment's property bag.
        /// </summary>
        public virtual void CheckPrerequisites(IDictionary<string, object> propertyBag)
        {
            CheckPrerequisites();
        }

        public abstract void Execute(IDictionary<string, object> propertyBag);

        /// <summary>
        /// Undoes Execute when this step or a later one fails.
        /// </summary>
        public virtual void RollBack()
        {
        }
    }
}
