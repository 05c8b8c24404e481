/*
 * Exception signalling that a feature is already installed; it holds no extra data, and each
 * constructor forwards to System.Exception, including the protected one used when the exception is
 * deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
    /// <summary>
    /// Represents a problem where the specified feature is already installed.
    /// </summary>
	[Serializable]
	public class FeatureAlreadyInstalledException : System.Exception
	{
        #region Serialization Constructors
        protected FeatureAlreadyInstalledException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Constructors
		public FeatureAlreadyInstalledException() { }
		public FeatureAlreadyInstalledException(string message) : base(message) { }
		public FeatureAlreadyInstalledException(string message, System.Exception innerException)
            : base(message, innerException) { }
        #endregion
    }
}
