using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Authentication.Exceptions
{
    /// <summary>
    /// The user name given is empty.
    /// </summary>
    [Serializable]
    public class BlankUsernameException : Exception
    {
        public BlankUsernameException()
        {
        }

        public BlankUsernameException(string message) : base(message)
        {
        }

        protected BlankUsernameException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
