/*
 * Exception for a failed web service call that keeps the underlying exception as its inner cause.
 */
using System;

namespace Obrotro.StoreFront.RoamingSta
{
    public class AGCommunicationException : Exception
    {
        public AGCommunicationException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
