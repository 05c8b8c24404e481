/*
 * An exception that records the id of a feature class as a string in the exception's Data
 * dictionary. Only the Guid-taking constructor sets it; with any other constructor the getter
 * reports Guid.Empty.
 */
using System;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// This exception is thrown if a feature class is queried but could not be found.
    /// </summary>
    [Serializable]
    public class FeatureClassNotFoundException : Exception
    {
        /// <summary>
        /// The Data key that holds the feature id.
        /// </summary>
        private const string FEATURE_GUID_KEY = "FeatureGuid";

        public Guid FeatureId
        {
            get
            {
                // A missing or non-string entry gives null here, so the getter returns Guid.Empty.
                var id = Data[FEATURE_GUID_KEY] as string;
                if (id == null)
                {
                    return Guid.Empty;
                }

                // Throws a FormatException if some other code stored a string that is not a Guid.
                return new Guid(id);
            }

            set
            {
                // Stored as text so that new Guid(string) in the getter can parse it back.
                Data[FEATURE_GUID_KEY] = value.ToString();
            }
        }

        public FeatureClassNotFoundException(Guid featureId)
        {
            FeatureId = featureId;
        }

        protected FeatureClassNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public FeatureClassNotFoundException()
        { }

        public FeatureClassNotFoundException(string message) : base(message)
        { }

        public FeatureClassNotFoundException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
