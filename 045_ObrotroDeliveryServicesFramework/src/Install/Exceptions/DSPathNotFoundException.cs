/*
 * Exception for a Delivery Services path that cannot be found; it adds no state of its own, and
 * its constructors pass straight to System.Exception, the protected one rebuilding it from
 * serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
    /// <summary>
    /// Represents a problem where the specified Delivery Services path was not found.
    /// </summary>
	[Serializable]
	public class DSPathNotFoundException : System.Exception
	{
        #region Serialization Constructors
        protected DSPathNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Constructors
		public DSPathNotFoundException() { }
		public DSPathNotFoundException(string message) : base(message) { }
		public DSPathNotFoundException(string message, System.Exception innerException)
            : base(message, innerException) { }
        #endregion
    }
}
