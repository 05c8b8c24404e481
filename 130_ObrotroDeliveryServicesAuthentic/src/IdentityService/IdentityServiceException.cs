/*
 * Exception for identity service errors, built from a message and, optionally, the exception that
 * caused it.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    public class IdentityServiceException : Exception
    {
        public IdentityServiceException(string message)
            : base(message)
        {
        }

        public IdentityServiceException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
