/*
 * Exception that DelegatedTokenClient throws when it cannot get a delegated token. It is
 * serializable and offers the usual three constructors: no message, a message, or a message with
 * the wrapped cause.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Exceptions
{
    /// <summary>
    /// DelegatedTokenClientException
    /// </summary>
    [Serializable]
    public class DelegatedTokenClientException : Exception
    {
        public DelegatedTokenClientException()
        {
        }

        public DelegatedTokenClientException(string message)
            : base(message)
        {
        }

        public DelegatedTokenClientException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
