using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature
{
    /// <summary>
    /// Handles creation of steps.
    /// </summary>
    public class InstanceFactory : Factory<IFeatureInstance>
    {
        /// <summary>
        /// Creates a feature instance with the given id.
        /// </summary>
        /// <exception cref="ArgumentNullException">instanceClass was null.</exception>
        /// <exception cref="ArgumentException">id was null or empty.</exception>
        public IFeatureInstance CreateNewInstance(FeatureClass instanceClass, IFeatureInstance parent,
                                                  InstanceProperties data, Guid id)
        {
            Trace.WriteLine("InstanceFactory::CreateNewInstance");
            if (null == instanceClass)
            {
                throw new ArgumentNullException("instanceClass");
            }

            // Guid.Empty is refused here so the factory fails before Create runs; the instance
            // constructors also refuse it.
            if (Guid.Empty == id)
            {
                throw new ArgumentException("id");
            }

            // The order must match the constructor shape (id, classType, parent, data, isDeployed,
            // additionalDependencies) that the instance base classes declare. A null parent
            // becomes Guid.Empty, which makes a root instance. New instances start undeployed with
            // no extra dependencies.
            object[] constructionParameters = { id, instanceClass.Type, ((null == parent) ? Guid.Empty : parent.Id), data, false, null };

            return Create(constructionParameters);
        }

        /// <summary>
        /// Creates a step instance with a new ID.
        /// </summary>
        /// <exception cref="ArgumentNullException">instanceClass was null.</exception>
        /// <exception cref="ArgumentException">id was null or empty.</exception>
        public IFeatureInstance CreateNewInstance(FeatureClass instanceClass, IFeatureInstance parent,
                                                  InstanceProperties data)
        {
            // Each call gets a fresh id, so two calls never produce the same instance id.
            return CreateNewInstance(instanceClass, parent, data, Guid.NewGuid());
        }
    }
}
