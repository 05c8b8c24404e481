/*
 * An exception that records the id of a feature instance as a string in the exception's Data
 * dictionary. Only the Guid-taking constructor fills it; otherwise the getter reports Guid.Empty
 * rather than throwing.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// This exception is thrown if a feature instance is queried but could not be found.
    /// </summary>
    [Serializable]
    public class FeatureInstanceNotFoundException : Exception
    {
        /// <summary>
        /// The Data key for the instance id.
        /// </summary>
        private const string FEATURE_GUID_KEY = "FeatureGuid";

        public Guid InstanceId
        {
            get
            {
                // The as cast turns an absent or non-string entry into null.
                var id = Data[FEATURE_GUID_KEY] as string;
                if (id == null)
                {
                    return Guid.Empty;
                }

                // Throws a FormatException if the stored string is not a valid Guid.
                return new Guid(id);
            }

            set
            {
                // Saved as text so the getter can parse it back.
                Data[FEATURE_GUID_KEY] = value.ToString();
            }
        }

        public FeatureInstanceNotFoundException(Guid instanceId)
        {
            InstanceId = instanceId;
        }

        protected FeatureInstanceNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public FeatureInstanceNotFoundException()
        { }

        public FeatureInstanceNotFoundException(string message) : base(message)
        { }

        public FeatureInstanceNotFoundException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
