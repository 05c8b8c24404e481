/*
 * Declares a serializable exception type with no members of its own; each constructor only passes
 * its arguments on to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.FederatedAuthenticationService.VdaLogonDataProvider.Diagnostics
{
    [Serializable]
    public class FasException : Exception
    {
        public FasException()
        { }

        public FasException(string message)
            : base(message)
        { }

        public FasException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// The runtime uses this constructor to rebuild the exception during deserialization.
        /// </summary>
        protected FasException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
