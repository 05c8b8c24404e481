/*
 * ValidateFeatures throws this exception when the tenant or feature instance checks fail, with the
 * original error as its inner exception. It adds no data of its own beyond the standard message
 * and inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.FileBased.Exceptions
{
    [Serializable]
    public class FeaturesDTOException : Exception
    {

        /// <summary>
        /// This constructor rebuilds the exception from serialized data, as the Serializable
        /// attribute requires.
        /// </summary>
        protected FeaturesDTOException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public FeaturesDTOException()
        {
        }

        public FeaturesDTOException(string message)
            : base(message)
        {
        }

        public FeaturesDTOException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
