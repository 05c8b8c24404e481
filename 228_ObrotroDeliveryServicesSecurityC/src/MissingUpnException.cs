#region

using System;
using System.Runtime.Serialization;

#endregion

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Fas
{
    /// <summary>
    ///   An exception for no User Principal Name (UPN).
    /// </summary>
    [Serializable]
    public class MissingUpnException : Exception
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="MissingUpnException" /> class.
        /// </summary>
        /// <param name="message"> The message. </param>
        public MissingUpnException(string message)
            : base(message) {}

        /// <summary>
        ///   Initializes a new instance of the <see cref="MissingUpnException" /> class.
        /// </summary>
        /// <param name="message"> The message. </param>
        /// <param name="innerException"> The inner exception. </param>
        public MissingUpnException(string message, Exception innerException)
            : base(message, innerException) {}

        /// <summary>
        ///   Initializes a new instance of the <see cref="MissingUpnException" /> class.
        /// </summary>
        /// <param name="innerException"> The inner exception. </param>
        public MissingUpnException(Exception innerException)
            : base(string.Empty, innerException) {}

        /// <summary>
        ///   Initializes a new instance of the <see cref="MissingUpnException" /> class.
        /// </summary>
        public MissingUpnException() {}

        /// <summary>
        ///   Initializes a new instance of the <see cref="MissingUpnException" /> class.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <param name="context"> The context. </param>
        protected MissingUpnException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}
    }
}
