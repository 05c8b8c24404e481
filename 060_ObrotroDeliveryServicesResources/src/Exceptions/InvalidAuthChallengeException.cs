/*
 * Exception that carries a message and its inner cause; it has only that one constructor.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Exceptions
{
    public class InvalidAuthChallengeException : Exception
    {
        public InvalidAuthChallengeException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
