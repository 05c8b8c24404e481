/*
 * Exception that the session query helpers throw in place of a SourceIOException; the message and
 * inner-exception constructors pass their arguments straight to ApplicationException.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class FarmUnavailableException : ApplicationException
    {
        public FarmUnavailableException()
        {
        }
        
        public FarmUnavailableException(string message)
            : base(message)
        {
        }
        
        public FarmUnavailableException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected FarmUnavailableException(
            SerializationInfo info,
            StreamingContext context)
        {
        }
    }
}
