#region

using System;
using System.Runtime.Serialization;

#endregion

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Fas
{
    /// <summary>
    ///   An exception for invalid Has A Fas Evidence Claim.
    /// </summary>
    [Serializable]
    public class FasEvidenceClaimInvalidException : Exception
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="FasEvidenceClaimInvalidException" /> class.
        /// </summary>
        public FasEvidenceClaimInvalidException() {}

        /// <summary>
        ///   Initializes a new instance of the <see cref="FasEvidenceClaimInvalidException" /> class.
        /// </summary>
        /// <param name="message"> The message. </param>
        public FasEvidenceClaimInvalidException(string message)
            : base(message) {}

        /// <summary>
        ///   Initializes a new instance of the <see cref="FasEvidenceClaimInvalidException" /> class.
        /// </summary>
        /// <param name="message"> The message. </param>
        /// <param name="exception"> The exception. </param>
        public FasEvidenceClaimInvalidException(string message, Exception exception)
            : base(message, exception) {}

        /// <summary>
        ///   Initializes a new instance of the <see cref="FasEvidenceClaimInvalidException" /> class.
        /// </summary>
        /// <param name="info"> The info. </param>
        /// <param name="context"> The context. </param>
        public FasEvidenceClaimInvalidException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}
    }
}
