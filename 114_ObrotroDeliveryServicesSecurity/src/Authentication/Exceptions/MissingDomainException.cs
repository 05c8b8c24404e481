using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Authentication.Exceptions
{
    /// <summary>
    /// The user name has no domain and none is given or configured.
    /// </summary>
    [Serializable]
    public class MissingDomainException : Exception
    {
        public MissingDomainException()
        {
        }

        public MissingDomainException(string message) : base(message)
        {
        }

        protected MissingDomainException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
