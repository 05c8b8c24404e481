/*
 * Exception carrying the Guid of a feature, kept in the exception's Data dictionary under a fixed
 * key rather than in a field of its own.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ClassConfigurationUnavailable : Exception
    {
        private const string FeatureGuidKey = "FeatureGuid";

        public Guid FeatureId
        {
            get
            {
                // The Guid is stored as its string form. A missing entry, or a value that is not a
                // string, yields Guid.Empty; a stored string is parsed back with new Guid.
                var featureId = Data[FeatureGuidKey] as string;

                if (featureId == null)
                {
                    return Guid.Empty;
                }

                return new Guid(featureId);
            }
            set
            {
                Data[FeatureGuidKey] = value.ToString();
            }
        }

        public ClassConfigurationUnavailable(Guid featureId)
        {
            FeatureId = featureId;
        }

        public ClassConfigurationUnavailable(Guid featureId, string message, Exception innerException)
            : base(message, innerException)
        {
            FeatureId = featureId;
        }

        /// <summary>
        /// Only the base constructor runs here; because FeatureId lives in Data, this class has no
        /// extra state to read.
        /// </summary>
        protected ClassConfigurationUnavailable(SerializationInfo info,
                                                StreamingContext context) : base(info, context)
        {
        }

        public ClassConfigurationUnavailable()
        {
        }

        public ClassConfigurationUnavailable(string message)
            : base(message)
        {
        }

        public ClassConfigurationUnavailable(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
