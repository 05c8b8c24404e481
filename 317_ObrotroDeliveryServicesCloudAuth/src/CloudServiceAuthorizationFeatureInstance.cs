using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.Cloud.Authorization.Instance
{
    /// <summary>
    /// the CloudServiceAuthorization feature instance class.
    /// </summary>
    /// <remarks>
    /// This class only deals with the instance data of the CloudServiceAuthorization.
    /// </remarks>
    public class CloudServiceAuthorizationFeatureInstance : WebFeatureInstance
    {
        /// <summary>
        /// Every argument goes unchanged to the WebFeatureInstance constructor, so any checks on
        /// these values are the base class's job and this constructor adds no state or rule of its
        /// own.
        /// </summary>
        public CloudServiceAuthorizationFeatureInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }
    }
}
