/*
 * An exception that records a feature class id together with a list of missing dependency Guids.
 * The class id goes into the exception's Data dictionary as a string, while the list is a plain
 * property. Two constructors set both values; the others set neither.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// This exception is thrown if a required dependency for a featureInstance cannot be found.
    /// </summary>
    [Serializable]
    public class FeatureInstanceDependencyNotFoundException : Exception
    {
        /// <summary>
        /// The key string is the same one ClassAlreadyAddedException uses for its class id.
        /// </summary>
        private const string FEATURE_GUID_KEY = "FeatureClass";

        public Guid ClassId
        {
            get
            {
                // A missing or non-string entry leads to Guid.Empty rather than an exception.
                var id = Data[FEATURE_GUID_KEY] as string;
                if (id == null)
                {
                    return Guid.Empty;
                }

                return new Guid(id);
            }

            set
            {
                // Stored as text so the getter can parse it back with new Guid(string).
                Data[FEATURE_GUID_KEY] = value.ToString();
            }
        }

        /// <summary>
        /// Unlike ClassId, this list is an ordinary property outside Data, so the serialization
        /// constructor and the message-only constructors leave it null.
        /// </summary>
        public IList<Guid> MissingDependencies { get; private set; }

        public FeatureInstanceDependencyNotFoundException(Guid classId, IList<Guid> dependencies)
        {
            ClassId = classId;
            MissingDependencies = dependencies;
        }

        public FeatureInstanceDependencyNotFoundException(Guid classId, IList<Guid> dependencies, string message, Exception inner) : base(message, inner)
        {
            ClassId = classId;
            MissingDependencies = dependencies;
        }

        protected FeatureInstanceDependencyNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public FeatureInstanceDependencyNotFoundException()
        { }

        public FeatureInstanceDependencyNotFoundException(string message) : base(message)
        { }

        public FeatureInstanceDependencyNotFoundException(string message, Exception innerException) : base(message, innerException)
        { }
    }

}
