using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Deployment.Interfaces
{
    /// <summary>
    /// implemented by any sub feature that deploys using IFrameworkDeploy (i.e. native services) to allow for a custom Update
    /// to replace the deployment process, the services whole invalidate
    /// </summary>
    public interface IFeatureInstanceUpdate
    {
        /// <summary>
        /// The id (unique identifier) for a particular feature instance.
        /// </summary>
        Guid Id
        {
            get;
        }


        /// <summary>
        /// Has the instance been deployed?
        /// </summary>
        bool IsDeployed
        {
            get;
        }

        /// <summary>
        /// Called before the deployment runs, so the instance can still read the state of the
        /// version it is upgrading from.
        /// </summary>
        void PreDeployUpdate(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties);
        /// <summary>
        /// Called after deployment, once the version being upgraded to is in place.
        /// </summary>
        void PostDeployUpdate(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties);
        /// <summary>
        /// Runs after the post-deploy update, so restored configuration is applied over what
        /// deployment wrote.
        /// </summary>
        void PostDeployUpdateConfigurationRestore(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties);
    }
}
