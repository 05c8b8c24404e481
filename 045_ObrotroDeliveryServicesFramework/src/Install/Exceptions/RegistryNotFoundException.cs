using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
    /// <summary>
    /// Represents an exception to be thrown when a problem occurs with the specified registry hive.
    /// </summary>
	[Serializable]
	public class RegistryNotFoundException : Exception
	{
        #region Serialization Constructors
        /// <summary>
        /// Required so the exception can be deserialized across AppDomain boundaries.
        /// </summary>
        protected RegistryNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Constructors
		public RegistryNotFoundException() { }
		public RegistryNotFoundException(string message) : base(message) { }
		public RegistryNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        #endregion
    }
}
