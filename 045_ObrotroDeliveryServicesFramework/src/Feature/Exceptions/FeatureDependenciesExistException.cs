/*
 * An exception that carries a sequence of feature class Guids in its Data dictionary. The sequence
 * is set by the Guid-sequence constructor or by the setter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    [Serializable]
    public class FeatureDependenciesExistException : Exception
    {
        /// <summary>
        /// The Data key that holds the Guid sequence.
        /// </summary>
        private const string GUIDS_KEY = "GuidsKey";

        public IEnumerable<Guid> FeatureClasses
        {
            get
            {
                // Returns null if nothing is stored or the stored value is not a Guid sequence.
                return Data[GUIDS_KEY] as IEnumerable<Guid>;
            }
            set
            {
                Data[GUIDS_KEY] = value;
            }
        }

        public FeatureDependenciesExistException(IEnumerable<Guid> featureClasses)
        {
            // Keeps the caller's sequence reference rather than copying it.
            FeatureClasses = featureClasses;
        }

        protected FeatureDependenciesExistException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public FeatureDependenciesExistException()
        { }

        public FeatureDependenciesExistException(string message) : base(message)
        { }

        public FeatureDependenciesExistException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
