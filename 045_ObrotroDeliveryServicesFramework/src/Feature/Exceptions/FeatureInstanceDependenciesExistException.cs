/*
 * An exception that carries a sequence of feature instance Guids in its Data dictionary. The ids
 * come either directly from a Guid sequence or, with the other constructor, from the Id of each
 * instance passed in. With a null instance sequence, or with the message-only constructors, the
 * property stays unset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    [Serializable]
    public class FeatureInstanceDependenciesExistException : Exception
    {
        /// <summary>
        /// The Data key that holds the instance Guid sequence.
        /// </summary>
        private const string GUIDS_KEY = "GuidsKey";

        public IEnumerable<Guid> FeatureInstances
        {
            get
            {
                // Yields null when no Guid sequence is stored under the key.
                return Data[GUIDS_KEY] as IEnumerable<Guid>;
            }
            set
            {
                Data[GUIDS_KEY] = value;
            }
        }

        public FeatureInstanceDependenciesExistException(IEnumerable<Guid> instances)
        {
            // Stores the caller's sequence reference unchanged.
            FeatureInstances = instances;
        }

        public FeatureInstanceDependenciesExistException(IEnumerable<IFeatureInstance> instances)
        {
            // A null argument is skipped, so no Guid sequence is stored and FeatureInstances reads
            // null.
            if (instances != null)
            {
                // The Ids are copied into a new list at construction, so later changes to the
                // instances do not change what the exception reports.
                var instanceGuids = new List<Guid>();
                foreach (var instance in instances)
                {
                    instanceGuids.Add(instance.Id);
                }
                FeatureInstances = instanceGuids;
            }
        }

        protected FeatureInstanceDependenciesExistException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public FeatureInstanceDependenciesExistException()
        { }

        public FeatureInstanceDependenciesExistException(string message) : base(message)
        { }

        public FeatureInstanceDependenciesExistException(string message, Exception innerException)  : base(message, innerException) 
        { }

    }
}
