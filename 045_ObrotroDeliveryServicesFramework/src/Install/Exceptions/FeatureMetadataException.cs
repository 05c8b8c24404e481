/*
 * Exception for feature metadata that cannot be used; it adds no members, and its constructors
 * forward to System.Exception so the message and any inner exception carry the detail.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
    /// <summary>
    /// Represents a problem using feature metadata.
    /// </summary>
	[Serializable]
	public class FeatureMetadataException : System.Exception
	{
        #region Serialization Constructors
        protected FeatureMetadataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Constructors
		public FeatureMetadataException() { }
		public FeatureMetadataException(string message) : base(message) { }
		public FeatureMetadataException(string message, System.Exception innerException)
            : base(message, innerException) { }
        #endregion 
    }
}
