/*
 * An exception that records one feature instance id as a string in the exception's Data
 * dictionary. The Guid-taking constructor sets it; with any other constructor the getter returns
 * Guid.Empty.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    [Serializable]
    public class FeatureInstanceHasChildrenException : Exception
    {
        /// <summary>
        /// The Data key under which the instance id is kept.
        /// </summary>
        private const string FEATURE_INSTANCE_KEY = "FeatureInstance";

        public Guid InstanceId
        {
            get
            {
                // A missing or non-string entry gives null, which the getter turns into
                // Guid.Empty.
                var id = Data[FEATURE_INSTANCE_KEY] as string;
                if (id == null)
                {
                    return Guid.Empty;
                }

                return new Guid(id);
            }

            set
            {
                // Guid.ToString output is the form that new Guid(string) parses in the getter.
                Data[FEATURE_INSTANCE_KEY] = value.ToString();
            }
        }

        public FeatureInstanceHasChildrenException(Guid instanceId)
        {
            InstanceId = instanceId;
        }

        protected FeatureInstanceHasChildrenException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public FeatureInstanceHasChildrenException()
        { }

        public FeatureInstanceHasChildrenException(string message) : base(message)
        { }

        public FeatureInstanceHasChildrenException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
