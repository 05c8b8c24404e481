/*
 * Defines a serializable exception that carries an optional message and inner cause, each
 * constructor passing its arguments straight to the base Exception.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.VdaLogonDataProvider.Interfaces
{
    [Serializable]
    public class FasEvidenceException : Exception
    {
        public FasEvidenceException()
        {
        }

        public FasEvidenceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException so callers can see the original error.
        /// </summary>
        public FasEvidenceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Used during deserialization to rebuild the exception from the stored data.
        /// </summary>
        protected FasEvidenceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
