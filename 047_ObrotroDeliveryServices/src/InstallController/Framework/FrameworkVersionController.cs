/*
 * Framework controller used during upgrade. It inherits loading and writing of the install data
 * from FrameworkController and changes only how each stored feature instance is turned into an
 * object.
 */
namespace Obrotro.DeliveryServices.InstallController.Framework
{
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
    using Obrotro.DeliveryServices.InstallController.Interfaces;
    
    /// <summary>
    /// Represents the controller for Framework used in case of Upgrade/
    /// </summary>
    public class FrameworkVersionController : FrameworkController, IFrameworkVersionController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameworkVersionController" /> class.
        /// </summary>
        /// <param name="registryData">The registry data.</param>
        public FrameworkVersionController(IDictionary<string, object> registryData)
            : base(registryData)
        {
        }

        /// <summary>
        /// Builds every loaded instance as a plain FeatureInstanceBase, whatever its class type.
        /// </summary>
        protected override IFeatureInstance LoadInstance(FeatureInstanceDTO featureInstance, InstanceProperties properties, List<FeatureDependency> additionalDependencies)
        {
            // Takes the id, class type, parent and deployed flag straight from the stored record,
            // and passes on the already-prepared properties and extra dependencies unchanged.
            return new FeatureInstanceBase(
                            featureInstance.Id,
                            featureInstance.ClassType,
                            featureInstance.Parent,
                            properties,
                            featureInstance.Deployed,
                            additionalDependencies);
        }
    }
}
