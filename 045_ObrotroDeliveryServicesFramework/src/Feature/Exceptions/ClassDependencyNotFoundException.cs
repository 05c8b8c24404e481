/*
 * An exception that records a feature class id together with one or more missing dependency Guids,
 * keeping both in the exception's Data dictionary. One constructor wraps a single Guid into a
 * one-element array; another stores a whole sequence.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// This exception is thrown if a dependency for a feature cannot be found.
    /// </summary>
    [Serializable]
    public class ClassDependencyNotFoundException : Exception
    {
        private const string MISSING_DEPENDENCIES_KEY = "MissingDependencyGuids";
        private const string FEATURE_GUID_KEY = "FeatureGuid";

        /// <summary>
        /// The class id goes into FeatureGuid, and the second Guid becomes the only entry of
        /// MissingDependencies.
        /// </summary>
        public ClassDependencyNotFoundException(Guid featureClassId, Guid featureGuid)
        {
            FeatureGuid = featureClassId;
            MissingDependencies = new[] { featureGuid };
        }

        public ClassDependencyNotFoundException(Guid featureClassId, IEnumerable<Guid> dependencyGuids)
        {
            FeatureGuid = featureClassId;
            // The sequence reference is stored as given, so a lazy sequence is only evaluated when
            // a reader enumerates it.
            MissingDependencies = dependencyGuids;
        }

        public IEnumerable<Guid> MissingDependencies
        {
            get
            {
                // The as cast yields null when the entry is absent or is not a Guid sequence.
                return Data[MISSING_DEPENDENCIES_KEY] as IEnumerable<Guid>;
            }
            set
            {
                Data[MISSING_DEPENDENCIES_KEY] = value;
            }
        }

        public Guid FeatureGuid
        {
            get
            {
                // This unboxing cast throws unless a Guid was stored under the key, as the two
                // id-taking constructors do.
                return (Guid)Data[FEATURE_GUID_KEY];
            }
            set
            {
                Data[FEATURE_GUID_KEY] = value;
            }
        }

        protected ClassDependencyNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public ClassDependencyNotFoundException()
        { }

        public ClassDependencyNotFoundException(string message) : base(message)
        { }

        public ClassDependencyNotFoundException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
