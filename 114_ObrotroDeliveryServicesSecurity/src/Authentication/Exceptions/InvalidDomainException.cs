using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Authentication.Exceptions
{
    /// <summary>
    /// The domain of the user name is not one of the domains allowed.
    /// </summary>
    [Serializable]
    public class InvalidDomainException : Exception
    {
        public InvalidDomainException()
        {
        }

        public InvalidDomainException(string message) : base(message)
        {
        }

        protected InvalidDomainException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
