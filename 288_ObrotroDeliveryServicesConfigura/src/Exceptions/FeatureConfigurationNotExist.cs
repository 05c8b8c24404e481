/*
 * Exception for a feature whose configuration does not exist. It carries the feature's Guid in
 * Data as a string under the FeatureGuid key.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class FeatureConfigurationNotExist : Exception
    {
        private const string FeatureGuidKey = "FeatureGuid";

        public Guid FeatureId
        {
            get
            {
                // Reading converts the value back. Nothing stored gives Guid.Empty, and a stored
                // string is parsed with new Guid, which throws if the string is not a valid Guid.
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

        /// <summary>
        /// This overload sets only the feature Guid and leaves the message to the base class
        /// default.
        /// </summary>
        public FeatureConfigurationNotExist(Guid featureId)
        {
            FeatureId = featureId;
        }

        public FeatureConfigurationNotExist(Guid featureId, string message, Exception innerException)
            : base(message, innerException)
        {
            FeatureId = featureId;
        }

        /// <summary>
        /// The base constructor restores the exception's state; FeatureId needs no separate
        /// handling because it lives in Data.
        /// </summary>
        protected FeatureConfigurationNotExist(SerializationInfo info,
                                               StreamingContext context) : base(info, context)
        {
        }

        public FeatureConfigurationNotExist()
        {
        }

        public FeatureConfigurationNotExist(string message)
            : base(message)
        {
        }

        public FeatureConfigurationNotExist(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
